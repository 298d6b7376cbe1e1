/*
 * Drives a two-tab inventory list that shows the user's owned skins or owned items as a grid of
 * buttons, three per row. SetHitomis and SetItems clear the content area, highlight their tab
 * label and rebuild the list from the full item-id list, keeping only ids that are of the tab's
 * kind and present in UserItemList. The tab last built is remembered so ReloadList can redraw the
 * same one. Clicking an owned entry stores its id and opens the sell popup. DeleteSeletectedItem
 * then uses that stored id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class HitomisListManager : MonoBehaviour
{
	/// <summary>
	/// Template whose "itemName" and "itemImage" children are cached in Start.
	/// </summary>
	[SerializeField] private GameObject _itemNode;
	/// <summary>
	/// Parent of the generated rows; every child is destroyed before a tab is rebuilt.
	/// </summary>
	[SerializeField] private GameObject _baseListContent;
	/// <summary>
	/// Row prefab that must contain children named itemButton1, itemButton2 and itemButton3.
	/// </summary>
	[SerializeField] private GameObject _baseNode;
	private Text _itemName;
	private Image _itemImage;
	private GameObject _itemsRow;
	private DiamondManager _diamond;
	[SerializeField] private GameObject hitomiButton;
	[SerializeField] private GameObject itemButton;
	[SerializeField] private Text indexText;

	/// <summary>
	/// Written by sellItem and read by DeleteSeletectedItem, so a sell acts on whichever entry was
	/// clicked last.
	/// </summary>
	private string selectedItemId;
	private List<List<string>> SettingList = new List<List<string>>();

	/// <summary>
	/// Set at the start of each Create method, so ReloadList redraws whichever tab was built last.
	/// </summary>
	private bool isHitomi = true;

	private void Awake()
	{
		ManagerList.HitomisListManager = this;
	}

	private void Start ()
	{
		SettingList.Add(new List<string>{ "1", "99" });
		SettingList.Add(new List<string>{ "6", "450" });
		SettingList.Add(new List<string>{"12","850"});
		SettingList.Add(new List<string>{"30","2,000"});
		SettingList.Add(new List<string>{"60","3,900"});
		SettingList.Add(new List<string>{"100","5,900"});

		// FindChild returns null when no direct child has that name, and the GetComponent call on
		// it then throws.
		_itemName = _itemNode.transform.FindChild ("itemName").GetComponent<Text>();
		_itemImage = _itemNode.transform.FindChild ("itemImage").GetComponent<Image>();
	}

	void Update ()
	{
	
	}

	// サーバー
	public void DeleteSeletectedItem() {
        // Removes the entry from the local list first and then sends the sell request, so a redraw
        // after this no longer shows the item.
        UserItemList.DeleteUserItem(selectedItemId);
        ManagerList.RalvaliaGateway.SellItem(selectedItemId);
	}

	public void ReloadList() {
		if(isHitomi) {
			SetHitomis();
		} else {
			SetItems();
		}
	}

	public void SetHitomis() {
		removeNode ();

		// The active tab label gets the colour (102, 204, 255) out of 255 and the other label gets
		// black.
		hitomiButton.GetComponentInChildren<Text> ().color = new Color (102f/255f, 204f/255f, 1);
		itemButton.GetComponentInChildren<Text> ().color = new Color (0, 0, 0);

		CreateHitomiList ();
	}

	public void SetItems() {
		removeNode ();

		hitomiButton.GetComponentInChildren<Text> ().color = new Color (0, 0, 0);
		itemButton.GetComponentInChildren<Text> ().color = new Color (102f/255f, 204f/255f, 1);

		CreateItemList ();
	}

	private void removeNode () 
	{
		// Destroy takes effect after the current frame's update, so enumerating the children while
		// destroying them does not disturb the loop.
		foreach(Transform item in _baseListContent.transform)
		{
			Destroy(item.gameObject);
		}
	}

	private void CreateHitomiList ()
	{
		isHitomi = true;

		GameObject _row = null;
	
		//How many hitomi are acquiered
		int itemCount = 0;
        var dicItemList = UserItemList.GetItemListDic();
        // Keys are copied into a list so that ownership can be tested with IndexOf.
        List<string> itemKeys = new List<string>(UserItemList.GetItemListDic().Keys);
		List<string> allItemIds = ManagerList.DataLoader.GetItemIdList();
		int allItems = 0;
		
		foreach (string itemId in allItemIds) {
			if (!HitomiSkin.IsSkin (itemId))
				continue;

			// allItems counts every skin in the catalogue, owned or not, and becomes the
			// denominator of the index text.
			allItems++;

            // Unowned skins are skipped entirely, so only owned entries take up grid slots.
            if (itemKeys.IndexOf(itemId) < 0)
                continue;

			HitomiSkin skin = HitomiSkin.GetInstance (itemId);

			// A new row is made on every third owned entry. With 4 owned skins, the first row
			// holds slots 0, 1 and 2, and the second row holds only slot 0.
			int orderInRow = itemCount % 3;
			if (orderInRow == 0) {
				_row = SetBase (_baseListContent, _baseNode);
				// All three buttons start hidden, so a partly filled last row shows only its used
				// slots.
				HideAllButtonInRow (_row);
			}
			Button button = getItemButtonInRow (orderInRow, _row);
			button.gameObject.SetActive (true);
			
			if (itemKeys.IndexOf(itemId) >= 0) {
				button.transform.FindChild ("overlay").gameObject.SetActive(false);
                // Shows the owned count, for example "×3" when the dictionary holds 3.
                button.transform.FindChild("count").GetComponent<Text>().text = "×" + dicItemList[itemId];
			}
			
			button.transform.FindChild ("itemName").GetComponent<Text> ().text = skin.ItemName;
			button.transform.FindChild ("itemImage").GetComponent<Image> ().sprite = skin.SpriteImage;
			itemCount++;
            if (dicItemList[itemId] > 0)
            {
                // The lambda captures the loop's itemId, so each button sells its own entry.
                // Entries with a count of 0 stay visible but do nothing when clicked.
                button.onClick.AddListener(() => sellItem(itemId));
            }

		}

		// Shows owned over total for this tab, for example "4/10".
		setIndexText (itemCount, allItems);
	}

	private void CreateItemList ()
	{
		isHitomi = false;

		GameObject _row = null;

		//How many items are acquiered
		int itemCount = 0;
        var dicItemList = UserItemList.GetItemListDic();
        List<string> itemKeys = new List<string>(UserItemList.GetItemListDic().Keys);
		List<string> allItemIds = ManagerList.DataLoader.GetItemIdList();
		int allItems = 0;

		foreach (string itemId in allItemIds) {
			if (!HitomiItem.IsItem (itemId))
				continue;
			
			allItems++;

            if (itemKeys.IndexOf(itemId) < 0)
                continue;
			
			HitomiItem item =  HitomiItem.GetInstance (itemId); 
			
			int orderInRow = itemCount % 3;
			if (orderInRow == 0) {
				_row = SetBase (_baseListContent, _baseNode);
				HideAllButtonInRow (_row);
			}
			Button button = getItemButtonInRow (orderInRow, _row);
			button.gameObject.SetActive (true);
			
			if (itemKeys.IndexOf(itemId) >= 0) {
				button.transform.FindChild ("overlay").gameObject.SetActive(false);
                button.transform.FindChild("count").GetComponent<Text>().text = "×" + dicItemList[itemId];
			}
			
			button.transform.FindChild ("itemName").GetComponent<Text> ().text = item.ItemName;
			button.transform.FindChild ("itemImage").GetComponent<Image> ().sprite = item.SpriteImage;
            button.transform.FindChild("itemImage").GetComponent<Image>().preserveAspect = true;
			// Width is fixed at 1 and height is scaled by the item's y/x ratio, so an item Scale
			// of (2, 1) gives (1, 0.5, 0).
			button.transform.FindChild("itemImage").GetComponent<Image>().transform.localScale = new Vector3(1, item.Scale.y / item.Scale.x, 0);
			itemCount++;
            if (dicItemList[itemId] > 0)
            {
                button.onClick.AddListener(() => sellItem(itemId));
            }
		}

		setIndexText (itemCount, allItems);
	}
		
	private void sellItem(string itemId){
		selectedItemId = itemId;
		ManagerList.PopupManager.Popup(AlertTextList.SellItem);
	}

	private void setIndexText(int itemCount, int allItemCount) {
		indexText.text = itemCount.ToString () + "/" + allItemCount.ToString ();
	}

	/// <summary>
	/// Fills a row in the order middle, right, left, assuming button names 1 to 3 run left to
	/// right. Any order other than 0, 1 or 2 returns null.
	/// </summary>
	private Button getItemButtonInRow(int order, GameObject _row) {
		switch(order){
		case 0:
			return _row.transform.FindChild ("itemButton2").GetComponent<Button> ();
		case 1:
			return _row.transform.FindChild ("itemButton3").GetComponent<Button> ();
		case 2:
			return _row.transform.FindChild ("itemButton1").GetComponent<Button> ();
		default:
			return null;
		}
	}

	private void HideAllButtonInRow(GameObject _row){
		_row.transform.FindChild ("itemButton1").gameObject.SetActive (false);
		_row.transform.FindChild ("itemButton2").gameObject.SetActive (false);
		_row.transform.FindChild ("itemButton3").gameObject.SetActive (false);
	}

	public Transform SetChild (GameObject parent, GameObject child, string name = null) 
	{
		// The parent is set after instantiating, so local position and scale are reset to origin
		// and unit afterwards. Without a name, the prefab's own name is used instead of Unity's
		// "(Clone)" suffix.
		var _child = Instantiate(child);		
		_child.transform.SetParent( parent.transform );
		_child.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f );
		_child.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f );
		_child.name = ( name == null ) ? child.name : name;
		return _child.transform;
	}

	public GameObject SetBase (GameObject parent, GameObject child, string name = null) 
	{
		var _child = Instantiate(child);		
		_child.transform.SetParent( parent.transform );
		_child.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f );
		_child.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f );
		_child.name = ( name == null ) ? child.name : name;
		return _child;
	}

	private void prepareForBuy(int num)
	{
		// Every listed count calls Increment with the same arguments. Any other value does
		// nothing.
		switch(num){
		case 1:
			_diamond.Increment (num, DiamondManager.PaidCoin, true, true);
			break;
		case 6:
			_diamond.Increment (num, DiamondManager.PaidCoin, true, true);
			break;
		case 12:
			_diamond.Increment (num, DiamondManager.PaidCoin, true, true);
			break;
		case 30:
			_diamond.Increment (num, DiamondManager.PaidCoin, true, true);
			break;
		case 60:
			_diamond.Increment (num, DiamondManager.PaidCoin, true, true);
			break;
		case 100:
			_diamond.Increment (num, DiamondManager.PaidCoin, true, true);
			break;
		}
 	}

	public void onBackButtonClicked() {
		ManagerList.PopupManager.CloseDiamond();
	}
}
