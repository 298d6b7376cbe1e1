/*
 * Keeps a small diary of dated notes in player prefs and shows them as a scrolling list of
 * NotePanel rows. SaveNote parses a server JSON string into a Note, trims the list and removes any
 * note with the same date, then writes the whole list back under note_list. CreateItemList reloads
 * from prefs, replaces the rows in stored order and scrolls to the right end. The notes field is
 * shared: each load replaces it, and the add path then mutates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NoteManager : MonoBehaviour
{
	private const string notePrefsKey = "note_list";

	private const int noteNumLimit = 10;

	[SerializeField]
	private GameObject _itemListContent;

	[SerializeField]
	private GameObject _itemNode;

	private List<Note> notes = new List<Note>();

	private ScrollRect scroll;

	[System.Serializable]
	public class NoteJSON
	{
		public string date = string.Empty;
		public string main_text = string.Empty;
		public string learned_texts = string.Empty;
	}

	[System.Serializable]
	private class Note
	{
		public string date;

		public string mainText;

		public List<Dictionary<string, string>> learnedTexts;

		public Note(string _date, string _mainText, List<Dictionary<string, string>> _learnedTexts)
		{
			date = _date;
			mainText = _mainText;
			learnedTexts = _learnedTexts;
		}
	}

	private int debugDateIndex;

	private void Awake()
	{
		ManagerList.NoteManager = this;
	}

	private void Start()
	{
        LoadNotes();
	}

	private void Update()
	{
	}

	private void clearChildren()
	{
		// Destroy takes effect at the end of the frame, so the old rows still sit under the
		// content while the new ones are added.
		foreach (Transform n in _itemListContent.transform) {
			Destroy (n.gameObject);
		}
	}
    
	public void CreateItemList()
	{
		clearChildren ();

		LoadNotes ();
		foreach (Note n in notes) {
			Debug.Log(n.mainText);
			NotePanel p = SetChild (_itemListContent, _itemNode).GetComponent<NotePanel> ();
			p.Set (n.date, n.mainText, n.learnedTexts, ManagerList.UserManager.UserName);
		}

		SetScrollTop ();
	}

	/// <summary>
	/// 子オブジェクト設定
	/// </summary>
	private Transform SetChild (GameObject parent, GameObject child, string name = null)
	{
		GameObject c = GameObject.Instantiate (child);
		c.transform.SetParent (parent.transform);
		c.transform.localPosition = new Vector3 (0, 0, 0);
		c.transform.localScale = new Vector3 (1, 1, 1);
		c.name = name != null ? name : child.name;
		return c.transform;
	}

	public void LoadNotes()
	{
		notes = PrefsUtility.LoadList<Note>(notePrefsKey);
	}

	public void DebugNotes()
	{
		notes = PrefsUtility.LoadList<Note>(notePrefsKey);

		foreach (Note note in notes) {
			Debug.Log("note date : " + note.date);
		}

	}

	public void DebugAddNotes()
	{

		string[] daates = new string[3]{"2017-03-04", "2017-03-05", "2017-03-06"};

		addNoteToList (daates [debugDateIndex], "main text", new List<Dictionary<string, string>> ());

		PrefsUtility.SaveList<Note>(notePrefsKey, notes);

		debugDateIndex++;
		if (debugDateIndex ==3) {
			debugDateIndex = 0;
		}

	}

	public void SaveNote(string jsonString)
	{
		AddNote(jsonString);

		PrefsUtility.SaveList<Note>(notePrefsKey, notes);
	}

	public void AddNote(string jsonString)
	{
		// JsonUtility fills date and main_text but cannot map an array of key/value objects, so
		// learned_texts is read separately from the same string through MiniJSON.
		NoteJSON note = JsonUtility.FromJson<NoteJSON>(jsonString);
		string date = note.date;
		string mainText = note.main_text;

        IDictionary data = (IDictionary)MiniJSON.Json.Deserialize(jsonString);

        IList learnedTextsList = (IList)data["learned_texts"];

		if (learnedTextsList == null) {
            addNoteToList(date, mainText, new List<Dictionary<string, string>>());
		} else {
            List<Dictionary<string, string>> learnedTexts = new List<Dictionary<string, string>>();

            foreach (IDictionary dic in learnedTextsList) {
                Dictionary<string, string> childDic = new Dictionary<string, string>();
                foreach(string str in dic.Keys){
                    Debug.Log (str);
                    Debug.Log (dic[str]);

                    // Every value in a learned_texts entry must be a string; any other JSON type
                    // fails this cast.
                    childDic.Add(str, ((string)dic [str]));
                }
                learnedTexts.Add(childDic);
            }

            addNoteToList(date, mainText, learnedTexts);
		}
	
	}

	private void addNoteToList(string date, string mainText, List<Dictionary<string, string>> learnedTexts)
	{
		// Trimming runs before the same-date check and the add, so with a limit of 10 the list
		// grows to 11 notes and then stays at 11, dropping the oldest each time.
		if (notes.Count > noteNumLimit) {
			notes.RemoveAt (0);
		}

		//もし同じ日にちのノートがあれば削除
		foreach (Note note in notes) {
			// The break right after Remove ends the loop before the changed list is enumerated
			// again. At most one note per date remains, and the replacement goes to the end.
			if (note.date.Equals(date)) {
				notes.Remove (note);
				break;
			}
		}

		notes.Add(new Note (date, mainText, learnedTexts));
	} 

	public void onDiaryButtonClicked()
	{
		ManagerList.PopupManager.CloseNote ();
		ManagerList.RalvaliaGateway.RunScenario ("diary");
	}

	//ノート表示用
	public IEnumerator waitAndMove()
	{
		yield return new WaitForSeconds(0.2f);
		scroll.horizontalNormalizedPosition = 1.0f;
	}

	public void SetScrollTop()
	{
		scroll = gameObject.transform.FindChild ("itemList").GetComponent<ScrollRect> ();
		StartCoroutine (waitAndMove ());

	}
}
