using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a scenario's choices and hands the chosen index back. The Scenarios issue makes it show
/// them; until then it shows nothing.
/// </summary>
public class SkillChoicesManager : MonoBehaviour {

	public static SkillChoicesManager Instance { get; private set; }

	public static SkillChoicesManager GetInstance () {
		return Instance;
	}

	public bool IsShowing { get; private set; }

	void Awake () {
		Instance = this;
	}

	public void Cancel () { }
	public void SetChoices (ISkillChoicesReceiver receiver, IList<string> choices) { }
	public void SetChoicesAfterSpeaking (ISkillChoicesReceiver receiver, IList<string> choices) { }
}
