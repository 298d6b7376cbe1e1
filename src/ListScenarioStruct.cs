/// <summary>
/// One run of a scene: running from its start until its last line is done or it is cancelled.
/// </summary>
public class ListScenarioStruct : IToWaitFor {

	public ListScenarioModel Model { get; private set; }

	public bool IsCanceled { get; private set; }

	private bool isFinished;

	public ListScenarioStruct (ListScenarioModel model) {
		Model = model;
	}

	public bool IsRunning () {
		return !isFinished && !IsCanceled;
	}

	public void Finish () {
		isFinished = true;
	}

	public void Cancel () {
		IsCanceled = true;
	}
}
