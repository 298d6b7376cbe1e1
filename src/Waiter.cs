/// <summary>
/// Waits for several runs at once. Written by the Scenarios issue.
/// </summary>
public class Waiter {

	public void WaitFor (IToWaitFor toWaitFor) { }
	public int GetNumWaiting () { return 0; }
	public void Cancel () { }
}
