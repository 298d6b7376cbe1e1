/*
 * Builds the diamond shop list from DiamondManager's catalogue by cloning a template row for each
 * pack, updates a total-diamond label every frame, and sends taps to IAPManager or to the
 * legal-notice web view. Start must run first, because it fills the Text references and _diamond
 * that CreateItemList and Update use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DiamondPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject _itemListContent;
	
	[SerializeField]
	private GameObject _itemNode;

    [SerializeField]
    private GameObject _settingNode;

	private Text _num;

	private Text _price;

	private Text _tokusho;

    [SerializeField]
    Text diamondNum;

	DiamondManager _diamond;

	ScrollRect scroll;
	
	void Awake() 
	{
		ManagerList.DiamondPanel = this;
	}
	
	void Start()
	{
		// These Text fields belong to the templates; CreateItemList writes them before each clone,
		// so each copy carries that pack's values.
		_num = _itemNode.transform.FindChild ("diamondNum").GetComponent<Text> ();
		_price = _itemNode.transform.FindChild ("price").GetComponent<Text> ();

		_tokusho = _settingNode.transform.FindChild ("SettingText").GetComponent<Text>();

		CreateItemList ();

		// Update reads _diamond, which is set here before any Update runs.
		_diamond = DiamondManager.Instance;
	}

    void Update()
    {
        diamondNum.text = _diamond.GetNum().ToString() + "個";
    }
	
	private void CreateItemList()
	{
		foreach (DiamondManager.DiamondInfo info in DiamondManager.Instance.GetDiamondList())
		{
			// Shows paid plus free, e.g. 4 + 2 gives "6個".
			_num.text = (info.diamond + info.free_diamond).ToString() + "個";
			_price.text = "￥" + info.displayPrice;
			Button clickable = SetChild(_itemListContent, _itemNode).GetComponent<Button>();
			// Copied into locals on each pass so that each button's closure keeps its own pack.
			string productId = info.productID;
            int paidNum = info.diamond;
            int freeNum = info.free_diamond;
			clickable.onClick.AddListener(() => prepareForBuy(productId, paidNum, freeNum));
		}

		_tokusho.text = "特定商取引法に関する表記";

		Button tokushoButton = SetChild (_itemListContent, _settingNode).GetComponent<Button>();
		tokushoButton.onClick.AddListener(() => showTokusho());

		SetScrollTop();
	}

	//ダイヤモンド中身
	public Transform SetChild(GameObject parent, GameObject child, string name = null){
		
		GameObject c = Instantiate(child);
		// Local position and scale are reset after parenting, so the clone sits at the layout
		// origin at unit scale.
		c.transform.SetParent (parent.transform);
		c.transform.localPosition = new Vector3 (0, 0, 0);
		c.transform.localScale = new Vector3(1, 1, 1);
		c.name =  name != null ? name : child.name;

		return c.transform;
	}

    private void prepareForBuy(string productId, int paidNum, int freeNum)
    {
        ManagerList.IAPManager.PrepareForBuy(productId);

        // IAPManager prepares the purchase first, then the gateway's token check runs.
        ManagerList.RalvaliaGateway.CheckUserToken();
    }
	
	public void onBackButtonClicked()
	{
		ManagerList.PopupManager.CloseDiamond();
	}

	private void showTokusho()
	{
		ManagerList.PopupManager.CloseDiamond();
		// The web view scene reads these static fields, so they must be set before it loads.
		WebViewManager.url = ServiceInfoManager._tokusho;
		WebViewManager.parent = "main";
		SceneManager.LoadScene ("WebView");
	}

	public System.Collections.IEnumerator waitAndMove() 
	{
		yield return new WaitForSeconds(0.2f);
		// A normalized vertical position of 1 is the top of the list; it is set after the 0.2
		// second wait.
		scroll.verticalNormalizedPosition = 1;
	}
 
	public void SetScrollTop() 
	{
		scroll = gameObject.transform.FindChild("ItemList").GetComponent<ScrollRect>();
		StartCoroutine(waitAndMove());
	}
}
