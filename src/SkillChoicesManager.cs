/*
 * Shows a receiver's choices on the popup choice panel and registers itself through
 * AddNextReceiver until it closes. A text that exactly matches a choice closes the panel and gives
 * the receiver that choice's index, while Cancel closes it and tells the receiver instead. The
 * delayed variant checks every 0.1 seconds until speech and its queue are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a skill's choices on the choice panel; the chosen text comes back as the player's words,
/// and its index goes to the receiver.
/// </summary>
public class SkillChoicesManager : MonoBehaviour, ITextInputReceiver {

	public static SkillChoicesManager Instance { get; private set; }

	public static SkillChoicesManager GetInstance () {
		return Instance;
	}

	private ISkillChoicesReceiver receiver;
	private List<string> choices = new List<string> ();

	public bool IsShowing { get; private set; }

	void Awake () {
		Instance = this;
	}

	public void SetChoices (ISkillChoicesReceiver receiver, IList<string> choices) {
		this.receiver = receiver;
		// Copied, so later changes to the caller's list do not change what TextInput matches
		// against.
		this.choices = new List<string> (choices);
		IsShowing = true;
		LocalScenarioManager.GetInstance ().AddNextReceiver (this);
		ManagerList.PopupManager.SetChoicesText (this.choices);
		ManagerList.PopupManager.PopupChoicePanel ();
	}

	/// <summary>
	/// Waits until she has said everything queued, then shows the choices.
	/// </summary>
	public void SetChoicesAfterSpeaking (ISkillChoicesReceiver receiver, IList<string> choices) {
		StartCoroutine (setChoicesAfterSpeaking (receiver, choices));
	}

	private IEnumerator setChoicesAfterSpeaking (ISkillChoicesReceiver receiver, IList<string> choices) {
		while (ManagerList.SoundManager.IsSpeaking || ManagerList.SoundManager.GetSQueueCount () > 0) {
			yield return new WaitForSeconds (0.1f);
		}
		SetChoices (receiver, choices);
	}

	public void TextInput (string text) {
		int index = choices.IndexOf (text);
		// A text that is not a choice is ignored and the panel stays open; with duplicate choices,
		// IndexOf gives the first.
		if (index < 0) {
			return;
		}
		ManagerList.PopupManager.CloseChoicePanel ();
		// close clears the receiver before the callback, so a receiver that calls SetChoices again
		// from Choosed keeps its new state.
		ISkillChoicesReceiver chosen = close ();
		chosen.Choosed (this, index);
	}

	public void Cancel () {
		if (!IsShowing) {
			return;
		}
		ManagerList.PopupManager.CloseChoicePanel ();
		ISkillChoicesReceiver cancelled = close ();
		cancelled.Canceled (this);
	}

	private ISkillChoicesReceiver close () {
		IsShowing = false;
		LocalScenarioManager.GetInstance ().RemoveNextReceiver (this);
		ISkillChoicesReceiver current = receiver;
		receiver = null;
		return current;
	}
}
