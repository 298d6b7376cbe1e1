/// <summary>
/// Story progress: the stage level and how many of its scenarios are done.
/// </summary>
public class StoryManager {

	public static StoryManager Instance { get; } = new StoryManager ();

	public int _level = 1;
	public int _scnNumber = 0;
	public int _scnAmount = 0;
}
