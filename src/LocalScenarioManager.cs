using UnityEngine;

/// <summary>
/// Runs the skills the character performs, one at a time. The Scenarios issue makes it run them;
/// until then no scenario runs.
/// </summary>
public class LocalScenarioManager : MonoBehaviour {

	public enum SkillType {
		FalingSkill,
		ShortSkillNormal,
		SkillNormal,
		ShortSkillRare,
		SkillRare
	}

	public static LocalScenarioManager Instance { get; private set; }

	public static LocalScenarioManager GetInstance () {
		return Instance;
	}

	void Awake () {
		Instance = this;
		ManagerList.LocalScenarioManager = this;
	}

	public bool IsRunning () { return false; }
	public bool IsPausing () { return false; }
	public void Resume () { }
	public void Execute (string name, bool setNext = false, bool force = false) { }
	public void Next (string utterance) { }
	public void Say (string text, float pitch, float range, float rate, float volume) { }
	public void NotifyEndOfScenario () { }
	public void AddNextReceiver (ITextInputReceiver receiver) { }
	public void RemoveNextReceiver (ITextInputReceiver receiver) { }

	public string[] GetSkillList (params SkillType[] types) {
		return new string[0];
	}
}
