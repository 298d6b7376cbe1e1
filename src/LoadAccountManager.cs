/*
 * Lets the player carry an account to another device from the Menu scene. The get-token button
 * asks RalvaliaGateway for a temporary token, which DisplayTemporaryToken then shows. The input
 * buttons store the token kind in tokenType and open the token panel. ParseLoadedUserData keeps a
 * server reply in private fields and shows it, and SwitchUser then writes that kept account into
 * the local managers and loads Main, so SwitchUser needs a successful parse first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MiniJSON;
using UnityEngine.UI;

public class LoadAccountManager : MonoBehaviour {

	public static string tokenTypeNormal = "normal";
	public static string tokenTypeOldApp = "oldApp";

	/// <summary>
	/// Raw strings from user_data; level, diamond, free_diamond and max_hp are parsed as numbers
	/// only in generateDisplayText and SwitchUser.
	/// </summary>
	private string user_id;
	private string level;
	private string diamond;
	private string user_name;
	private string user_token;
	private string max_hp;
	private List<string> userItemsList=new List<string>();
	private List<string> userSkillList = new List<string>();

	private string free_diamond;

	private DiamondManager _diamond;

	//normal or oldApp
	public string tokenType;

	void Awake()
	{
		ManagerList.LoadAccountManager = this;
	}

	// Use this for initialization
	void Start () {
		// The Menu scene opens on the settings, whose scenario rows come from the server.
		ManagerList.RalvaliaGateway.GetPersonality();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// The settings belong to the Menu scene: they close when it is left.
	/// </summary>
	void OnDestroy () {
		ManagerList.PopupManager.CloseSetting ();
	}

	public void onGetTokenButtonClicked()
	{
		ManagerList.PopupManager.PopupDisablePanel();
		//RalvaliaGatewayへ送信
		ManagerList.RalvaliaGateway.GetTmporaryToken();
	}

	public void DisplayTemporaryToken(string token)
	{
		string displayString="以下のトークンを新しい機種で入力してください\n(有効期限は３時間です)\n\n";
		displayString += token;

		ManagerList.PopupManager.Popup(displayString);
	}

	public void onInputTokenButtonClicked()
	{
		tokenType = tokenTypeNormal;
		ManagerList.PopupManager.PopupTokenPanel();
	}

	public void onOldAppInputTokenButtonClicked()
	{
		tokenType = tokenTypeOldApp;
		ManagerList.PopupManager.PopupTokenPanel();
	}

	public void onBackButtonClicked()
	{
		SceneManager.LoadScene("Main");
	}

	public void ParseLoadedUserData(string jsonString)
	{
		userItemsList.Clear();
		userSkillList.Clear();

		// The non-generic IDictionary indexer returns null for a missing key, so a reply without
		// items or skills skips those loops.
		IDictionary json = (IDictionary)Json.Deserialize (jsonString);
		IDictionary userData = (IDictionary)json["user_data"];
		IList items=(IList)json["items"];
		IList skills = (IList)json["skills"];

		//アカウント情報読み込み
		if (userData == null) {
			// A reply with no user_data is treated as a bad token: only a message is shown, and
			// the lists stay cleared.
			ManagerList.PopupManager.Popup ("不正なトークンです");
			return;
		} else {
			// ToString on each value requires every key to be present; the account panel opens
			// inside SetUserData, before items and skills are read.
			SetUserData (userData ["user_id"].ToString (), userData ["level"].ToString (), userData ["coin"].ToString (), userData ["name"].ToString (), userData ["token"].ToString (), userData ["max_hp"].ToString (), userData ["free_coin"].ToString ());
		}

		if (items != null) {
			foreach (IDictionary item in items) {
				AddUserItem (item ["item_id"].ToString ());
			}
		}

		if (skills != null) {
			foreach (IDictionary skill in skills) {
				userSkillList.Add(skill["skill_name"].ToString());
			}
		}
			
	}

	public void SetUserData(string user_id, string level, string diamond, string user_name, string user_token, string max_hp, string free_diamond){
		this.user_id = user_id;
		this.level = level;
		this.diamond = diamond;
		this.user_name = user_name;
		this.user_token = user_token;
		this.max_hp = max_hp;
		this.free_diamond = free_diamond;

		ManagerList.PopupManager.PopupAccountInfoPanel(generateDisplayText());
	}


	public void AddUserItem(string item_id)
	{
		userItemsList.Add (item_id);
	}

	private string generateDisplayText(){
		string resultText = string.Empty;

		// For example, diamond "120" and free_diamond "30" display as 150; int.Parse throws on a
		// non-integer string.
		int displayDiamond=int.Parse(diamond)+int.Parse(free_diamond);

		resultText = "ユーザー名：" + user_name + "\n\nレベル：" + level + "\n\nダイアモンド：" + displayDiamond.ToString ()+"個\n\nスタミナ上限：" + max_hp;

		return resultText;
	}

	public void SwitchUser()
	{
		// Saves the kept id and token first, then replaces name, diamonds, level, items, skills
		// and max HP on this device.
		ManagerList.UserManager.SaveUserID (user_id,user_token);
		ManagerList.RalvaliaGateway.InitHashValue ();

		ManagerList.UserManager.SaveName (user_name);
		_diamond = DiamondManager.Instance;
		_diamond.ForceSetNum (int.Parse (diamond),DiamondManager.PaidCoin);
		_diamond.ForceSetNum (int.Parse (free_diamond),DiamondManager.FreeCoin);
		SetLevel (float.Parse (level));

		// Wiping first leaves exactly the parsed ids; each UserItemList.AddUserItem call saves to
		// PlayerPrefs.
		UserItemList.DeleteAllItem ();
		if(userItemsList!=null){
			foreach(string item in userItemsList){
				UserItemList.AddUserItem (item);
			}
		}

		UserSkillList.DeleteAllSkill ();
		if (userSkillList != null) {
			foreach (string skill in userSkillList) {
				UserSkillList.AddSkill (skill);
			}
		}

		ManagerList.HPManager.ForceSetMaxHp (int.Parse (max_hp));

		ManagerList.PopupManager.CloseAccountInfoPanel ();

		//RalvaliaGatewayに切り替え結果を送信(この時点で切り替えたのを認めさせる)
		ManagerList.RalvaliaGateway.SetNewUserToken();

		SceneManager.LoadScene("Main");
	}

	/// <summary>
	/// SwitchUser passes the server's level string through float.Parse, so "12" is stored as 12.0
	/// under "level".
	/// </summary>
	private void SetLevel(float level){
		PlayerPrefs.SetFloat ("level", level);
	}
}
