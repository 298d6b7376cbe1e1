using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// One scene of a map scenario: its lines, parsed. A line is either text that the character says,
/// or a command after the three prefix fields ("- - -0 /command args"):
/// /b-choices label:Scene,… (choices, each leading to a scene), /b-input word:Scene,… (the
/// player's next words, an exact match leading to its scene), /next-scenario Scene, /exit.
/// </summary>
public class ListScenarioModel {

	public enum Command {
		Say,
		BranchChoices,
		BranchInput,
		NextScenario,
		Exit
	}

	public class Line {
		public Command Command;
		/// <summary>
		/// The text to say, or the scene to go to.
		/// </summary>
		public string Text;
		/// <summary>
		/// A branch's labels (or words) and the scenes they lead to.
		/// </summary>
		public List<string> Labels = new List<string> ();
		public List<string> Scenes = new List<string> ();
	}

	private static readonly Regex prefixed = new Regex (@"^\S+\s+\S+\s+-?\d+\s+(.*)$");

	public string Name { get; private set; }
	public List<Line> Lines { get; private set; }

	private ListScenarioModel (string name, List<Line> lines) {
		Name = name;
		Lines = lines;
	}

	/// <summary>
	/// Null when a command is unknown or a branch has an item that is not label:Scene.
	/// </summary>
	public static ListScenarioModel Parse (string name, string[] lines) {
		List<Line> parsed = new List<Line> ();
		foreach (string raw in lines) {
			string text = raw.Trim ();
			if (text.Length == 0) {
				continue;
			}
			Match m = prefixed.Match (text);
			if (m.Success) {
				text = m.Groups [1].Value;
			}
			if (!text.StartsWith ("/")) {
				parsed.Add (new Line { Command = Command.Say, Text = text });
				continue;
			}
			string[] commandAndArgs = text.Split (new char[] { ' ' }, 2);
			string args = commandAndArgs.Length > 1 ? commandAndArgs [1].Trim () : string.Empty;
			Line line = new Line ();
			switch (commandAndArgs [0]) {
			case "/b-choices":
				line.Command = Command.BranchChoices;
				break;
			case "/b-input":
				line.Command = Command.BranchInput;
				break;
			case "/next-scenario":
				line.Command = Command.NextScenario;
				line.Text = args;
				break;
			case "/exit":
				line.Command = Command.Exit;
				break;
			default:
				return null;
			}
			if (line.Command == Command.BranchChoices || line.Command == Command.BranchInput) {
				foreach (string item in args.Split (',')) {
					if (item.Length == 0) {
						continue;
					}
					int colon = item.LastIndexOf (':');
					if (colon <= 0) {
						return null;
					}
					line.Labels.Add (item.Substring (0, colon));
					line.Scenes.Add (item.Substring (colon + 1));
				}
			}
			parsed.Add (line);
		}
		return new ListScenarioModel (name, parsed);
	}

	public string ToText () {
		string text = "{" + Name + ":";
		foreach (Line line in Lines) {
			text += " [" + line.Command + " " + line.Text + " " + string.Join (",", line.Labels.ToArray ()) + "]";
		}
		return text + "}";
	}
}
