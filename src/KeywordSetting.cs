using UnityEngine;

/// <summary>
/// The Keyword scene, where the player teaches words. Written by the Panels issue.
/// </summary>
public class KeywordSetting : MonoBehaviour {

	public static bool IsActive { get; private set; }

	public string CurrentKeyword { get; private set; }

	void Awake () {
		ManagerList.KeywordSetting = this;
	}

	public void SetKeywordCount () { }
}
