/*
 * Callback that receives the previous and new state on each transition.
 */
using UnityEngine;

public interface GeneralStateListener {

	void Notified(GeneralStateMachine.State latest, GeneralStateMachine.State next);

}
