/*
 * Keeps the player's paid and free diamond counts in a lazily created singleton, loads them from
 * PlayerPrefs and saves them back, and holds the fixed list of diamond packs for sale. Increment
 * and Decrement change only a pending "prepared" pair and report the change to
 * ManagerList.RalvaliaGateway. The current counts and stored values change only when UpdateNum or
 * SetAllNum copies the prepared pair into the current pair. GetNum and CheckDiamondNumForBuy read
 * the current pair, so they ignore a pending change until it is committed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DiamondManager
{
    static DiamondManager _instance;
    static string prefKeyDiamond = "diamond";
    static string prefKeyFreeDiamond = "free_diamond";

    /// <summary>
    /// These are read when the singleton is first built; a missing key gives 0.
    /// </summary>
    public int _currentNum = PlayerPrefs.GetInt(prefKeyDiamond, 0);
    public int _currentFreeNum = PlayerPrefs.GetInt(prefKeyFreeDiamond, 0);

    /// <summary>
    /// Increment and Decrement change these pending values, and UpdateNum copies them into the
    /// current fields. The constructor starts them equal to the current counts.
    /// </summary>
    int _preparedCurrentNum;
    int _preparedFreeNum;

    List<DiamondInfo> DiamondList = new List<DiamondInfo>();

    public static string PaidCoin = "paid";
    public static string FreeCoin = "free";

    private DiamondManager() {
        Debug.Log("Create Diamond Manager Instance.");
        createDiamondList();
        _preparedCurrentNum = _currentNum;
        _preparedFreeNum = _currentFreeNum;
    }

    //プロパティ
    public static DiamondManager Instance {
        get{
            // The instance is created on first access, and that is also when the saved counts are
            // read.
            if (_instance == null) {
                _instance = new DiamondManager();
            }
            return _instance;
        }
    }

    private void createDiamondList()
	{
        // The arguments are product ID, paid diamonds, free bonus diamonds, numeric price and the
        // price text shown in the shop. Only this entry gets an iOS product ID; the others keep
        // the empty default.
        var info = new DiamondInfo(IAPManager.productIDDiamond001, 1, 0, 120, "120");
        info.iosProductID = IAPManager.productIDDiamond001_IOS;
		DiamondList.Add(info);
		DiamondList.Add(new DiamondInfo(IAPManager.productIDDiamond006, 4, 2, 480, "480"));
		DiamondList.Add(new DiamondInfo(IAPManager.productIDDiamond012, 7, 5,840, "840"));
		DiamondList.Add(new DiamondInfo(IAPManager.productIDDiamond030, 17, 13, 2000, "2,000"));
		DiamondList.Add(new DiamondInfo(IAPManager.productIDDiamond060, 32, 28, 3800, "3,800"));
		DiamondList.Add(new DiamondInfo(IAPManager.productIDDiamond080, 40, 40, 3800, "4,800"));
		DiamondList.Add(new DiamondInfo(IAPManager.productIDDiamond150, 70, 80, 8400, "8,400"));
    }
    
    public List<DiamondInfo> GetDiamondList()
    {
        // This returns the list itself, so every caller shares the same catalogue.
        return DiamondList; 
    }

	public DiamondInfo GetDiamondInfo(string productID)
	{
		// The first pack whose product ID matches is returned. With no match an error popup is
		// shown and null is returned, so callers must handle null.
		foreach (DiamondInfo item in DiamondList)
		{
			if (item.productID.Equals(productID)) {
				return item;
			}
		}

		ManagerList.PopupManager.PopupError();
		return null;
	}
    
    public int GetNum() //所持ダイヤの数を返す
    {
        // This is the sum of the committed paid and free counts; pending changes are left out.
        return _currentNum + _currentFreeNum;
    }

	public void UpdateNum() 
	{
		// Commits the pending counts, then writes both keys and flushes them with
		// PlayerPrefs.Save.
		_currentNum = _preparedCurrentNum;
		PlayerPrefs.SetInt(prefKeyDiamond, _currentNum);
		
		_currentFreeNum = _preparedFreeNum;
		PlayerPrefs.SetInt(prefKeyFreeDiamond, _currentFreeNum);
        PlayerPrefs.Save();
    }

    public void SetNum(int num, string coin_type) //ダイヤモンドの数値を保存
    {
        // Any coin_type other than PaidCoin or FreeCoin changes neither field.
        if (coin_type == PaidCoin) {
            _currentNum = num;
        }else if(coin_type == FreeCoin){
            _currentFreeNum = num;
        }
        UpdateNum();
    }

	public void SetAllNum(int paid_diamond, int free_diamond)
	{
		// Sets both pending values and commits them in one step.
		_preparedCurrentNum = paid_diamond;
		_preparedFreeNum = free_diamond;
		UpdateNum();
	}
	
    public void ForceSetNum(int num, string coin_type) //ダイヤモンドの数値を保存
    {
        if (coin_type == PaidCoin) {
            _currentNum = num;
        }else if(coin_type == FreeCoin){
            _currentFreeNum = num;
        }
        // The current fields are written straight to PlayerPrefs and the prepared pair is left
        // unchanged.
        PlayerPrefs.SetInt(prefKeyDiamond, _currentNum);
        PlayerPrefs.SetInt(prefKeyFreeDiamond, _currentFreeNum);
        PlayerPrefs.Save();
    }

    public void Increment(int num, string coin_type, bool isDisable = true, bool isPostValue = true){ //数値をインクリメント
        // isDisable shows the disable panel. When isPostValue is false, the pending count changes
        // locally and nothing is reported to the gateway.
        if(isDisable){
			ManagerList.PopupManager.PopupDisablePanel();
		}
        if (coin_type == PaidCoin) {
            if (isPostValue)
                ManagerList.RalvaliaGateway.IncreaseCoin(num);
            _preparedCurrentNum += num;
        }else if(coin_type == FreeCoin){
            if (isPostValue)
                ManagerList.RalvaliaGateway.IncreaseFreeCoin(num);
            _preparedFreeNum += num;
        }
    }
    
    public void Decrement(int num, bool isDisable = true) //ｎ減算
    {
        if(isDisable){
			ManagerList.PopupManager.PopupDisablePanel();
		}
        // The split uses the committed paid count and spends paid diamonds first. Example: with 3
        // paid committed and num 5, freeNum is 2, prepared paid becomes 0, prepared free drops by
        // 2, and the gateway is told 3 paid and 2 free.
        if(_currentNum >= num){
            _preparedCurrentNum -= num;
            ManagerList.RalvaliaGateway.DecreaseCoin(num);
        }else if(_currentNum > 0){  //有償無償ダイヤが混じる
            int freeNum = num - _currentNum;
            _preparedCurrentNum = 0;
            _preparedFreeNum -= freeNum;
            ManagerList.RalvaliaGateway.DecreaseCoin(_currentNum);
            ManagerList.RalvaliaGateway.DecreaseFreeCoin(freeNum);
        }else{
            // With no committed paid diamonds, the whole cost comes from free diamonds.
            _preparedFreeNum -= num;
            ManagerList.RalvaliaGateway.DecreaseFreeCoin(num);
        }
    }

    public bool CheckDiamondNum(int correctNum)
    {
        // Compares the committed paid count with the given value and logs the result; nothing is
        // corrected here.
        if (correctNum != _currentNum)
        {
            Debug.Log("DiamondManager:Incorrect Diamond Num is Detected!!");
            return false;
        }
        else
        { 
            Debug.Log("DiamondManager:Diamond Num is Correct");
            return true;
        }
    }

    public bool CheckFreeDiamondNum(int correctNum)
    {
        if (correctNum != _currentFreeNum)
        {
            Debug.Log("DiamondManager:Incorrect Free Diamond Num is Detected!!");
            return false;
        }
        else
        {             
            Debug.Log("DiamondManager:Free Diamond Num is Correct");
            return true;
        }
    }

    public bool CheckDiamondNumForBuy(int requiredNum)
    {
        // True when committed paid plus free covers the cost, e.g. 2 paid and 3 free allow a cost
        // of 5.
        if (GetNum() >= requiredNum){
            return true;
        }else{
            return false;
        }
    }

    /// <summary>
    /// Describes one shop pack: price is a number, and displayPrice is the text DiamondPanel shows
    /// after "￥".
    /// </summary>
    public class DiamondInfo
    {
        public string productID;
        public int diamond;
        public int free_diamond;
        public int price;
        public string displayPrice;

        // iOSの場合は、上記のproductIDに加えてこちらも指定する必要がある。
        public string iosProductID = string.Empty;

        public DiamondInfo(string productID, int diamond, int free_diamond, int price, string displayPrice)
        {
            this.productID = productID;
            this.diamond = diamond;
            this.free_diamond = free_diamond;
            this.price = price;
            this.displayPrice = displayPrice;
        }
    }
}
