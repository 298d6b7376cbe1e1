/*
 * Dresses the character sprite rig with a skin, with attached items and with age-based
 * proportions, and persists or reports that appearance. A skin replaces the sprite of each body
 * part resolved through AxisMap. Each item becomes a named child object on its parent part, and
 * currentItemList mirrors those objects. Both setters load missing item data asynchronously
 * through coroutines before applying it. Start restores the saved appearance. SaveCurrent and
 * SendCurrentAppearance later read currentSkin, currentItemList and currentAge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : MonoBehaviour
{
	private string currentSkin;
	private List<string> currentItemList;
	/// <summary>
	/// Child objects whose names start with this prefix are treated as attached items and removed
	/// when another item takes that body part.
	/// </summary>
	private const string itemStartName = "hitomi.items.";

	private int SKIN;
	private int HEAD_ITEM;
	private int BODY_ITEM;
	List<Vector3> headScaleList;
	List<Vector3> thighScaleList;

	private int currentAge;

	public ItemManager() {
		currentItemList = new List<string>();
		// Indexed by age 0 to 2. At age 0 the head is 1.05 on both axes, and at age 2 only its
		// height is 1.05.
		headScaleList = new List<Vector3>(){
			new Vector3(1.05f, 1.05f, 1.00f),
			new Vector3(1.00f, 1.00f, 1.00f),
			new Vector3(1.00f, 1.05f, 1.00f)
		};
		// Thigh heights by age: 0.90, 1.00 and 1.20.
		thighScaleList = new List<Vector3>(){
			new Vector3(1.00f, 0.90f, 1.00f),
			new Vector3(1.00f, 1.00f, 1.00f),
			new Vector3(1.00f, 1.20f, 1.00f)
		};
		HEAD_ITEM = 1;
		BODY_ITEM = 2;
	}

	// Use this for initialization
	void Awake () {
		// The first instance to wake becomes the shared one, and later instances do not replace
		// it.
		if (ManagerList.ItemManager == null) {
			ManagerList.ItemManager = this;
		}
	}

	void Start(){
		SetSavedHitomiAppearance();
	}

	// Update is called once per frame
	void Update () {
	}

	#region SetHitomiSkin
	/// <summary>
	/// Acts as a toggle. An empty id, or the current skin again without force, restores the default
	/// style and clears currentSkin.
	/// </summary>
	public void SetHitomiSkin(string itemId, bool force=false) {
		if(itemId.Equals(string.Empty)) {
			setDefaultSkin();
			currentSkin = string.Empty;
			return;
		} else if(itemId.Equals(currentSkin) && !force) {
			setDefaultSkin();
			currentSkin = string.Empty;
			return;
		}
		StartCoroutine(setHitomiSkinCoroutine (itemId, force));
	}

	private IEnumerator setHitomiSkinCoroutine(string itemId, bool force=false){
		HitomiSkin skin = HitomiSkin.GetInstance(itemId);
		if (skin == null) {
			// When no skin data is cached yet, the coroutine waits for the item info to load and
			// then looks it up again.
			yield return StartCoroutine (AssetBundleGateway.Instance.LoadItemInfoAsync (itemId));
			skin = HitomiSkin.GetInstance(itemId);
		}
		currentSkin = itemId;
		// Pivots are fractions of each part's sprite rectangle. The head pivot (0.5, 0) sits at
		// bottom centre, so the head grows upward from the neck.
		Vector2 BodyPivot 			= new Vector2(0.5f, 0.5f);
		Vector2 HeadPivot 			= new Vector2(0.5f, 0.0f);
		Vector2 RightUpperArmPivot	= new Vector2(0.9f, 0.91f);
		Vector2 RightForeArmPivot	= new Vector2(0.84f, 0.95f);
		Vector2 LeftUpperArmPivot	= new Vector2(0.08f, 0.84f);
		Vector2 LeftForeArmPivot	= new Vector2(0.12f, 0.93f);
		Vector2 RightThighPivot		= new Vector2(0.48f, 0.98f);
		Vector2 RightCalfPivot		= new Vector2(0.27f, 0.98f);
		Vector2 LeftThighPivot		= new Vector2(0.50f, 0.94f);
		Vector2 LeftCalfPivot		= new Vector2(0.74f, 0.97f);
		try {
			SetPartSprite(itemId, (int)PartNum.Body,					BodyPivot);
			SetPartSprite(itemId, (int)PartNum.Tail, BodyPivot);
			SetPartSprite(itemId, (int)PartNum.Head,					HeadPivot);
			SetPartSprite(itemId, (int)PartNum.RightHumerus,			RightUpperArmPivot);
			SetPartSprite(itemId, (int)PartNum.RightUlna,				RightForeArmPivot);
			SetPartSprite(itemId, (int)PartNum.LeftHumerus,				LeftUpperArmPivot);
			SetPartSprite(itemId, (int)PartNum.LeftUlna,				LeftForeArmPivot);
			SetPartSprite(itemId, (int)PartNum.RightFemur,				RightThighPivot);
			SetPartSprite(itemId, (int)PartNum.RightFibula,				RightCalfPivot);
			SetPartSprite(itemId, (int)PartNum.LeftFemur,				LeftThighPivot);
			SetPartSprite(itemId, (int)PartNum.LeftFibula,				LeftCalfPivot);			
		} catch (System.NullReferenceException ex) {
			// A part that fails with a null reference stops the remaining parts from being set, so
			// earlier parts show the new skin and later ones keep their old sprite.
			Debug.Log (ex.StackTrace);
		}
	}

	public void SetPartSprite(Texture2D texture, int partNum, Vector3 pivot) {
		GameObject bodyPart		= AxisMap.GetBodyPart (partNum); 
		bodyPart.GetComponent<SpriteRenderer>().sprite = createHitomiSprite(texture, pivot);
	}

	public void SetPartSprite(string itemId, int partNum, Vector3 pivot) {
		Texture2D image = AssetBundleGateway.Instance.LoadPartSpriteImage (itemId, partNum);
		GameObject bodyPart = AxisMap.GetBodyPart (partNum); 
		bodyPart.GetComponent<SpriteRenderer> ().sprite = createHitomiSprite(image, pivot);
	}

	private Sprite createHitomiSprite(Texture2D image, Vector2 pivot) {
		Rect imageRect = new Rect (0.0f, 0.0f, image.width, image.height);
		return Sprite.Create (image, imageRect, pivot);
	}

	private void setHitomiScale(int partNum, Vector3 scale) {
		GameObject part		= AxisMap.GetBodyPart (partNum);
		part.transform.localScale = scale;
	}

	/// <summary>
	/// The age must be 0, 1 or 2, the length of both scale lists. Any other value throws before
	/// anything is scaled.
	/// </summary>
	public void SetHitomiAge(int age) {
		currentAge = age;
		setHitomiScale ((int)PartNum.Head,			headScaleList[age]);
		setHitomiScale ((int)PartNum.RightFemur,	thighScaleList[age]);
		setHitomiScale ((int)PartNum.LeftFemur,		thighScaleList[age]);
	}

	private void setDefaultSkin() {
		AxisMap.SetGradationStyle ();

	}

	#endregion

	#region SetHitomiItem

	public void SetHitomiItem(string itemId, bool force=false, bool isGet=true){
		// Acts as a toggle. An item that is already worn is removed unless force is set. Otherwise
		// it is attached, which replaces any item on the same body part.
		if (currentItemList.Contains (itemId) && !force) {
			GameObject item = GameObject.Find (itemId);
			GameObject.Destroy(item);	
			currentItemList.Remove(itemId);
		} else {
			StartCoroutine(setHitomiItemCoroutine(itemId, force, isGet));
		}
	}

	private IEnumerator setHitomiItemCoroutine(string itemId, bool force=false, bool isGet=true){
		HitomiItem item = HitomiItem.GetInstance(itemId);
		if (item == null) {
			yield return StartCoroutine (AssetBundleGateway.Instance.LoadItemInfoAsync (itemId));
			item = HitomiItem.GetInstance(itemId);
		}

		Transform parent = AxisMap.GetBodyPart(item.Parent).transform;

		// Clears prefixed children on the target part first, so each part holds at most one item.
		destroyChildItems(parent);

		// The object is named after the item's ID so that removal can later find it through
		// GameObject.Find.
		GameObject parentItem = new GameObject(item.ItemID);
		parentItem.transform.parent = parent;
		SpriteRenderer sr = parentItem.AddComponent<SpriteRenderer> ();
		sr.sprite = item.SpriteImage;
		parentItem.transform.localPosition = item.Position;
		parentItem.transform.localRotation = item.Rotation;
		parentItem.transform.localScale = item.Scale;
		parentItem.GetComponent<SpriteRenderer>().sortingOrder = item.SortingOrder;
		currentItemList.Add(itemId);
	}

	private void destroyChildItems(Transform parent) {
		foreach(Transform child in parent) {
			if (child.name.StartsWith(itemStartName)) {
				GameObject.Destroy (child.gameObject);
				currentItemList.Remove(child.name);
			}
		}
	}

	#endregion

	/// <summary>
	/// Requires currentSkin to be non-null. The skin is saved only when it is empty or owned, and
	/// unowned items are left out of the save.
	/// </summary>
	public void SaveCurrent() {
		if (currentSkin.Equals (string.Empty)) {
			ManagerList.UserManager.SaveCurrentSkin (currentSkin);
		} else if (UserItemList.Contains (currentSkin)) {
			ManagerList.UserManager.SaveCurrentSkin (currentSkin);
		}

		List<string> removingItemList = new List<string> ();

		foreach (string itemId in currentItemList) {
			if (!UserItemList.Contains (itemId)) {
				removingItemList.Add (itemId);
			}
		}

		foreach (string itemId in removingItemList) {
			currentItemList.Remove (itemId);
		}

		ManagerList.UserManager.SaveCurrentItems (currentItemList.ToArray());

		// Unowned items are put back after the save, at the end of the list. Current [b, a] with b
		// unowned saves [a] and leaves the list as [a, b].
		foreach (string itemId in removingItemList) {
			currentItemList.Add (itemId);
		}
	}

	public bool CheckCurrentIsAcquired() {
		// Returns false as soon as the skin or any worn item is not in UserItemList. An empty skin
		// counts as acquired.
		if (!currentSkin.Equals (string.Empty) && !UserItemList.Contains (currentSkin)) {
				return false;
		}

		foreach (string itemId in currentItemList) {
			if (!UserItemList.Contains (itemId)) {
				return false;
			}
		}
		return true;
	}

    public void SendCurrentAppearance() {
		string headItemId		= null;
		string otherItemId		= null;
		foreach(string itemId in currentItemList) {
			// If several items share a category, the last one in the list is sent.
			if (GetItemCategory (itemId) == HEAD_ITEM) {
				headItemId = itemId;
			} else {
				otherItemId = itemId;
			}
		}
        ManagerList.RalvaliaGateway.SetHitomiAppearance(currentSkin, headItemId, otherItemId, currentAge);
    }

	public void SetSavedHitomiAppearance() {
		RemoveAllItem ();
		string savedSkin = ManagerList.UserManager.CurrentSkin;
		// Force makes sure the saved skin is applied even if it matches currentSkin.
		SetHitomiSkin (savedSkin, true);
		List<string> savedItemList = ManagerList.UserManager.CurrentItemList;
		foreach(string itemId in savedItemList) {
			SetHitomiItem (itemId, true);
		}
	}

	public void RemoveAllItem() {
		foreach(string itemId in currentItemList) {
			GameObject item		= GameObject.Find (itemId);
			GameObject.Destroy(item);		
		}
		currentItemList.Clear ();
	}

	#region GetInfo
	public int GetItemCategory(string itemId)
	{
		// Skins are classed as HEAD_ITEM. Among items, only the type "hane" gives BODY_ITEM.
		if (HitomiSkin.IsSkin(itemId)) return HEAD_ITEM;
		HitomiItem item = HitomiItem.GetInstance (itemId);
		if (item.ItemType == "hane") {
			return BODY_ITEM;
		}
		return HEAD_ITEM;
	}
	#endregion

	public void SetPotechi(bool isOn) {
	}
}
