/// <summary>
/// Runs a scene's lines in order. Written by the Scenarios issue.
/// </summary>
public class ListScenarioExecuter {

	public static ListScenarioExecuter Instance { get; } = new ListScenarioExecuter ();

	public void Execute (ListScenarioStruct lss) { }
	public void ExecuteNext (ListScenarioStruct lss, bool force) { }
	public void CancelListScenario () { }
}
