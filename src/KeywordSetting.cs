using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Keyword scene, opened over Main: the player writes a word, and what the player says next
/// is its meaning, which the character answers to that word from then on.
/// </summary>
public class KeywordSetting : MonoBehaviour {

	/// <summary>
	/// True while the Keyword scene is open.
	/// </summary>
	public static bool IsActive { get; private set; }

	private InputField keywordInput;
	private Text keywordCount;

	public string CurrentKeyword {
		get { return keywordInput.text; }
	}

	void Awake () {
		ManagerList.KeywordSetting = this;
		IsActive = true;
		keywordInput = GameObject.Find ("keywordInput").GetComponent<InputField> ();
		keywordCount = GameObject.Find ("keywordCount").GetComponent<Text> ();
	}

	void Start () {
		SetKeywordCount ();
	}

	void OnDestroy () {
		IsActive = false;
	}

	/// <summary>
	/// Shows how many words are taught of the limit, e.g. "2/5".
	/// </summary>
	public void SetKeywordCount () {
		keywordCount.text = UserKeywordList.GetKeywordCount () + "/" + UserKeywordList.GetKeywordLimit ();
	}

	/// <summary>
	/// Saves the current word with the meaning the player said; at the limit the player is asked
	/// to extend it instead. An empty word is not saved, and a word already taught stays as it is.
	/// </summary>
	public void Teach (string meaning) {
		if (CurrentKeyword.Length == 0 || UserKeywordList.GetKeywordSet ().ContainsKey (CurrentKeyword)) {
			return;
		}
		if (UserKeywordList.GetKeywordCount () >= UserKeywordList.GetKeywordLimit ()) {
			ManagerList.PopupManager.Popup (AlertTextList.ExtendKeyword);
			return;
		}
		UserKeywordList.SetKeywordSet (CurrentKeyword, meaning);
		SetKeywordCount ();
	}

	public void onBackButtonClicked () {
		ManagerList.UIManager.ShowMainMenus (true);
		// She slid aside when the scene opened; she slides back.
		ManagerList.AnimationManager.InitializeAxesAnimation ();
		SceneManager.UnloadSceneAsync ("Keyword");
	}
}
