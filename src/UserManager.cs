/*
 * Holds the player's profile and settings for the whole session and mirrors them in PlayerPrefs.
 * Awake keeps a single instance across scenes, registers it in ManagerList, and loads the item
 * list, keywords and settings. Start then calls CheckUserID, which asks the server for a new id
 * when none is stored, or runs firstProcess once per launch when one is. The Save methods update a
 * property and its stored key together. On resume from background, OnApplicationPause may call
 * SendFree, and CheckUserAcquiredItems reconciles items and skills with a server reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserManager : MonoBehaviour {

    private const string idKeyName = "user_id";
	private const string userToken="user_token";
    private const string nameKeyName = "user_name";
    private const string nameKeyBotName = "bot_name";
    private const string bgmKeyName = "bgm";
    private const string seKeyName = "se";
    private const string voiceKeyName = "voice";
    private const string inputTypeKeyName = "input_type";
    private const string currentSkinKey = "current_skin";
    private const string currentItemKey = "current_item";
	private const string firstRunKey = "first_run";

	/// <summary>
	/// Static, so it outlives scene reloads and duplicate instances: firstProcess runs at most once
	/// per app launch.
	/// </summary>
	private static bool isFirstRun=true;
	private static bool isFirstFree=true;

	/// <summary>
	/// Stored value meaning no id or token has been saved yet.
	/// </summary>
	private const string nullValue="-1";

	/// <summary>
	/// Minutes the app must stay in the background before resuming triggers SendFree.
	/// </summary>
	private const double freeThr = 3;

    public static int TEXT_INPUT = 0;
    public static int SPEECH_INPUT = 1;

	/// <summary>
	/// Reason codes that UserItemList.CheckAcquiredItems appends to its report, as in
	/// "a:only_on_server/".
	/// </summary>
	public static string ONLY_ON_SERVER = "only_on_server";
	public static string ONLY_ON_APP = "only_on_app";
	public static string WRONG_ITEM_COUNT="wrong_item_count";

	private string defaultBotName = "ひとみ";

    public string CurrentDialigueResponseType = RalvaliaConst.DIALOGUE_TYPE_RALVALIA;

    public static bool IsFirstRun {
        get { return isFirstRun; }
        set { isFirstRun = value; }
    }

    public string UserID {
        get; set;
    }

    public string UserName {
        get; set;
    }

    public string BotName {
        get; set;
    }

	public string UserToken{
		get;set;
	}

    public int BGM {
        get; set;
    }

    public int SE {
        get; set;
    }

    public int Voice {
        get; set;
    }

    public int InputType {
        get; set;
    }

    public string CurrentSkin {
        get; set;
    }

    public List<string> CurrentItemList {
        get; private set;
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, including the item list and keywords, but leaves the
    /// properties and static collections in memory unchanged.
    /// </summary>
    public void InitializeUserData() {
        PlayerPrefs.DeleteAll();
    }

    void Awake() {
        // When DontDestroyManager already knows an object of this name, this copy destroys itself.
        // The return matters because Destroy only takes effect at the end of the frame, and it
        // keeps the first instance in ManagerList.
        if (DontDestroyManager.IsExist(name)) {
            //すでに
            Debug.Log("is exist local memory");
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        DontDestroyManager.AddDontDestroyObject(gameObject);

        ManagerList.UserManager = this;
		// The static item and keyword collections are loaded only here, for the first instance.
		UserItemList.LoadUserItemList ();
		UserKeywordList.LoadKeywordDictionary ();
		loadInformation ();
    }

    // Use this for initialization
    void Start() {
		CheckUserID ();
		PlayerPrefs.SetInt (firstRunKey, 1);
    }

    // Update is called once per frame
    void Update() {
		
    }

	//バックグラウンド実行から帰ってきた時に呼ばれる
	void OnApplicationPause(bool pauseStatus){
		if (pauseStatus) {
			//バックグラウンドに行く時
		} else {
            LocalScenarioManager lsn = LocalScenarioManager.Instance;

            // A missing LocalScenarioManager only logs a warning and the checks continue; a
            // running scenario skips everything.
            if (lsn == null)
            {
                Debug.LogWarning("FIXME: Invalid state ... lsn == null");
            }
            else if (lsn.IsRunning()) {
                return;
            }

            //レアスカウト中なら呼ばれないようにしたい
            if (!ManagerList.BehaviorManager.CheckCurrentState (BehaviorManager.Sleeping)) {
				//free
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "Main") {
					// Only applies in the Main scene, and only when no local scenario is running
					// and the behavior state is not Sleeping.
					if (ManagerList.HPManager.GetGapTimeSincePause ().TotalMinutes > freeThr){
						// For example, a gap of 5 minutes exceeds 3 and triggers the popup and
						// SendFree; after 2 minutes nothing happens.
						SetFirstFree (true);
						ManagerList.PopupManager.PopupDisablePanel ();
						ManagerList.RalvaliaGateway.SendFree ();
					}
				}
			}
		}
	}


    /// <summary>
    /// Defaults apply on a fresh install: sounds on (1), text input, and token "-1". UserID is not
    /// read here but in CheckUserID.
    /// </summary>
    private void loadInformation() {
        UserName = PlayerPrefs.GetString(nameKeyName, "名無し");
		UserToken=PlayerPrefs.GetString(userToken,nullValue);
        BGM = PlayerPrefs.GetInt(bgmKeyName, 1);
        SE = PlayerPrefs.GetInt(seKeyName, 1);
        Voice = PlayerPrefs.GetInt(voiceKeyName, 1);
        CurrentSkin = PlayerPrefs.GetString(currentSkinKey, string.Empty);
        CurrentItemList = PrefsUtility.LoadList<string>(currentItemKey);
        InputType = PlayerPrefs.GetInt(inputTypeKeyName,TEXT_INPUT);
        BotName = PlayerPrefs.GetString(nameKeyBotName, defaultBotName);
    }

    public void SaveName(string name) {
        UserName = name;
        PlayerPrefs.SetString(nameKeyName, name);
        PlayerPrefs.Save();
    }

    public void SaveBGM(int isOn) {
        BGM = isOn;
        PlayerPrefs.SetInt(bgmKeyName, isOn);
        PlayerPrefs.Save();
    }

    public void SaveSE(int isOn) {
        SE = isOn;
        PlayerPrefs.SetInt(seKeyName, isOn);
        PlayerPrefs.Save();
    }

    public void SaveVoice(int isOn) {
        Voice = isOn;
        PlayerPrefs.SetInt(voiceKeyName, isOn);
        PlayerPrefs.Save();
    }

    public void SaveCurrentSkin(string itemId) {
        CurrentSkin = itemId;
        PlayerPrefs.SetString(currentSkinKey, itemId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores a new list built from the array; unlike the other setters, this relies on
    /// PrefsUtility and makes no PlayerPrefs.Save call.
    /// </summary>
    public void SaveCurrentItems(string[] itemIdList) {
		Debug.LogWarning ("SaveCurrentItems");
		foreach (string item in itemIdList) {
			Debug.LogWarning (item);
		}

        CurrentItemList = new List<string>(itemIdList);
        PrefsUtility.SaveList(currentItemKey, CurrentItemList);
    }

    public void SaveInputType(int type) {
        InputType = type;
        PlayerPrefs.SetInt(inputTypeKeyName, type);
        PlayerPrefs.Save();
    }

    public void SaveBotName(string botName) {
        BotName = botName;
        PlayerPrefs.SetString(nameKeyBotName, botName);
        PlayerPrefs.Save();
    }

    public void SaveUserToken(string newuserToken) {
        UserToken = newuserToken;
        PlayerPrefs.SetString(userToken, newuserToken);
        PlayerPrefs.Save();
    }

	public static void SaveUserIDFromOldAppTransfer(string id,string token,string name){
		// Static and writes PlayerPrefs only: the running instance's UserID, UserToken and
		// UserName keep their old values until something reads the keys again.
		PlayerPrefs.SetString(idKeyName, id);
		PlayerPrefs.SetString(userToken,token);
		PlayerPrefs.SetString(nameKeyName,name);
		PlayerPrefs.Save();
	}

	public void CheckUserID(){
		//ユーザIDをチェック
		Debug.Log("check user id");
		UserID = PlayerPrefs.GetString(idKeyName, nullValue);
		//最初に起動したときだけ取得してくる
		if (UserID.Equals (nullValue)) {
			// A fresh install reads "-1" and asks the server for an id; with an id stored,
			// firstProcess runs on the first call only.
			GetID ();
		} else {
			if (isFirstRun) {
				firstProcess ();
                isFirstRun = false;
            }
		}
	}

	//UserIDを教えてもらう ユーザIDが共有されることは無いから初めの時だけ取得してくる あと機種が変わるなら取得してくる
	private void GetID(){
		ManagerList.RalvaliaGateway.GetNewID();
	}

	//最初だけ共有した時に呼ばれる
	public void SaveUserID(string id,string token) {
		
		// LoadAccountManager.SwitchUser calls this with the switched account; memory and stored
		// values are set before the notification and free requests go out.
		UserID = id;
		UserToken = token;

		Debug.Log ("set id");
		Debug.Log (id);

		Debug.Log ("set token");

		PlayerPrefs.SetString(idKeyName, id);
		PlayerPrefs.SetString(userToken,token);
		PlayerPrefs.Save();

		//通知リクエスト(サーバーからユーザーデータがロードされた直後に行う)

		ManagerList.RalvaliaGateway.GetNotification (ManagerList.NotificationManager.GetLatestNotificationId ());
		ManagerList.RalvaliaGateway.GetPersonalNotification (ManagerList.NotificationManager.GetLatestPersonalNotificationId());
		//無料ガチャ
		ManagerList.RalvaliaGateway.SendFree();
	}

	/// <summary>
	/// ウィンドウを一個も出さずに音声入力ができるように
	/// acquiredItemsを送るまで持って行けるようになった
	/// </summary>
	private void firstProcess(){

		//全てのパネル表示を
		ManagerList.PopupManager.PopupDisablePanel ();
		// Disables the panels first, then sends the open parameter, the acquired-item request,
		// both notification requests and SendFree, in that order.
		ManagerList.RalvaliaGateway.SendGameParameter ("open");

		//本当は起動してきたva/open/acquireditemsのリクエストが帰ってきた時に実行される
		ManagerList.RalvaliaGateway.GetAcquiredItem ();

		//通知リクエスト(サーバーから取得)
		ManagerList.RalvaliaGateway.GetNotification (ManagerList.NotificationManager.GetLatestNotificationId ());
		ManagerList.RalvaliaGateway.GetPersonalNotification (ManagerList.NotificationManager.GetLatestPersonalNotificationId());
		//無料ガチャ
		ManagerList.RalvaliaGateway.SendFree();

    }

	public bool CheckIfFirstFree(){
		return isFirstFree;
	}

	public void SetFirstFree(bool value){
		isFirstFree = value;
	}

	public void CheckUserAcquiredItems(string jsonString) {
		IDictionary json = (IDictionary)MiniJSON.Json.Deserialize(jsonString);
		// A reply without items yields null, which CheckAcquiredItems treats as an empty server
		// list, so every local item is removed.
		IList items = (IList)json ["items"];
		IList skills = (IList)json ["skills"];

		string resultItem = UserItemList.CheckAcquiredItems (items);
		string resultSkill = UserSkillList.CheckAcquiredSkills (skills);

		// Each check runs regardless of the other's result, and a non-empty report string is
		// passed to the gateway as is.
		if (resultItem != string.Empty) {
			Debug.Log ("UserManager:ItemData is Incorrect!");
			//エラーの出力とログ出力後にサーバーをちゃんとさせる
			ManagerList.RalvaliaGateway.ReportInCorrectItem(resultItem);

		} else {
			Debug.Log ("UserManager:ItemData OK");
		}
		if (resultSkill != string.Empty) {
			Debug.Log ("UserManager:SkillsList is Incorrect");
			//エラーの出力とログ出力後にサーバーをちゃんとさせる
			ManagerList.RalvaliaGateway.ReportInCorrectSkill(resultSkill);
		} else {
			Debug.Log ("UserManager:SkillList OK");
		}
	}

    


    public string GetBotDefaultName() {
        return defaultBotName;
    }
}
