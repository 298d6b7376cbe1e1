/*
 * Scenario that can be executed, advanced with user utterance text, paused, resumed or cancelled.
 */
using UnityEngine;

public interface ILocalScenario {

	void Execute(bool isPausing);

	void Next(string userUtterance);

	void Cancel();
	
	void Resume();

	void Pause();

}
