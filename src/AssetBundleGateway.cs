/*
 * Loads equipment and gacha assets from asset bundles on a remote server and turns each item's
 * info text into game objects. Only one instance is kept across scenes.
 * InitializeAssetBundleManager must run first: loadItemsCoroutine polls initFinished until
 * Initialize has set the bundle source and loaded the manifest. LoadItems then takes the item id
 * list from DataLoader and starts one coroutine per id, capping how many run at once at
 * CoroutineNumLimit through the shared runningCoroutineNum counter. Each finished item calls
 * IncrementLoadedCount, which moves the progress bar and sets Equipment.LoadCompleted when the
 * count reaches allItemCount.
 */
using System.Collections;
using AssetBundles;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Globalization;

public class AssetBundleGateway : MonoBehaviour
{
    public static AssetBundleGateway Instance { get; private set; }

    /// <summary>
    /// Static, so the flag outlives scene loads; a gateway created later sees it set and destroys
    /// itself in Awake.
    /// </summary>
    private static bool IsExist = false;
    private const string AssetBundleServer = "https://bundles.example/assetbundlemanager/AssetBundleManager/";
    private const string bundleDirName = "equipment/";
    private static bool initFinished = false;

    /// <summary>
    /// loadedCount over allItemCount is the progress ratio; LoadItems resets loadedCount, and
    /// loadItemsCoroutine sets allItemCount once the id list is read.
    /// </summary>
    private int loadedCount = 0;
    private int allItemCount = 0;
    private bool loadFailed = false;

    /// <summary>
    /// LowLoad (20) is the default CoroutineNumLimit when no limit has been saved in PlayerPrefs.
    /// </summary>
    public static int HighLoad = 50;
    public static int LowLoad = 20;
	private const string CoroutineNumLimitKey = "coroutine_num_limit_key";
	/// <summary>
	/// Count of loadItemCoroutine instances still in flight; loadItemsCoroutine waits while it is
	/// at or above CoroutineNumLimit.
	/// </summary>
	private int runningCoroutineNum = 0;
    public static bool InitFinished {
        get { return initFinished; }
        set { initFinished = value; }
    }

    public int CoroutineNumLimit {
        get;
        set;
    }

    void Awake ()
    {
		if (IsExist) {
			Debug.Log ("is exist ab gateway");
			Destroy (gameObject);
			return;
		}
		IsExist = true;
		Instance = this;
        DontDestroyOnLoad(gameObject);
		// The limit is read here, so a value stored by SaveCoroutineNumLimit takes effect from the
		// next Awake, for example on the next launch.
		setCoroutineLimit ();
    }

    void Start ()
    {
    }

    void Update ()
    {
    }

	private void setCoroutineLimit ()
	{
		int limit = PlayerPrefs.GetInt (CoroutineNumLimitKey, LowLoad);
		CoroutineNumLimit = limit;
	}

	public void SaveCoroutineNumLimit ()
	{
		PlayerPrefs.SetInt (CoroutineNumLimitKey, CoroutineNumLimit);
		// PlayerPrefs.Save writes to disk now rather than at application quit.
		PlayerPrefs.Save ();
	}

