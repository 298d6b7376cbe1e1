/*
 * Drives the shop scene where the user browses and tries on skins, items and sizes. Awake builds
 * the fixed category list, and Start fills the category bar and, after a short delay, the item
 * list. Choosing a category sets currentCatgory and currentIsRare and rebuilds the list through
 * SetItemList, which restarts a single loading coroutine that spawns one button-making coroutine
 * per item while runningCoroutine caps how many are pending. Buttons apply a skin, item or size
 * through ManagerList managers at once, and SaveAndReturn saves, reacts to changes against the
 * snapshot taken in Start, and unloads the scene.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class ShopItemManager : MonoBehaviour
{
	/// <summary>
	/// True from Awake until OnDestroy, so other code can see whether the shop scene is loaded.
	/// </summary>
	public static bool IsActive = false;

	private InputField itemName;
	private InputField rankName;
	
	private bool updateList;
	private Coroutine itemListLoading = null;

	/// <summary>
	/// Ids of button coroutines still pending; each one removes its id on every exit path, and the
	/// list loader waits while 10 or more are listed.
	/// </summary>
	private List<string> runningCoroutine = new List<string> ();
	private int runningCoroutineNumLimit = 10;

	private bool doFitting = false;

	private Text FittingButtonText;
	
	[SerializeField]
	private GameObject _itemListContent;
	
	[SerializeField]
	private GameObject _categoryListContent;
	
	[SerializeField]
	private GameObject _itemNode;
	
	[SerializeField]
	private GameObject _categoryNode;
	
	private Image _itemImage;
	private Text _itemPrice;
	private Image _categoryImage;
	private Text _categoryText;
	
	/// <summary>
	/// A category button's target: categoryName is matched against item types, isRare chooses
	/// between geki_rare and other ranks.
	/// </summary>
	private class Category
	{
		public string categoryName;
		public string displayName;
		public bool isRare;
		
		public Category (string _categoryName, string _displayName, bool isRare)
		{
			this.categoryName = _categoryName;
			this.displayName = _displayName;
			this.isRare = isRare;
			
		}
		
		public string GetGategoryName()
		{
			return this.categoryName;
		}
		
		public string GetDisplayName()
		{
			return this.displayName;
		}
	}
	
	List<Category> categories;

	private string currentCatgory = "hitomi";

	private bool currentIsRare;

	void Awake()
	{
		Debug.Log ("shop Awake");
		IsActive = true;
		ManagerList.ShopItemManager = this;
		this.itemName = GameObject.Find ("shopItemName").GetComponent<InputField> ();
		this.rankName = GameObject.Find ("shopRankName").GetComponent<InputField> ();
		this.itemName.text = string.Empty;

		FittingButtonText = GameObject.Find ("fittingButton").transform.FindChild ("Text").GetComponent<Text>();

		// Two pairs share a categoryName and differ only by isRare, so "hitomi" and "hane" each
		// split into a normal and a rare list.
		this.categories = new List<Category> ();
		this.categories.Add (new Category ("hitomi", "ひとみ", false));
		this.categories.Add (new Category ("hitomi", "柄ひとみ", true));
		this.categories.Add (new Category ("size", "サイズ", false));
		this.categories.Add (new Category ("mimi", "耳", false));
		this.categories.Add (new Category ("tuno", "ツノ", false));
		this.categories.Add (new Category ("hane", "羽", false));
		this.categories.Add (new Category ("hane", "大羽", true));
		this.categories.Add (new Category ("cap", "ぼうし", true));
	}

	void Start ()
	{
		Debug.Log ("shop Start");
		// These are the template node's own components; code sets them before each clone, so every
		// new button copies the current sprite or text.
		this._itemImage = this._itemNode.transform.FindChild ("itemImage").GetComponent<Image> ();

		this._categoryImage = this._categoryNode.transform.FindChild ("categoryImage").GetComponent<Image> ();
		this._categoryText = this._categoryNode.transform.FindChild ("categoryText").GetComponent<Text> ();
		this.rankText = GameObject.Find ("rankText").GetComponent<Text> ();

		SetCategoryList ();
		// Filled in the same order as sizeList, so index 0..2 is both the sprite shown and the age
		// passed to setHitomiAge.
		spriteList = new List<Sprite> ();
		spriteList.Add(baby);
		spriteList.Add(juniour);
		spriteList.Add(high);

		// Snapshot of the appearance on entry, compared in SaveAndReturn to choose what to say.
		previousSkin = ManagerList.UserManager.CurrentSkin;
		previousItemsLIst = ManagerList.UserManager.CurrentItemList;

		StartCoroutine (wait ());
	}

	private List<string> sizeList = new List<string> (){"baby","juniour","high"};

	[SerializeField] private Sprite baby;
	[SerializeField] private Sprite juniour;
	[SerializeField] private Sprite high;
	private List<Sprite> spriteList;

	private string previousSkin;
	private List<string> previousItemsLIst;

	private List<string> newSkinUtter = new List<string> () 
	{
		"わーい！新しい服だ！", 
		"この服いいね！！",
		"お着替えだねー！",
		"お着替え完了ー！",
		"新しいひとみだよー！",
		"いい服だねー"
	};
	private List<string> newItemUtter = new List<string> () 
	{
		"オシャレになったー！", 
		"このアイテムいいね！！",
		"もっとオシャレになっちゃったー！",
		"これオシャレだねー",
		"いいね！可愛くなったー！"
	};

	/// <summary>
	/// Waits about half a second before the first list build.
	/// </summary>
	IEnumerator wait(){
		yield return new WaitForSeconds(0.01f);
		yield return new WaitForSeconds(0.5f);
		this.SetItemList ();
	}

	void OnDestroy()
	{
		Debug.Log ("shop destroyed");
		IsActive = false;
	}

	public void ReloadList()
	{
		this.SetItemList ();
	}

	private void SetItemList()
	{
		// Stops the previous build so two builds never add buttons to the same content at once.
		if (this.itemListLoading != null) {
			StopCoroutine (this.itemListLoading);
		}
		runningCoroutine.Clear ();
		this.itemListLoading = StartCoroutine (this.setItemListCoroutine ());
	}

	private IEnumerator setItemListCoroutine()
	{
		yield return new WaitForSeconds (0.001f);
		ManagerList.PopupManager.SetLoadingText (true, "ロード中");
		// Destroy takes effect at the end of the frame, so old buttons disappear while new ones
		// are being added.
		foreach (Transform child in this._itemListContent.transform) 
		{
			Object.Destroy (child.gameObject);
		}

		if(currentCatgory == "size"){
			for (int i = 0; i < sizeList.Count; i++) {
				Debug.Log (i);
				this._itemImage.sprite = spriteList [i];
				this._itemImage.preserveAspect = true;
				this._itemImage.transform.localScale = new Vector3 (1f, 1f, 0f);
				Button itemButton = this.SetChild (this._itemListContent, this._itemNode).GetComponent<Button> ();

				itemButton.transform.FindChild ("overLay").gameObject.SetActive(false);

				// The loop variable is shared across iterations in C#, so a copy is captured;
				// capturing i would hand every button 3.
				int size = i;
				itemButton.onClick.AddListener (
					() => 
					{
						this.setHitomiAge(size);
					}
				);
			}
			
		}else{
			Dictionary<string, int> userItemList = UserItemList.GetItemListDic();
			{
				List<string> userItemIdList = new List<string>(UserItemList.GetItemListDic().Keys);
				foreach (string itemId in UserItemList.GetItemListDic().Keys)
				{
					// Throttle: with 10 ids pending, the loader polls every 0.1 s until a
					// coroutine frees its slot.
					while(runningCoroutine.Count >= runningCoroutineNumLimit)
					{
						yield return new WaitForSeconds(0.1f);
						Debug.Log (runningCoroutine.Count);
					}
					// Only items the user holds at least one of get an acquired button.
					if (userItemList [itemId] > 0)
					{
						if (this.currentCatgory == "hitomi")
						{
							runningCoroutine.Add (itemId);
							StartCoroutine (this.createHitomiButton (itemId, true));
						} else
						{
							runningCoroutine.Add (itemId);
							StartCoroutine (this.createItemButton (itemId, true));
						}

						yield return new WaitForSeconds (0.001f);
					}
				}
				// Fitting mode adds buttons for items the user lacks, shown with the overlay, so
				// they can be tried on.
				if(doFitting)
				{
					List<string> allItemList = ManagerList.DataLoader.GetItemIdList ();
					Debug.Log (allItemList.Count);
					foreach (string itemId in allItemList)
					{
						

						Equipment item = Equipment.GetInstance (itemId);
						if (item == null) {
							continue;
						}
						// Only items whose name contains this fixed substring are offered for
						// fitting.
						if(! item.ItemName.Contains("ピンク")){
							continue;
						}

						while(runningCoroutine.Count >= runningCoroutineNumLimit)
						{
							yield return new WaitForSeconds(0.1f);
						}

						if (this.currentCatgory == "hitomi")
						{
							// An id absent from the user's list or with a count of zero counts as
							// not owned; owned items were already added above.
							if(!userItemIdList.Contains(itemId) || userItemList [itemId] <= 0)
							{
								runningCoroutine.Add (itemId);
								StartCoroutine (this.createHitomiButton (itemId, false));
								yield return new WaitForSeconds (0.01f);
							}
						} else
						{
							if(!userItemIdList.Contains(itemId) || userItemList [itemId] <= 0)
							{
								runningCoroutine.Add (itemId);
								StartCoroutine (this.createItemButton (itemId, false));
								yield return new WaitForSeconds (0.01f);
							} 
						}
					}
				}
			}
		}
		// Hides the loading text shown at the start of the build, after every item has been
		// queued.
		ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
	}

	private void setHitomiButton (string itemId, bool isAcquired)
	{
		StartCoroutine (this.createHitomiButton (itemId, isAcquired));
	}
	/// <summary>
	/// With no yield return, the body runs to the end inside StartCoroutine, so the id leaves
	/// runningCoroutine before the caller goes on.
	/// </summary>
	private IEnumerator createHitomiButton (string itemId, bool isAcquired)
	{

		if (HitomiSkin.IsSkin(itemId)) {
			HitomiSkin hitomiSkin = HitomiSkin.GetInstance (itemId);
			// Rare categories show only geki_rare ranks and normal ones exclude them, so each skin
			// appears in exactly one of the two lists.
			if (this.currentIsRare) {
				if (hitomiSkin.ItemRank != "geki_rare") {
					runningCoroutine.Remove (itemId);
					yield break;
				}
			} else {
				if (hitomiSkin.ItemRank == "geki_rare") {
					runningCoroutine.Remove (itemId);
					yield break;
				}
			}

			this._itemImage.sprite = hitomiSkin.SpriteImage;
			this._itemImage.preserveAspect = true;
			this._itemImage.transform.localScale = new Vector3 (1f, 1f, 0f);
			Button itemButton = this.SetChild (this._itemListContent, this._itemNode).GetComponent<Button> ();

			// The overlay marks items not owned.
			itemButton.transform.FindChild ("overLay").gameObject.SetActive(!isAcquired);

			itemButton.onClick.AddListener (
				() => 
				{
					this.setHitomiSkin (itemId, isAcquired);
				}
			);
		}
		// Reached for ids that are not skins too, so their slot is freed even though no button is
		// made.
		runningCoroutine.Remove (itemId);
	}

	private void setItemButton (string itemId, bool isAcquired)
	{
		StartCoroutine (this.createItemButton (itemId, isAcquired));
	}
	private IEnumerator createItemButton (string itemId, bool isAcquired)
	{

		if (HitomiItem.IsItem(itemId)) {
			HitomiItem hitomiItem = HitomiItem.GetInstance (itemId);
			if (this.currentIsRare) {
				if (hitomiItem.ItemRank != "geki_rare") {
					runningCoroutine.Remove (itemId);
					yield break;
				}
			} else {
				if (hitomiItem.ItemRank == "geki_rare") {
					runningCoroutine.Remove (itemId);
					yield break;
				}
			}
			// Items also have to match the current category's type, since every non-hitomi
			// category goes through here.
			if (hitomiItem.ItemType == this.currentCatgory) {
				this._itemImage.sprite = hitomiItem.SpriteImage;
				this._itemImage.preserveAspect = true;
				// Height is scaled by the item's aspect ratio: a Scale of (2, 1) gives local scale
				// (1, 0.5, 0).
				this._itemImage.transform.localScale = new Vector3 (1f, (hitomiItem.Scale.y/hitomiItem.Scale.x), 0f);
				Button itemButton = this.SetChild (this._itemListContent, this._itemNode).GetComponent<Button> ();

				itemButton.transform.FindChild ("overLay").gameObject.SetActive(!isAcquired);

				itemButton.onClick.AddListener (
					() => 
					{
						this.setHitomiItem (itemId, isAcquired);
					}
				);
			}
		}
		runningCoroutine.Remove (itemId);
	}

	private Text rankText;

	private void SetCategoryList()
	{
		foreach (Category category in this.categories) 
		{
			// The template's text is set before cloning, so each clone keeps its own category
			// name.
			this._categoryText.text = category.displayName;
			
			Button categoryButton = this.SetChild (this._categoryListContent, this._categoryNode).GetComponent<Button> ();
			
			categoryButton.onClick.AddListener (
				() => 
				{
					this.setCategory (category.categoryName, category.isRare);
				}
			);
		}
	}

	private void setHitomiSkin(string itemId, bool isGet){
		HitomiSkin hitomiSkin = HitomiSkin.GetInstance (itemId);
		// Applies the skin at once for preview and shows its name and the display text for its
		// rank.
		ManagerList.ItemManager.SetHitomiSkin (itemId, false);
		this.itemName.text = hitomiSkin.ItemName;
		this.rankName.text = GatyaConst.ITEM_TYPE_NAME [hitomiSkin.ItemRank];
	}

	private void setHitomiItem(string itemId, bool isGet){
		HitomiItem hitomiItem = HitomiItem.GetInstance (itemId);
		this.itemName.text = hitomiItem.ItemName;			
		ManagerList.ItemManager.SetHitomiItem (itemId, false, true);
		this.rankName.text = GatyaConst.ITEM_TYPE_NAME [hitomiItem.ItemRank];
	}

	/// <summary>
	/// age is the 0..2 index into sizeList, passed to both LevelManager and ItemManager.
	/// </summary>
	private void setHitomiAge(int age){
		
		Debug.Log ("setHitomiAge");
		Debug.Log (age);
		ManagerList.LevelManager.SetAge (age);
		ManagerList.ItemManager.SetHitomiAge (age);
	}

	private void setCategory(string categoryName, bool isRare)
	{
		this.currentCatgory = categoryName;
		this.currentIsRare = isRare;
		this.SetItemList ();
	}

	/// <summary>
	/// Clones child under parent with local position zero and unit scale; the clone is named after
	/// the template unless a name is given.
	/// </summary>
	public Transform SetChild(GameObject parent, GameObject child, string name = null)
	{
		GameObject childObject = Object.Instantiate (child);
		childObject.transform.SetParent (parent.transform);
		childObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
		childObject.transform.localScale = new Vector3 (1, 1, 1);
		childObject.name = name != null ? name : child.name;

		return childObject.transform;
	}

	public void OnEndButtonClicked()
	{
		// Leaving is allowed only when ItemManager reports the current appearance as acquired;
		// otherwise a popup is shown and the scene stays.
		if (ManagerList.ItemManager.CheckCurrentIsAcquired ()) 
		{
			this.SaveAndReturn ();
		} else
		{
			ManagerList.PopupManager.Popup (AlertTextList.NotAcquiredItem);
		}
	}

	public void SaveAndReturn()
	{
		LocalScenarioManager LScenarioManager = LocalScenarioManager.GetInstance ();
		// Saving and the reaction line are skipped while a local scenario runs, but the scene is
		// still unloaded below.
		if (!LScenarioManager.IsRunning ()) {
			ManagerList.ItemManager.SaveCurrent ();
			ManagerList.ItemManager.SetSavedHitomiAppearance ();
			// A changed skin gets a random line from newSkinUtter; Random.Range with int bounds
			// excludes the upper one, so any index is valid.
			if(ManagerList.UserManager.CurrentSkin != previousSkin){
				ManagerList.BehaviorManager.Say (newSkinUtter [Random.Range (0, newSkinUtter.Count)]);
			}else{
				// Otherwise one line from newItemUtter is said if any item worn on entry is
				// missing from the current list.
				foreach(string itemId in previousItemsLIst){
					if(ManagerList.UserManager.CurrentItemList.IndexOf(itemId) == -1){
						ManagerList.BehaviorManager.Say (newItemUtter [Random.Range (0, newItemUtter.Count)]);
						break;
					}
				}
			}

		} else {
			Debug.Log ("Can not Save Item While Running Skills");
		}
		// The rest runs on either branch, so the scene closes and the appearance is sent even when
		// nothing was saved.
		SceneManager.UnloadSceneAsync("shop");
		ManagerList.ItemManager.SendCurrentAppearance ();
		ManagerList.PopupManager.Flash ();
	}
	
	public void OnBookButtonClicked()
	{
		// Saves the current appearance before opening the panel.
		ManagerList.ItemManager.SaveCurrent ();
		ManagerList.PopupManager.PopupHitomisPanel ();
	}
	
	public void OnGatyaButtonClicked()
	{
		ManagerList.SceneTransManager.MoveScene("Gatya");
	}
	
	public void OnFittingButtonClicked()
	{
		// Toggles fitting mode, updates the button label and rebuilds the list to add or drop the
		// not-owned items.
		this.doFitting = !this.doFitting;
		if (this.doFitting) {
			FittingButtonText.text = "ピンクアイテム\nおためし中";
		} else {
			FittingButtonText.text = "おためし";
		}
		this.SetItemList ();
	}
}
