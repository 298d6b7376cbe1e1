/*
 * Reports whether something is running and lets it be cancelled; GeneralStateMachine implements
 * it.
 */
using UnityEngine;

public interface IToWaitFor {

	bool IsRunning();

	void Cancel();

}
