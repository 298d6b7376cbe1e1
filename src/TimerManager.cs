/// <summary>
/// Counts the time it is given and shows it as minutes and seconds.
/// </summary>
public class TimerManager {

	private float elapsed = 0f;

	public string _currentTimer { get; private set; }

	public TimerManager () {
		UpdateTimer (0f);
	}

	public void UpdateTimer (float delta) {
		elapsed += delta;
		int seconds = (int)elapsed;
		_currentTimer = string.Format ("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}
}
