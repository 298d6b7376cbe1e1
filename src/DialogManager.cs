/*
 * Keeps two dialogue histories. Speaker and speech lists are filled from JSON strings for the log
 * popup. A list of LogJSON entries is saved in PlayerPrefs through PrefsUtility; it is loaded in
 * Start and rewritten in full on every AddSpeechLog.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour
{
	private const int logNumLimit = 100;

	private const string separator = " : ";
	private const string logPrefsKey = "dialog_list";

	private List<string> speakerList = new List<string> ();
	private List<string> speechList = new List<string> ();

	[System.Serializable]
	public class LogJSON
	{
		public string speaker = string.Empty;
		public string text = string.Empty;
		public LogJSON (string speaker, string text)
		{
			this.speaker = speaker;
			this.text = text;
		}
	}

	/// <summary>
	/// Start replaces this list with the saved one.
	/// </summary>
	private List<LogJSON> logList = new List<LogJSON> ();

	public bool HasNewData {
		get;
		set;
	}

	void Awake ()
	{
		// Only the first DialogManager is registered with ManagerList.
		if(ManagerList.DialogManager == null)
			ManagerList.DialogManager = this;
		HasNewData = false;
	}

	void Start ()
	{
		getLogMemory ();
	}

	void Update ()
	{
	}

	/// <summary>
	/// Each string is parsed as a LogJSON; both lists are then reversed, so the last string given
	/// comes first.
	/// </summary>
	public void SetDialogHistory (List<string> jsonListString)
	{
		speakerList.Clear ();
		speechList.Clear ();
		foreach (string item in jsonListString) {
			LogJSON logJson = JsonUtility.FromJson<LogJSON>(item);
			speakerList.Add (logJson.speaker);
			speechList.Add (logJson.text);
		}
		speakerList.Reverse ();
		speechList.Reverse ();
		HasNewData = true;
        ManagerList.PopupManager.PopupLog ();
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<string> GetSpeakerList ()
	{
		return speakerList;
	}

	public List<string> GetSpeechList ()
	{
		return speechList;
	}

	// PlayerPrefsに記録したログを取得する
	private void getLogMemory ()
	{
		logList = PrefsUtility.LoadList<LogJSON> (logPrefsKey);
	}

	// ログをメモリに保存
	public void AddSpeechLog (string name, string speech)
	{
		// Example: with 101 entries the oldest is removed to leave 100, then the new one is added,
		// so 101 are saved.
		while (logList.Count > logNumLimit) {
			logList.RemoveAt (0);
		}
		LogJSON log = new LogJSON (name, speech);
		logList.Add (log);
		PrefsUtility.SaveList<LogJSON> (logPrefsKey, logList);
	}

	public List<LogJSON> GetLog ()
	{
		return logList;
	}

	public void DeleteLog ()
	{
		// The list in memory is emptied too, so the next AddSpeechLog does not save it again.
		PlayerPrefs.DeleteKey (logPrefsKey);
		logList.Clear ();
	}
}
