using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of taught words, each with the reply the character gives to it.
/// </summary>
public class KeywordPanel : MonoBehaviour {

	private const string separator = " : ";

	public void InitializeKeywordList () {
		string list = string.Empty;
		foreach (var keyword in UserKeywordList.GetKeywordSet ()) {
			list += keyword.Key + separator + keyword.Value + "\n";
		}
		gameObject.transform.FindChild ("keywordText").GetComponent<Text> ().text = list;
	}
}