    public void InitializeAssetBundleManager ()
    {
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// initFinished is set once the manifest request is done, or at once when Initialize returns
    /// no request, so loadItemsCoroutine goes on either way.
    /// </summary>
    protected IEnumerator Initialize()
    {
        AssetBundleManager.SetSourceAssetBundleURL(AssetBundleServer);

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundleManager.Initialize();
        if (request != null){
            yield return StartCoroutine(request);
        }
		initFinished = true;
    }

    public void LoadItems ()
    {
		// Resetting here lets loading run again after a reload; the loading text depends on
		// whether a new revision was found.
		loadedCount = 0;
		string category = string.Empty;
		if (DataLoader.NewData) {
			category = "新しいデータをダウンロード中．．．";
		} else {
			category = "ロード中．．．";
		}
        ManagerList.PopupManager.SetLoadingText(true, category);
        StartCoroutine(loadItemsCoroutine());
    }

	/// <summary>
	/// Synchronized takes a lock on this instance for each call. Example: with 12 items, the third
	/// call sets the bar to 3/12 = 0.25.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void IncrementLoadedCount ()
	{
		++loadedCount;
		ManagerList.PopupManager.SetProgressBar ((float)loadedCount/ (float)allItemCount);
		// Completion is only marked when the count equals allItemCount exactly. An item that
		// stops early in loadItemInfo is counted too.
		if(loadedCount == allItemCount){
			Equipment.LoadCompleted = true;
			DataLoader.NewData = false;
		}
	}

	private IEnumerator loadItemsCoroutine ()
	{
		// Polls every 0.1 s, so LoadItems may be called before the manifest has arrived.
		while (!initFinished) {
			yield return new WaitForSeconds (0.1f);
		}
        List<string> itemList = DataLoader.Instance.GetItemIdList();
		ManagerList.PopupManager.OpenProgressBar ();
		allItemCount = itemList.Count;
		// With an empty id list nothing would call IncrementLoadedCount, so loading completes here.
		if (allItemCount == 0) {
			ManagerList.PopupManager.CloseProgressBar ();
			Equipment.LoadCompleted = true;
			DataLoader.NewData = false;
		}
		// This loop only launches loads and ends when the last one starts, not when it finishes;
		// completion is signalled from IncrementLoadedCount.
		foreach (string itemId in itemList) {
			// When loadFailed is set, it is cleared, the progress bar closes and the remaining ids
			// are not started.
			if(loadFailed){
				loadFailed = false;
				ManagerList.PopupManager.CloseProgressBar ();
				break;
			}
			// Example: with a limit of 20 and 20 loads running, the loop waits in 0.01 s steps
			// until one of them ends.
			while (runningCoroutineNum >= CoroutineNumLimit) {
				yield return new WaitForSeconds (0.01f);
			}
			StartCoroutine (loadItemCoroutine (itemId));
		}
    }
	private IEnumerator loadItemCoroutine (string itemId)
	{
		// The counter rises before the first yield and falls only after loadItemInfo completes, so
		// the limit counts items still loading. The bundle name is the equipment directory plus
		// the item id.
		++runningCoroutineNum;
		string assetBundleName = bundleDirName + itemId;
		yield return StartCoroutine (loadItemInfo (itemId, assetBundleName, "info"));
		--runningCoroutineNum;
    }

    public void LoadGachaImage ()
    {
        string assetBundleName = "ui/gachaimage";
        StartCoroutine(loadGachaImage(assetBundleName, "normalGacha", "rareGacha", "eventGacha"));
    }

    /// <summary>
    /// The three sprites load one after another from the same bundle; a null request ends the
    /// coroutine without calling SetGachaImage.
    /// </summary>
    private IEnumerator loadGachaImage (string assetBundleName, string assetNameNormal, string assetNameRare, string assetNameEvent) {
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetNameNormal, typeof(Sprite));
        if (request == null)
            yield break;
        yield return StartCoroutine(request);
        Sprite spriteNormal = request.GetAsset<Sprite>();

        request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetNameRare, typeof(Sprite));
        if (request == null)
            yield break;
        yield return StartCoroutine(request);
        Sprite spriteRare = request.GetAsset<Sprite>();

