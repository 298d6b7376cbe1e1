/// <summary>
/// Single callback with no arguments, invoked when speech finishes.
/// </summary>
public interface ISpeechListener
{
    void OnSpeechFinished ();
}
