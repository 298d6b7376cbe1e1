using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs scenes' lines in order: she says each text line and the next waits until she has said it;
/// branches go to a BranchProcessor and jumps to MapScenarioExecuter.Next, and the scene goes on
/// once they are done.
/// </summary>
public class ListScenarioExecuter {

	public static ListScenarioExecuter Instance { get; } = new ListScenarioExecuter ();

	private List<ListScenarioStruct> running = new List<ListScenarioStruct> ();

	public void Execute (ListScenarioStruct lss) {
		running.Add (lss);
		LocalScenarioManager.GetInstance ().StartCoroutine (run (lss));
	}

	/// <summary>
	/// With force, the scenes running now are cancelled first.
	/// </summary>
	public void ExecuteNext (ListScenarioStruct lss, bool force) {
		if (force) {
			CancelListScenario ();
		}
		Execute (lss);
	}

	public void CancelListScenario () {
		foreach (ListScenarioStruct lss in running.ToArray ()) {
			lss.Cancel ();
		}
		running.Clear ();
	}

	private IEnumerator run (ListScenarioStruct lss) {
		foreach (ListScenarioModel.Line line in lss.Model.Lines) {
			if (lss.IsCanceled) {
				break;
			}
			switch (line.Command) {
			case ListScenarioModel.Command.Say:
				LocalScenarioManager.GetInstance ().Say (line.Text, -1f, -1f, -1f, -1f);
				yield return waitUntilSaid ();
				break;
			case ListScenarioModel.Command.BranchChoices:
				BranchProcessor choices = new BranchProcessor ();
				choices.ProcessBranchChoices (line.Labels, line.Scenes, MapScenarioExecuter.Instance);
				yield return waitFor (choices, lss);
				break;
			case ListScenarioModel.Command.BranchInput:
				BranchProcessor input = new BranchProcessor ();
				input.ProcessBranchTextInput (line.Labels, line.Scenes);
				yield return waitFor (input, lss);
				break;
			case ListScenarioModel.Command.NextScenario:
				yield return waitFor (MapScenarioExecuter.Instance.Next (line.Text), lss);
				break;
			case ListScenarioModel.Command.Exit:
				lss.Finish ();
				running.Remove (lss);
				MapScenarioExecuter.Instance.Finish ();
				yield break;
			}
		}
		lss.Finish ();
		running.Remove (lss);
	}

	private IEnumerator waitUntilSaid () {
		SoundManager sound = ManagerList.SoundManager;
		while (sound.IsSpeaking || sound.GetSQueueCount () > 0) {
			yield return null;
		}
	}

	private IEnumerator waitFor (IToWaitFor step, ListScenarioStruct lss) {
		while (step != null && step.IsRunning () && !lss.IsCanceled) {
			yield return null;
		}
	}
}