        request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetNameEvent, typeof(Sprite));
        if (request == null)
            yield break;
        yield return StartCoroutine(request);
        Sprite spriteEvent = request.GetAsset<Sprite>();
        
        ManagerList.GatyaManager.SetGachaImage(spriteNormal, spriteRare, spriteEvent);

    }

    /// <summary>
    /// Builds a HitomiSkin when the info type is "hitomi", otherwise a HitomiItem placed from the
    /// first positions entry. Each path that ends without an exception calls IncrementLoadedCount
    /// once.
    /// </summary>
    private IEnumerator loadItemInfo (string itemId, string assetBundleName, string assetName)
    {
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));
        if (request == null) {
            IncrementLoadedCount ();
            yield break;
        }
        yield return StartCoroutine(request);
		TextAsset tasset = request.GetAsset<TextAsset>();
		// A missing info asset stops this load, still counted so that the progress bar reaches 1.
		if (tasset == null) {
			IncrementLoadedCount ();
			yield break;
		}
		string jsonData = tasset.text;
        // The same JSON is read twice: MyJsonParser gives the positions list as JSON strings,
        // JsonUtility gives type, name and rank.
        var dic = MyJsonParser.ParseItemJson(jsonData);
        JsonStructList.GachaItemJSON itemInfo = JsonUtility.FromJson<JsonStructList.GachaItemJSON>(jsonData);
        string type = itemInfo.type;
        string name = itemInfo.name;
        string rank = itemInfo.rank;
        if (type.Equals("hitomi")) {
            new HitomiSkin (itemId, type, name, rank);
        }
        else {
			// Only the first position entry is used; it is itself a JSON string, parsed into
			// ItemPositionDataJSON.
			string json = dic["positions"][0];
            var item = JsonUtility.FromJson<JsonStructList.ItemPositionDataJSON>(json);
            // The data writes decimals with a dot ("1.5") in every culture.
            Vector3 pos = new Vector3 (float.Parse (item.position_x, CultureInfo.InvariantCulture), float.Parse (item.position_y, CultureInfo.InvariantCulture), float.Parse (item.position_z, CultureInfo.InvariantCulture)); 
            Vector3 scl = new Vector3 (float.Parse (item.scale_x, CultureInfo.InvariantCulture), float.Parse (item.scale_y, CultureInfo.InvariantCulture), float.Parse (item.scale_z, CultureInfo.InvariantCulture)); 
            // Only a rotation about z is applied; parent is mapped to a body part number through
            // AxisMap.GetBodyPartNum.
            Quaternion rot = Quaternion.Euler (0, 0, float.Parse (item.rotation_z, CultureInfo.InvariantCulture));
            int order = int.Parse (item.order, CultureInfo.InvariantCulture);
            // The constructed object is not kept in this class.
            new HitomiItem (itemId, type, name, rank, pos, rot, scl, AxisMap.GetBodyPartNum(item.parent), order);
        }
		IncrementLoadedCount ();
    }

    /// <summary>
    /// The zero-second wait defers the load by one frame.
    /// </summary>
    private IEnumerator loadSpriteData (string itemId, string assetBundleName, string assetName)
    {
		yield return new WaitForSeconds (0f);
		var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));
        if (request == null)
            yield break;
        yield return StartCoroutine(request);
        Sprite sprite = request.GetAsset<Sprite>();
		Equipment item = Equipment.GetInstance (itemId);
		item.SpriteImage = sprite;
		IncrementLoadedCount ();
    }

	/// <summary>
	/// Synchronous read of the sprite named "All"; the item's bundle must already be loaded in
	/// AssetBundleManager.
	/// </summary>
	public Sprite LoadSpriteImage (string itemId)
	{
		string assetBundleName = bundleDirName + itemId;
		string assetName = "All";
		string error;
		LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle (assetBundleName, out error);
		Sprite sprite = ab.m_AssetBundle.LoadAsset<Sprite> (assetName);
		return sprite;
	}

	/// <summary>
	/// Looks up the sprite named by AxisMap.AxisServerName for partNum, passes its texture and
	/// pivot to ItemManager, then waits until the end of the frame.
	/// </summary>
	public IEnumerator LoadPartSpriteImage (string itemId, int partNum, Vector3 pivot)
	{
		string assetBundleName = bundleDirName + itemId;
		string assetName = AxisMap.AxisServerName [partNum];
		string error;
		LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle (assetBundleName, out error);
		Sprite sprite = ab.m_AssetBundle.LoadAsset<Sprite> (assetName);
		ManagerList.ItemManager.SetPartSprite (sprite.texture, partNum, pivot);
		yield return new WaitForEndOfFrame ();

	}

	/// <summary>
	/// Same lookup as the coroutine overload but returns the texture directly.
	/// </summary>
	public Texture2D LoadPartSpriteImage (string itemId, int partNum)
	{
		string assetBundleName = bundleDirName + itemId;
		string assetName = AxisMap.AxisServerName [partNum];
		string error;
		LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle (assetBundleName, out error);
		Sprite sprite = ab.m_AssetBundle.LoadAsset<Sprite> (assetName);
		return sprite.texture;
	}

	/// <summary>
	/// Starts loadItemInfo outside the throttled loop; it still calls IncrementLoadedCount on each
	/// finished path.
	/// </summary>
	public void LoadItemInfoIndependent (string itemId)
	{
		string assetBundleName = bundleDirName + itemId;
		StartCoroutine (loadItemInfo (itemId, assetBundleName, "info"));
	}

	/// <summary>
	/// Lets a caller yield on this method until the info has been loaded and the item built.
	/// </summary>
	public IEnumerator LoadItemInfoAsync (string itemId)
	{
		string assetBundleName = bundleDirName + itemId;
		yield return StartCoroutine (loadItemInfo (itemId, assetBundleName, "info"));
	}
}
