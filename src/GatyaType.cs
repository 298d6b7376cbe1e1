/*
 * Keeps the chosen draw type in a static field and handles the three type buttons. Each button
 * sets the type, then checks the diamond balance through DiamondManager. It opens either the
 * buy-diamond popup or the draw confirmation. GatyaManager reads the type via GetDrawType and
 * calls SetBaseImage to swap the machine image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GatyaType : MonoBehaviour {

    GameObject scrollView;

    GameObject titleText;

    /// <summary>
    /// Being static, this is shared across instances; Awake resets it to rare.
    /// </summary>
    public static string gatyaType;

	private DiamondManager _diamond;

	public Sprite gachaBaseImageNormal;

	public Sprite gachaBaseImageRare;

	public GameObject gachaBase;

	private int diamondNumRare = 10;

	private int diamondNumNormal = 5;

    public void Awake() {
        ManagerList.GatyaType = this;
        scrollView = GameObject.Find("gatyaTypeView");
        titleText = GameObject.Find("gatyaTypeText");
		gatyaType = GatyaConst.GATYA_TYPE_RARE;
		_diamond = DiamondManager.Instance;
    }

    void Start() {
        showTypeSelector();
    }

    // Update is called once per frame
    void Update() {

    }

	/// <summary>
	/// When the balance cannot cover useNum, this opens the buy-diamond popup and returns false.
	/// Callers show the draw confirmation only on true.
	/// </summary>
	private bool CheckDiamondNum(int useNum){
		if(!_diamond.CheckDiamondNumForBuy (useNum)){
			ManagerList.PopupManager.PopupDiamondConfirm (useNum, null, AlertTextList.BuyDiamond);
			return false;
		}
		return true;
	}

    /// <summary>
    /// The type is set before the balance check, so it stays changed even when the check fails.
    /// </summary>
    public void onGatyaType0Clicked() {
        gatyaType = GatyaConst.GATYA_TYPE_EVENT;
		if (CheckDiamondNum (diamondNumRare)) {
			ManagerList.PopupManager.PopupDiamondConfirm (diamondNumRare, null, AlertTextList.Gatya);
		}
	}

    public void onGatyaType1Clicked() {
        gatyaType = GatyaConst.GATYA_TYPE_RARE;
		if (CheckDiamondNum (diamondNumRare)) {
			ManagerList.PopupManager.PopupDiamondConfirm (diamondNumRare, null, AlertTextList.Gatya);
		}
    }

    public void onGatyaType2Clicked() {
        gatyaType = GatyaConst.GATYA_TYPE_NORMAL;
		if (CheckDiamondNum (diamondNumNormal)) {
			ManagerList.PopupManager.PopupDiamondConfirm (diamondNumNormal, null, AlertTextList.Gatya);
		}
    }

    public void hideTypeSelector() {
        scrollView.SetActive(false);
        titleText.SetActive(false);
    }

    public void showTypeSelector() {
        scrollView.SetActive(true);
        titleText.SetActive(true);
    }

    public string GetDrawType() {
        return gatyaType;
    }

	/// <summary>
	/// Normal shows the normal image. Rare and event share the rare image and also play the base
	/// animation. Any other string changes nothing.
	/// </summary>
	public void SetBaseImage(string gachaType) {
		if(gachaType == GatyaConst.GATYA_TYPE_NORMAL) {
			gachaBase.GetComponent<Image>().sprite = gachaBaseImageNormal;
		} else if (gachaType == GatyaConst.GATYA_TYPE_RARE || gachaType == GatyaConst.GATYA_TYPE_EVENT) {
			gachaBase.GetComponent<Image>().sprite = gachaBaseImageRare;
			ManagerList.GatyaManager.PlayBaseAnimation();
		}
	}
}
