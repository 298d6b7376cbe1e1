/// <summary>
/// A scene's lines. Parsed by the Scenarios issue; until then nothing parses.
/// </summary>
public class ListScenarioModel {

	public static ListScenarioModel Parse (string name, string[] lines) {
		return null;
	}

	public string ToText () { return string.Empty; }
}
