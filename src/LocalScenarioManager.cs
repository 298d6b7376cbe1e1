using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the skills the character performs, one at a time: a scenario written here in C#
/// (registered by name) or a map scenario that the server holds. Knows the skill names by type
/// from the server's lists, and passes the player's words to the running skill.
/// </summary>
public class LocalScenarioManager : MonoBehaviour, IAPIDataProcessor {

	public enum SkillType {
		FalingSkill,
		ShortSkillNormal,
		SkillNormal,
		ShortSkillRare,
		SkillRare
	}

	/// <summary>
	/// The scenarios written in C#, by the skill name they run under; they are the skills that
	/// can fall as balls.
	/// </summary>
	private static readonly Dictionary<string, System.Func<LocalScenarioManager, ILocalScenario>> localScenarios =
		new Dictionary<string, System.Func<LocalScenarioManager, ILocalScenario>> {
			{ "21ゲーム", manager => new CountGame2 (manager) },
		};

	public static LocalScenarioManager Instance { get; private set; }

	public static LocalScenarioManager GetInstance () {
		return Instance;
	}

	private Dictionary<SkillType, List<string>> skillLists = new Dictionary<SkillType, List<string>> ();
	private List<ITextInputReceiver> nextReceivers = new List<ITextInputReceiver> ();
	private ILocalScenario running;
	private string nextName;
	private bool isPausing;

	void Awake () {
		Instance = this;
		ManagerList.LocalScenarioManager = this;
		skillLists [SkillType.FalingSkill] = new List<string> (localScenarios.Keys);
	}

	void Start () {
		APIGateway.Instance.GetSkillList (this, APIGateway.DataType.ShortSkillNormalList);
		APIGateway.Instance.GetSkillList (this, APIGateway.DataType.SkillNormalList);
		APIGateway.Instance.GetSkillList (this, APIGateway.DataType.ShortSkillRareList);
		APIGateway.Instance.GetSkillList (this, APIGateway.DataType.SkillRareList);
	}

	/// <summary>
	/// Leaving the room cancels the skill that is running.
	/// </summary>
	void OnDestroy () {
		if (running != null) {
			running.Cancel ();
		}
	}

	public void ProcessAPIData (string data, APIGateway.DataType datatype) {
		switch (datatype) {
		case APIGateway.DataType.ShortSkillNormalList:
			skillLists [SkillType.ShortSkillNormal] = MapScenarioList.Parse (data);
			break;
		case APIGateway.DataType.SkillNormalList:
			skillLists [SkillType.SkillNormal] = MapScenarioList.Parse (data);
			break;
		case APIGateway.DataType.ShortSkillRareList:
			skillLists [SkillType.ShortSkillRare] = MapScenarioList.Parse (data);
			break;
		case APIGateway.DataType.SkillRareList:
			skillLists [SkillType.SkillRare] = MapScenarioList.Parse (data);
			break;
		default:
			Debug.LogWarning ("Unexpected APIGateway datatype: [" + datatype + "]");
			break;
		}
	}

	public void APIDataErrorOccured (string errorText, APIGateway.DataType datatype) {
		Debug.LogWarning ("Failed to get the skill list " + datatype + ": " + errorText);
	}

	/// <summary>
	/// The names of the given types, in the order given; a list not yet fetched adds nothing.
	/// </summary>
	public string[] GetSkillList (params SkillType[] types) {
		List<string> names = new List<string> ();
		foreach (SkillType type in types) {
			if (skillLists.ContainsKey (type)) {
				names.AddRange (skillLists [type]);
			}
		}
		return names.ToArray ();
	}

	public bool IsRunning () {
		return running != null;
	}

	public bool IsPausing () {
		return running != null && isPausing;
	}

	/// <summary>
	/// A skill started while she sleeps waits, and goes on when she wakes.
	/// </summary>
	public void Resume () {
		if (running != null && isPausing) {
			isPausing = false;
			running.Resume ();
		}
	}

	/// <summary>
	/// Runs the named skill. While another runs, force replaces it and setNext keeps the name to
	/// run after it; otherwise the request is dropped.
	/// </summary>
	public void Execute (string name, bool setNext = false, bool force = false) {
		if (running != null) {
			if (force) {
				// The old skill ends fully: its choices close, and its end clears the text receivers.
				SkillChoicesManager.Instance.Cancel ();
				if (running != null) {
					running.Cancel ();
				}
			} else {
				if (setNext) {
					nextName = name;
				}
				return;
			}
		}
		Debug.Log ("LocalScenarioManager: execute " + name);
		if (localScenarios.ContainsKey (name)) {
			running = localScenarios [name] (this);
		} else {
			running = new BaseMapScenarioFromServer (this, name);
		}
		isPausing = ManagerList.HPManager.isSleeping;
		running.Execute (isPausing);
	}

	/// <summary>
	/// The player's words go to whoever waits for text, then to the running skill.
	/// </summary>
	public void Next (string utterance) {
		foreach (ITextInputReceiver receiver in nextReceivers.ToArray ()) {
			receiver.TextInput (utterance);
		}
		if (running != null) {
			running.Next (utterance);
		}
	}

	public void AddNextReceiver (ITextInputReceiver receiver) {
		if (!nextReceivers.Contains (receiver)) {
			nextReceivers.Add (receiver);
		}
	}

	public void RemoveNextReceiver (ITextInputReceiver receiver) {
		nextReceivers.Remove (receiver);
	}

	public void Say (string text, float pitch, float range, float rate, float volume) {
		ManagerList.BehaviorManager.Say (text, string.Empty, pitch, range, rate, volume);
	}

	/// <summary>
	/// The running skill has ended: the music goes back, and a skill kept for next starts.
	/// </summary>
	public void NotifyEndOfScenario () {
		if (running == null) {
			return;
		}
		running = null;
		nextReceivers.Clear ();
		BGMManager.Instance.OnLocalScenarioFinished ();
		if (nextName != null) {
			string name = nextName;
			nextName = null;
			Execute (name);
		}
	}
}
