/*
 * Tracks one task's lifecycle through the State enum and tells every registered listener about
 * each transition, passing the previous and new state. Run is valid only from INITIAL, while
 * Finish, Succeed and Fail are valid from INITIAL or RUNNING. Any other call logs an error and
 * moves to ERROR instead of the requested state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralStateMachine : IToWaitFor {

	public enum State {INITIAL, RUNNING, FINISHED, SUCCEEDED, FAILED, ERROR}

	public State Now{ get; protected set; }

	private List<GeneralStateListener> listeners;


	public GeneralStateMachine(State initialState) {
		
		// The list must exist before Transit runs, since Transit iterates it; the first
		// notification therefore reaches no listener.
		listeners = new List<GeneralStateListener>();
		
		Transit (initialState);
		
	}
	
	
	public GeneralStateMachine() : this(State.INITIAL) {
		
	}

	public void AddListener(GeneralStateListener listener) {
		
		listeners.Add (listener);
		
	}
	#region IToWaitFor
	
	public bool IsRunning() {
		
		return (Now == State.RUNNING);
		
	}
	#endregion IToWaitFor
	
	public bool IsFinished() {
		
		return (Now == State.FINISHED || Now == State.SUCCEEDED || Now == State.FAILED || Now == State.ERROR);
		
	}
	
	
	public void Run() {
		
		State next = State.RUNNING;
		
		switch (Now) {
			
		case State.INITIAL:
			
			Transit (next);
			break;
			
		default:
			
			Error (next);
			break;
			
		}
		
	}
	public void Finish() {
		
		switch (Now) {
			
		case State.INITIAL: case State.RUNNING:		
			Transit (State.FINISHED);
			break;
			
		default:
			
			Error (State.FINISHED);
			break;
			
		}
		
	}
	#region IToWaitFor
	public void Cancel() {
		
	}
	#endregion IToWaitFor
	
	public void Succeed() {
		
		switch (Now) {
			
		case State.INITIAL: case State.RUNNING:
			
			Transit (State.SUCCEEDED);
			break;
			
		default:
			
			Error (State.SUCCEEDED);
			break;
			
		}
		
	}
	
	public void Fail() {
		
		switch (Now) {
			
		case State.INITIAL: case State.RUNNING:
			
			Transit (State.FAILED);
			break;
			
		default:
			
			Error (State.FAILED);
			break;
			
		}
		
	}
	
	private void Transit(State nextState) {
		
		State latest = Now;
		Now = nextState;
		
		// Listeners must not call AddListener from inside Notified, because changing the list
		// during this foreach throws.
		foreach (GeneralStateListener listener in listeners) {
			
			listener.Notified(latest, nextState);
			
		}
		
	}
	
	protected void Error(State nextState) {
		
		Debug.LogError ("Invalid State transition " + Now.ToString () + " -> " + nextState.ToString ());
		
		// Listeners see the current state and ERROR, not the requested state; calling Error again
		// from ERROR transits from ERROR to ERROR.
		Transit (State.ERROR);
		
	}

}
