/// <summary>
/// Receives a chosen id or a cancel from SkillChoicesManager, and reports whether it is canceling.
/// </summary>
public interface ISkillChoicesReceiver
{
	void Choosed (SkillChoicesManager man, int choiceId);
	void Canceled (SkillChoicesManager man);
	bool IsCanceling ();
}
