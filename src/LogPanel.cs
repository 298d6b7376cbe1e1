using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The conversation log: every line said by either side, oldest first, with the speaker's name.
/// </summary>
public class LogPanel : MonoBehaviour {

	private const string separator = " : ";

	public void Initialize () {
		string log = string.Empty;
		foreach (DialogManager.LogJSON line in ManagerList.DialogManager.GetLog ()) {
			log += line.speaker + separator + line.text + "\n";
		}
		gameObject.transform.FindChild ("logText").GetComponent<Text> ().text = log;
	}
}
