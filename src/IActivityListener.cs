/// <summary>
/// Receives activity notifications that carry a single isSaying flag.
/// </summary>
public interface IActivityListener
{
    void NotifyActivity(bool isSaying);
}
