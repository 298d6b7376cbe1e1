/*
 * Keeps a process-wide registry of equipment records keyed by item ID. Each constructor registers
 * its object in the base map, and a skin or item also goes into its subclass's own map, so those
 * IDs appear in two maps. Lookups return the stored record or null; on a miss, the base lookup
 * also asks AssetBundleGateway to load that item's info. LoadItems records the expected total from
 * DataLoader and starts the bundle load, and IncrementLoadedCount counts toward that total, moving
 * the popup progress bar and setting LoadCompleted when the two are equal. UnloadItems resets
 * every map and the counters so the same IDs can be built again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Equipment {
	/// <summary>
	/// Holds every constructed Equipment, including skins and items; Dictionary.Add throws on a
	/// duplicate ID, so each ID can be built once per load.
	/// </summary>
	static Dictionary<string, Equipment> AllInstanceMap = new Dictionary<string, Equipment>();
	static bool loadCompleted = false;
	static bool loadFailed = false;
	static int allItemCount;
	static int loadedCount = 0;

	public Equipment(string itemId, string itemType, string itemName, string itemRank) {
		// Registration comes first, so a duplicate ID throws before any property is assigned.
		AllInstanceMap.Add(itemId, this);
		ItemID = itemId;
		ItemType = itemType;
		ItemName = itemName;
		// The display name starts equal to ItemName, and its setter is private, so only this
		// constructor sets it here.
		ItemDisplayName = itemName;
		ItemRank = itemRank;
	}

	public static bool LoadCompleted {
		get {
			return loadCompleted;
		}
		set {
			loadCompleted = value;
		}
	}

	public string ItemID { get; private set; }
	public string ItemType { get; private set; }
	public string ItemName { get; private set; }
	public string ItemDisplayName { get; private set; }
	public string ItemRank { get; private set; }

	public Sprite SpriteImage {
		get {
			// Nothing is cached: every read asks the gateway for the sprite by this item's ID.
			return AssetBundleGateway.Instance.LoadSpriteImage(ItemID);
		}
		set {
		}
	}

	Sprite createSprite(Texture2D image) {
		// The rect covers the whole texture and the pivot is its centre; a 256x128 texture gives
		// rect (0,0,256,128).
		Rect rect = new Rect(0, 0, image.width, image.height);
		Vector2 pivot = new Vector2(0.5f, 0.5f);
		return Sprite.Create(image, rect, pivot);
	}

	public static Equipment GetInstance(string itemId) {
		if (AllInstanceMap.ContainsKey(itemId))
			return AllInstanceMap[itemId];
		else {
			// The load is only requested, and null is returned at once, so a caller has to look
			// the ID up again later to get the record.
			AssetBundleGateway.Instance.LoadItemInfoIndependent(itemId);
			return null;
		}
	}

	public static void LoadItems() {
		// The total must be set before counting starts, because IncrementLoadedCount divides by it
		// and compares against it.
		allItemCount = DataLoader.Instance.GetItemIdList().Count;
		AssetBundleGateway.Instance.LoadItems();
	}

	/// <summary>
	/// Synchronized takes a lock on the type, so increments made at the same time are not lost.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public static void IncrementLoadedCount() {
		loadedCount++;
		// Progress is a 0–1 fraction, e.g. 3 of 12 loaded gives 0.25.
		ManagerList.PopupManager.SetProgressBar((float)loadedCount / (float)allItemCount);
		// Completion is an exact equality, so it is set once, on the increment that reaches the
		// total.
		if (loadedCount == allItemCount)
			loadCompleted = true;
	}
		
	static void loadItemFromAssetBundle(string itemId) {
		Debug.Log("load item from asset bundle : " + itemId);
	}

	/// <summary>
	/// All three maps are cleared together so the same IDs can be constructed again without a
	/// duplicate-key exception, and the count starts again from zero.
	/// </summary>
	public static void UnloadItems() {
		AllInstanceMap.Clear();
		HitomiSkin.ClearInstanceMap();
		HitomiItem.ClearInstanceMap();
		LoadCompleted = false;
		loadedCount = 0;
	}
}

public class HitomiSkin : Equipment {
	static Dictionary<string, HitomiSkin> InstanceMap = new Dictionary<string, HitomiSkin>();

	public HitomiSkin(string itemId, string itemType, string itemName, string itemRank) : base(itemId, itemType, itemName, itemRank) {
		// The base constructor has already run and put this ID in the base map, so a skin is found
		// by both GetInstance methods.
		InstanceMap.Add(itemId, this);
	}

	public Sprite HeadImage {
		get; private set;
	}
	public Sprite BodyImage {
		get; private set;
	}
	public Sprite NeckImage {
		get; private set;
	}
	public Sprite RightUpperArmImage {
		get; private set;
	}
	public Sprite RightForeArmImage {
		get; private set;
	}
	public Sprite LeftUpperArmImage {
		get; private set;
	}
	public Sprite LeftForeArmImage {
		get; private set;
	}
	public Sprite RightThighImage {
		get; private set;
	}
	public Sprite RightCalfImage {
		get; private set;
	}
	public Sprite LeftThighImage {
		get; private set;
	}
	public Sprite LeftCalfImage {
		get; private set;
	}

	public static bool IsSkin(string itemId) {
		return InstanceMap.ContainsKey(itemId);
	}

	/// <summary>
	/// Unlike the base lookup, a miss here returns null without asking the gateway to load
	/// anything.
	/// </summary>
	public static HitomiSkin GetInstance(string itemId) {
		if (InstanceMap.ContainsKey(itemId))
			return InstanceMap[itemId];
		else
			return null;
	}

	public static void ClearInstanceMap() {
		InstanceMap.Clear();
	}
}

public class HitomiItem : Equipment {
	static Dictionary<string, HitomiItem> InstanceMap = new Dictionary<string, HitomiItem>();

	public HitomiItem(string itemId, string itemType, string itemName, string itemRank, Vector3 position, Quaternion rotation, Vector3 scale, int parent, int order) : base(itemId, itemType, itemName, itemRank) {
		// The base constructor has already added this ID to the base map before this line adds it
		// to the item map.
		InstanceMap.Add(itemId, this);
		Position = position;
		Scale = scale;
		Parent = parent;
		Rotation = Quaternion.Euler (0f, 0f, 0f);
		Rotation = rotation;
		SortingOrder = order;
	}

	public Vector3 Position {
		get; private set;
	}
	public Quaternion Rotation {
		get; private set;
	}
	public Vector3 Scale {
		get; private set;
	}
	public int SortingOrder {
		get; private set;
	}
	public int Parent {
		get; private set;
	}

	public static bool IsItem(string itemId) {
		return InstanceMap.ContainsKey(itemId);
	}

	public static HitomiItem GetInstance(string itemId) {
		if (InstanceMap.ContainsKey(itemId))
			return InstanceMap[itemId];
		else
			return null;
	}

	public static void ClearInstanceMap() {
		InstanceMap.Clear();
	}
}
