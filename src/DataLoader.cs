/*
 * Checks the network and service state at startup, then keeps the locally stored item id list and
 * its revision in step with the server. Start initializes the asset bundle manager and waits for
 * ServiceStateCheck to finish. With no stored ids it asks the server for the list, otherwise it
 * sends the stored revision. Replies return through post and waitForRequest: a new list is saved
 * and followed by a revision check; a newer revision is saved, clears the bundle cache, sets
 * NewData and fetches the list again; a status of "none" hands over to Equipment.LoadItems. It
 * also reads and writes UTF-8 text files under the application data path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.Networking;
using MiniJSON;
using UnityEngine.UI;

public class DataLoader : MonoBehaviour
{
    public static DataLoader Instance { get; private set; }

    /// <summary>
    /// Set when the server reports a newer revision; AssetBundleGateway reads it for the loading
    /// text and clears it once loading completes.
    /// </summary>
    private static bool newData = false;
    private static bool error = false;
    private static bool IsExist = false;
    /// <summary>
    /// Request body for the item list endpoint; type selects the server action and also routes the
    /// reply in waitForRequest.
    /// </summary>
    [Serializable]
    public class DataInqueryJSON
    {
        public string type;
        public string revision = string.Empty;
        public string hash_game_data = string.Empty;
        public DataInqueryJSON (string type)
        {
            this.type = type;
            // The hash is recomputed from RalvaliaUtils values each time a request is built.
            this.hash_game_data = RalvaliaUtils.Sha256(RalvaliaUtils.PlaneStr, RalvaliaUtils.Key + RalvaliaUtils.KeyGameData);
        }
    }

    /// <summary>
    /// Reply to a revision check; revision arrives as a string and is parsed in processRevision.
    /// </summary>
    [Serializable]
    public class RevisionJSON
    {
        public string status = string.Empty;
        public string items = string.Empty;
        public string revision = string.Empty;
        public RevisionJSON () { }
    }

    public static bool NewData {
        get {
            return newData;
        }
        set {
			newData = value;
        }
    }

    public static bool ErrorOccured{
		get{
			return error;
		}
		set{
			error = value;
		}
    }

	private int itemImageDownloadedCount;
	private int itemImageCount;
	
	public const string ItemDataFileName = "itemData.txt";
	public const string LogDataFileName = "dialog.txt";
	public const string NoteDataDirName = "Notes";
    public const string NoteDataFileName = "note.txt";
    public const string ItemInfoFileName = "info.txt";

	/// <summary>
	/// PlayerPrefs keys for the saved id list and the saved revision number.
	/// </summary>
	private const string itemIdListKey = "all_item_id_list";
	private const string itemRevisionKey = "item_revision";

    private string applicationPath;

	public enum DataType
    {
        Item,
        Log,
        Note
    }

    /// <summary>
    /// Seconds waitForRequest waits before treating a request as failed.
    /// </summary>
    private float timeoutTime = 10f;
    void Awake ()
    {
		// Only the first DataLoader is kept; later ones are destroyed before registering with
		// ManagerList.
		if (IsExist) {
			Debug.Log ("is exist dataloader");
			Destroy (gameObject);
			return;
		}
        IsExist = true;
        Instance = this;
        ManagerList.DataLoader = this;
        DontDestroyOnLoad(gameObject);
        ServerList.CreateDictionary ();
        // 念のためにloadItemsメソッドの前に一度読み込む
        setApplicationPath ();
		Equipment.UnloadItems ();
        // Keeps the screen from dimming while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

	private void setApplicationPath ()
	{
		// In the macOS editor files go to the temporary cache path; on other platforms they go to
		// the persistent data path.
		if (Application.platform == RuntimePlatform.OSXEditor) {
			applicationPath = Application.temporaryCachePath;
		} else {
			applicationPath = Application.persistentDataPath;
		}
	}

    IEnumerator Start ()
    {
        // Without a network nothing else starts, including the asset bundle manager.
        if (!checkNetwork ()) {
            ManagerList.PopupManager.PopupError ("インターネット接続がありません。");
            yield break;
        }
        ServiceStateCheck.Instance.RequestServiceState();

        ManagerList.PopupManager.SetLoadingText (true, "通信中．．．");
        AssetBundleGateway.Instance.InitializeAssetBundleManager();
        // Polled every 0.1 s; the manifest load started above runs meanwhile.
        while (ServiceStateCheck.Instance.CommunicationState != ServiceStateCheck.CommunicationStates.Completed) {
            yield return new WaitForSeconds (0.1f);
        }
        ManagerList.PopupManager.SetLoadingText (false, "通信中．．．");

        if (ServiceStateCheck.Instance.ServiceState == ServiceStateCheck.ServiceStates.Maintenance) {
            ManagerList.PopupManager.PopupEternal("ただいまメンテナンス中です");
            yield break;
        }
        // An empty saved list means a first run, so the full list is fetched; otherwise only the
        // revision is checked.
        if (GetItemIdList ().Count == 0) {
            getItemListFromServer ();
        }
        else {
            checkItemDataRevision ();
        }
    }

	void Update ()
	{
		// On Android the back button arrives as the Escape key.
		if (Input.GetKeyDown (KeyCode.Escape) && Application.platform == RuntimePlatform.Android) {
            ManagerList.PopupManager.Popup (AlertTextList.AppQuit);
		}
    }

	/// <summary>
	/// Only the carrier and local network states return true.
	/// </summary>
	private bool checkNetwork ()
	{
		bool hasNetowrk = false;
        switch (Application.internetReachability) {
        case NetworkReachability.NotReachable:
            hasNetowrk = false;
            break;
        case NetworkReachability.ReachableViaCarrierDataNetwork:
            hasNetowrk = true;
            break;
        case NetworkReachability.ReachableViaLocalAreaNetwork:
            hasNetowrk = true;
			break;
		}
        return hasNetowrk;
    }

    public void ReloadItems ()
    {
        if (!checkNetwork()) {
            ManagerList.PopupManager.PopupError("インターネット接続がありません。");
            return;
        }
		if (ServiceStateCheck.Instance.ServiceState == ServiceStateCheck.ServiceStates.Maintenance) {
			ManagerList.PopupManager.PopupEternal("ただいまメンテナンス中です");
			return;
		}
        // ErrorOccured is cleared after the revision request starts; its reply always comes in a
        // later frame.
        UserManager.IsFirstRun = true;
        Equipment.UnloadItems();
        checkItemDataRevision();
        ErrorOccured = false;
	}

    /// <summary>
    /// Item and Log files sit directly under applicationPath; Note files go in a Notes subdirectory
    /// created when missing. An empty fileName yields the directory itself, which GetNoteList
    /// relies on.
    /// </summary>
    private string generateFilePath(DataType type, string fileName)
    {
        string filePath = string.Empty;
        switch (type) {
        case DataType.Item:
            filePath = Path.Combine(applicationPath, fileName);
            break;
        case DataType.Log:
            filePath = Path.Combine(applicationPath, fileName);
            break;
        case DataType.Note:
            filePath = Path.Combine(applicationPath, NoteDataDirName);
            checkDirectoryPathExists(filePath);
            filePath = Path.Combine(filePath, fileName);
            break;
        }
        return filePath;
    }

    /// <summary>
    /// Returns whether the directory already existed, creating it when it did not.
    /// </summary>
    private bool checkDirectoryPathExists(string dirPath)
    {
        if (!Directory.Exists(dirPath)) {
            Directory.CreateDirectory(dirPath);
            return false;
        }
        return true;
    }

	private bool checkFileExists (string filePath)
	{
		if (!File.Exists (filePath)) {
			createTextFile (filePath);
			return false;
		}
		return true;
	}

	private void createTextFile (string filePath)
	{
		using (FileStream fs = File.Create (filePath)) {
			fs.Close ();
		}
	}

	/// <summary>
	/// Content is written as given with no line break added; append false replaces the file.
	/// </summary>
	public void SaveTextInformation (DataType type , string fileName, string content, bool append)
	{
		try {
			string filePath = generateFilePath(type, fileName);
			Debug.Log (filePath);
        	// Only file-not-found and directory-not-found are caught here. Other IO errors
        	// propagate to the caller, the file closed.
        	using (StreamWriter writer = new StreamWriter(filePath, append, System.Text.Encoding.UTF8)) {
				writer.Write(content);
				writer.Close ();
			}
		} catch (FileNotFoundException e) {
			handleException (e);
		} catch (DirectoryNotFoundException e) {
			handleException (e);
		}
    }

	/// <summary>
	/// Returns null after an error popup when the file cannot be opened or read.
	/// </summary>
	public string LoadTextInformation (DataType type, string fileName)
	{
		string filePath = generateFilePath (type, fileName);
        Debug.Log (filePath);
		FileInfo fi = new FileInfo (filePath);
		string dataAsJson = string.Empty;
		try {
			using (StreamReader reader = new StreamReader (fi.OpenRead (), System.Text.Encoding.UTF8)) {
				dataAsJson = reader.ReadToEnd ();
			}
		} catch (Exception e) {
			Debug.Log (e.Message);
			handleException (e);
			dataAsJson = null;
		}
		Debug.Log (dataAsJson);
		return dataAsJson;
    }

	public List<string> GetItemIdList ()
	{
		return getAllItemIdList ();
	}

	/// <summary>
	/// Returns file names only, without their directory.
	/// </summary>
	public List<string> GetNoteList ()
    {
        List<string> noteList = new List<string>();
		string noteDataPath = generateFilePath (DataType.Note, string.Empty);
		string[] filePath = Directory.GetFiles (noteDataPath, "*");
		foreach (string path in filePath) {
			noteList.Add (Path.GetFileName (path));
		}
        return noteList;
    }

    private void checkItemDataRevision ()
    {
        // GetCurrentItemRevision gives -1 when no revision is saved, so a first check sends "-1".
        int currentRevision = GetCurrentItemRevision ();
        sendRevision (currentRevision.ToString ());
    }
    // 以下はPlayerPrefs関連のメソッド-----------------------------
	// Itemのリストを取得するメソッド
	private List<string> getAllItemIdList ()
	{
		return PrefsUtility.LoadList<string>(itemIdListKey);
	}

	// Itemのリストをセットするメソッドのオーバーロード
	private void setAllItemIdList (string jsonString)
	{
            IList listObj = (IList)(MiniJSON.Json.Deserialize(jsonString));
            List<string> itemIdList = new List<string>();
            foreach (string id in listObj) {
                itemIdList.Add(id);
            }
            setAllItemIdList(itemIdList);
	}

	private void setAllItemIdList (List<string> itemIdList)
	{
		PrefsUtility.SaveList (itemIdListKey, itemIdList);
	}

	//URL要求をするメソッド
	private void getItemListFromServer ()
	{
		DataInqueryJSON inquiry = new DataInqueryJSON ("get_all_item_id");
		string json = JsonUtility.ToJson (inquiry);
		post (ServerList.GetUrl ("get_item_list"), json, inquiry.type);
	}

	//リビジョンをサーバーに送るメソッド
	private void sendRevision (string revisionNum)
	{
		DataInqueryJSON inquiry = new DataInqueryJSON ("check_item_revision");
		inquiry.revision = revisionNum;
		string json = JsonUtility.ToJson (inquiry);
		post (ServerList.GetUrl ("get_item_list"), json, inquiry.type);
	}

	//出品物用のURL要求をするメソッド
	private void post (string url, string post_data, string type)
	{
		Dictionary<string,string> headerForPost = new Dictionary<string, string> ();
		headerForPost.Add ("Content-Type", "application/json; charset=UTF-8");
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes (post_data);
		ManagerList.PopupManager.SetLoadingText (true, "通信中．．．");
        WWW www = new WWW(url, bytes, headerForPost);
        StartCoroutine(waitForRequest(www, type));
	}
    // www.timeoutが2015年の投稿だから使えない件について
	private IEnumerator waitForRequest (WWW www, string type)
	{
		float timeElapsed = 0;

		// check if WWW request is done
		while (!www.isDone) {
			timeElapsed += Time.deltaTime;

			if (timeElapsed >= timeoutTime) {
				// Request timed out
				ManagerList.PopupManager.SetLoadingText (false, "通信中．．．");
                errorProcess();
				yield break;
			}

			yield return null; // wait until next frame
		}

		ManagerList.PopupManager.SetLoadingText (false, "通信中．．．");
        if (www.error == null) {
			if (type.Equals ("check_item_revision")) {
                processRevision(www.text);
            } else if (type.Equals ("get_all_item_id")) {
                processItem(www.text);
			}
		} else {
            Debug.Log("WWW Error: " + www.error);
            errorProcess();
		}
	}

    /// <summary>
    /// Shared by the timeout and HTTP error paths; both show the retry popup.
    /// </summary>
    private void errorProcess ()
    {
        Debug.Log("WWW timeout");
        ManagerList.PopupManager.PopupError(AlertTextList.PopupText[AlertTextList.RetryWWW]);
    }

    private void processRevision (string wwwText)
    {
        RevisionJSON itemData = JsonUtility.FromJson<RevisionJSON>(wwwText);
        // Status "none" ends the exchange and starts item loading; any other status means a newer
        // revision.
        if (itemData.status.Equals("none")) {
            Debug.Log("no need to update");
            Equipment.LoadItems();
            return;
        }
		int rev;
		// A revision that fails to parse stops here with nothing saved and no further request.
		try {
			rev = int.Parse(itemData.revision);
		}catch (Exception e) {
			Debug.Log (e.StackTrace);
			return;
		}
		setCurrentItemRevision (rev);
		// Cached bundles are cleared so the new revision's bundles are downloaded again.
		Caching.CleanCache ();
		NewData = true;

		// The list request's reply goes through processItem, which sends the new revision back;
		// this repeats until the server answers "none".
		getItemListFromServer ();
    }

    private void processItem (string wwwText)
    {
		setAllItemIdList (wwwText);
		checkItemDataRevision ();
    }
	// リビジョンをPlayerPrefsから取得するメソッド
	public int GetCurrentItemRevision ()
	{
		return PlayerPrefs.GetInt (itemRevisionKey, -1);
	}
	// リビジョンをPlayerPrefsにセットするメソッド
	private void setCurrentItemRevision (int revisionNum)
	{
		PlayerPrefs.SetInt (itemRevisionKey, revisionNum);
	}

	/// <summary>
	/// Reads the item's info.txt under applicationPath; a missing file shows the error popup.
	/// </summary>
	public void LoadItemInfo (string itemId)
	{
		LoadTextInformation (DataType.Item, Path.Combine (itemId, ItemInfoFileName));
	}

	/// <summary>
	/// Both overloads show the error popup with null text.
	/// </summary>
	private void handleException ()
	{
		Debug.Log ("Error");
		ManagerList.PopupManager.PopupError (null);
	}
	private void handleException (Exception e)
	{
		Debug.Log (e.StackTrace);
		ManagerList.PopupManager.PopupError (null);
	}
}
