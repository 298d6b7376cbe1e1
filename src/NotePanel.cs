/*
 * Fills one note row. Header texts come from the date, the user name and the bot name, and each
 * learned utterance becomes one child row under this panel's own content object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NotePanel : MonoBehaviour
{
	[SerializeField]
	private GameObject _itemListContent;

	[SerializeField]
	private GameObject _itemNode;

	private List<string> LearnedTexts = new List<string>();

	[SerializeField]
	private Text _dateText;

	[SerializeField]
	private Text _mainText;

	[SerializeField]
	private Text _smallText1;

	[SerializeField]
	private Text _smallText2;

	private Text _nodeText;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Set(string date, string mainText, List<Dictionary<string, string>> learnedTexts, string userName)
	{
		string botName = ManagerList.UserManager.BotName;

		_dateText.text = date + botName + " のノート";
		_mainText.text = mainText;
		_smallText1.text = userName + "の日記";
		_smallText2.text = userName + "が" + botName + "に言ったこと";

		foreach (Dictionary<string, string> dic in learnedTexts) {
			// Each entry must hold an utter key, or the dictionary indexer throws. Entries are
			// appended to LearnedTexts without clearing it first.
			LearnedTexts.Add (dic ["utter"]);
		}

		// The Text is looked up on the template node, not on the clones.
		_nodeText = _itemNode.transform.FindChild ("learnedText").GetComponent<Text> ();
		CreateItemList ();
	}

	private void setTestData()
	{
		LearnedTexts.Add ("旅行行きたい");
		LearnedTexts.Add ("学校に行った");
		LearnedTexts.Add ("泣きたい");
		LearnedTexts.Add ("ラーメン食べた");
		LearnedTexts.Add ("寝たい");
		LearnedTexts.Add ("ひとみ大好き");
	}

	private void CreateItemList()
	{
		foreach (Transform n in _itemListContent.transform) {
			Destroy (n.gameObject);
		}

		foreach (var learnedTextText in LearnedTexts) {

			// The text is written on the template before each Instantiate, so each clone copies
			// the utterance set at that moment.
			_nodeText.text = learnedTextText;
			SetChild (_itemListContent, _itemNode);
		}
	}

	/// <summary>
	/// 子オブジェクト設定
	/// </summary>
	public Transform SetChild (GameObject parent, GameObject child, string name = null)
	{
		GameObject c = GameObject.Instantiate (child);
		c.transform.SetParent (parent.transform);
		c.transform.localPosition = new Vector3 (0, 0, 0);
		c.transform.localScale = new Vector3 (1, 1, 1);
		c.name = name != null ? name : child.name;
		return c.transform;
	}

	public void onBackButtonClicked()
	{
		
	}

}
