/// <summary>
/// The waitable run of one scene. Written by the Scenarios issue.
/// </summary>
public class ListScenarioStruct : IToWaitFor {

	public ListScenarioModel Model { get; private set; }

	public ListScenarioStruct (ListScenarioModel model) {
		Model = model;
	}

	public bool IsRunning () { return false; }
	public void Cancel () { }
}
