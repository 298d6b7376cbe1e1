using System.Collections.Generic;

/// <summary>
/// Waits for several runs at once; a null run is nothing to wait for.
/// </summary>
public class Waiter {

	private List<IToWaitFor> waiting = new List<IToWaitFor> ();

	public void WaitFor (IToWaitFor toWaitFor) {
		if (toWaitFor != null) {
			waiting.Add (toWaitFor);
		}
	}

	/// <summary>
	/// How many of the runs waited for are still running.
	/// </summary>
	public int GetNumWaiting () {
		waiting.RemoveAll (w => !w.IsRunning ());
		return waiting.Count;
	}

	public void Cancel () {
		foreach (IToWaitFor w in waiting.ToArray ()) {
			w.Cancel ();
		}
		waiting.Clear ();
	}
}
