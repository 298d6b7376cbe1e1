using UnityEngine;

/// <summary>
/// A panel that opens and closes by showing or hiding its object. It stays shown until its first
/// frame, so that the managers' Awake can still find it and what it holds.
/// </summary>
public class Popup : MonoBehaviour {

	public enum State {
		Open,
		Close
	}

	public State state { get; private set; } = State.Close;

	void Start () {
		if (state != State.Open) {
			Close ();
		}
	}

	public void Open () {
		state = State.Open;
		gameObject.SetActive (true);
	}

	public void Close () {
		state = State.Close;
		gameObject.SetActive (false);
	}

	public void Toggle () {
		if (state == State.Open) {
			Close ();
		} else {
			Open ();
		}
	}
}
