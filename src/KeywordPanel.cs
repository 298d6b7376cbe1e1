using UnityEngine;

/// <summary>
/// The list of taught words. Written by the Panels issue.
/// </summary>
public class KeywordPanel : MonoBehaviour {

	public void InitializeKeywordList () { }
}
