/*
 * Drives the presentation of a draw. OnToggleButtonClick plays the machine and capsule animations
 * and opens the flash overlay. SetNewItemInformation records the drawn item and polls every 0.1 s
 * until onFlashLayEnd marks the flash done. It then reveals the image, size, sound and a
 * letter-by-letter rank. BackButtonClicked restores the ball, texts, music and type selector for
 * the next draw. Awake finds every object by name, so those objects must be active at load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GatyaManager : MonoBehaviour {

    Animation ballAnimation;

    Animation itemAnimation;

    Animation baseAnimation;

    GameObject ball;

    GameObject itemView;

    GameObject SceneBackButton;

    Popup flashLay;

    Text itemRank;

    InputField itemName;

    Image itemImage;

    newItem currentNewItem;

	Button toggleButton;

	Image gachaNormal;

	Image gachaRare;

	Image gachaEvent;

	BGMManager bgm;

	SoundEffectManager se;

    /// <summary>
    /// Set by onFlashLayEnd and cleared at the end of showNewItemEffect, so each reveal waits for a
    /// new flash end.
    /// </summary>
    bool isFlashEnd;

    /// <summary>
    /// Values must equal the GatyaConst.RANK_* texts, because showNewItemEffect compares the
    /// looked-up text with those constants.
    /// </summary>
    Dictionary<string, string> rankName = new Dictionary<string, string>();

    /// <summary>
    /// Holds the current item's rank text, or the exception text when the rank key is unknown. Only
    /// the reveal switch reads it.
    /// </summary>
    string _itemRank;

    void Awake() {
        ManagerList.GatyaManager = this;

		ballAnimation = GameObject.Find("ball").GetComponent<Animation>();
		baseAnimation = GameObject.Find("gatya").GetComponent<Animation>();
        ball = GameObject.Find("ball");
        flashLay = GameObject.Find("flashLay").GetComponent<Popup>();
        itemView = GameObject.Find("GachaItemView");

        itemRank = itemView.transform.FindChild("itemRank").gameObject.GetComponent<Text>();
        itemName = itemView.transform.FindChild("itemName").gameObject.GetComponent<InputField>();
        itemImage = itemView.transform.FindChild("itemImage").gameObject.GetComponent<Image>();
        itemAnimation = itemView.transform.FindChild("itemImage").gameObject.GetComponent<Animation>();
		toggleButton = GameObject.Find("toggle").GetComponent<Button>();
		gachaNormal = GameObject.Find("gatyaType2").GetComponent<Image>();
		gachaRare = GameObject.Find("gatyaType1").GetComponent<Image>();
		gachaEvent = GameObject.Find("gatyaType0").GetComponent<Image>();
        SceneBackButton = GameObject.Find("SceneBackButton");
        initializeDic();

    }

    /// <summary>
    /// bgm and se are assigned only here, so OnToggleButtonClick, PlayBaseAnimation and
    /// BackButtonClicked need Start to have run first.
    /// </summary>
    void Start() {
		AssetBundleGateway.Instance.LoadGachaImage();
		bgm = BGMManager.Instance;
		bgm.Play(BGMManager.Type.Gacha);
		se = SoundEffectManager.Instance;
    }

    void Update() {

    }

    void initializeDic() {
        rankName.Add("normal", "ゲット！");
        rankName.Add("rare", "レア！");
        rankName.Add("geki_rare", "激レア！！");
        rankName.Add("tyou_geki_rare", "超劇レア！！！");
    }

	public void SetGachaImage(Sprite spriteNormal, Sprite spriteRare, Sprite spriteEvent) {
		gachaNormal.sprite = spriteNormal;
		gachaRare.sprite = spriteRare;
		gachaEvent.sprite= spriteEvent;
	}

	/// <summary>
	/// Only the rare type asks for 10 diamonds here; normal and event both ask for 5.
	/// </summary>
	public void showConfirmation()
	{
		if (ManagerList.GatyaType.GetDrawType () == GatyaConst.GATYA_TYPE_RARE) {
			ManagerList.PopupManager.PopupDiamondConfirm (10, null, AlertTextList.Gatya);
		} else {
			ManagerList.PopupManager.PopupDiamondConfirm (5, null, AlertTextList.Gatya);
		}
	}

    public void OnToggleButtonClick() {
		toggleButton.interactable = false;
		bgm.Stop();
        StartCoroutine(ShowEffect());
    }

    /// <summary>
    /// The base animation and a sound start together, and a second sound follows 0.1 s later. After
    /// 1.0 s more, the capsule sound, ball animation and ball slide start, and the flash opens with
    /// its sound in the same frame.
    /// </summary>
    public IEnumerator ShowEffect() {
        baseAnimation.Play();
		se.Play(se.clipBunyo);
		yield return new WaitForSeconds(0.1f);
		se.Play(se.clipBunyo);
		yield return new WaitForSeconds(1.0f);
		se.Play(se.clipCupsel);
        ballAnimation.Play();
        StartCoroutine(ballMovement());
		flashLay.Open();
		se.Play(se.clipShine);
    }

    public void onFlashLayEnd() {
        isFlashEnd = true;
        itemView.transform.localScale = new Vector3(1f,1f,1f);
        itemImage.transform.localScale = new Vector3(0f,0f,0f);
    }

    /// <summary>
    /// The local string shadows the itemRank Text field. An unknown rank key stores the exception
    /// text as the rank, so no case of the reveal switch matches.
    /// </summary>
    public void SetNewItemInformation(string itemId) {

        Equipment item = Equipment.GetInstance(itemId);
        string itemRank;
        try {
            itemRank = rankName[item.ItemRank];
            _itemRank = itemRank;
        } catch (KeyNotFoundException e){
            itemRank = e.ToString();
            _itemRank = e.ToString();
        }
        currentNewItem = new newItem(item.ItemName, itemRank, item.SpriteImage);

        StartCoroutine(showNewItemEffect());
    }

    struct newItem {
        public string itemName;
        public string itemRank;
        public Sprite itemImage;

        public newItem(string itemName, string itemRank, Sprite itemImage) {
            this.itemName = itemName;
            this.itemRank = itemRank;
            this.itemImage = itemImage;
        }
    }

    /// <summary>
    /// Moves the ball 2 units left and down 30 times, each step at least a frame apart. Starting
    /// from the reset spot (-10, -160), it ends at (-70, -220).
    /// </summary>
    IEnumerator ballMovement() {
        for (int i = 0; i < 30; i ++) {
            Vector3 m_pos = ball.transform.localPosition;
            m_pos.x += -2f;
            m_pos.y += -2f;
            ball.transform.localPosition = m_pos;
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Scale 0 hides the ball, and this position is where ballMovement starts.
    /// </summary>
    void initializeBall() {
        ball.transform.localScale = new Vector3(0f,0f,0f);
        ball.transform.localPosition = new Vector3(-10f, -160f, 0f);
    }

    /// <summary>
    /// Clearing the rank text and image first keeps the previous item hidden while the flash runs.
    /// </summary>
    IEnumerator showNewItemEffect() {
        itemRank.text = string.Empty;
        itemImage.sprite = null;
        while (!isFlashEnd) {
            yield return new WaitForSeconds(0.1f);
        }
        itemImage.sprite = currentNewItem.itemImage;
        itemImage.preserveAspect = true;
		SoundEffectManager se = SoundEffectManager.Instance;
        // Scale grows with rank: 0.6, 0.8, 1.2 and 1.4. The top rank plays no clip in this switch.
        // A text matching no case leaves the scale untouched here.
        switch (_itemRank) {
            case GatyaConst.RANK_NORMAL:
                itemImage.transform.localScale = new Vector3(0.6f,0.6f,0f);
				se.Play(se.clipGachaGetNormal);
                break;
            case GatyaConst.RANK_RARE:
                itemImage.transform.localScale = new Vector3(0.8f,0.8f,0f);
				se.Play(se.clipGachaGetRare);
                break;
            case GatyaConst.RANK_SUPER_RARE:
                itemImage.transform.localScale = new Vector3(1.2f,1.2f,0f);
				se.Play(se.clipGachaGetSRare);
                break;
            case GatyaConst.RANK_HIPER_RARE:
                itemImage.transform.localScale = new Vector3(1.4f,1.4f,0f);
                break;
        }
        itemAnimation.Play();
        StartCoroutine(SetItemRank(currentNewItem.itemRank));
        this.itemName.text = currentNewItem.itemName;
        isFlashEnd = false;
    }

    /// <summary>
    /// After a 1.5 s pause, the rank is typed at 0.2 s per character, so a four-character rank is
    /// complete at 2.3 s.
    /// </summary>
    IEnumerator SetItemRank(string rank) {
        itemRank.text = string.Empty;
        yield return new WaitForSeconds(1.5f);
        foreach (char r in rank) {
            itemRank.text += r;
            yield return new WaitForSeconds(0.2f);
        }
    }
    /// <summary>
    /// Choosing the normal type swaps in the normal base image, which plays no base animation. The
    /// ball is reset before the selector and back button return.
    /// </summary>
    public void BackButtonClicked() {
		ManagerList.GatyaType.SetBaseImage(GatyaConst.GATYA_TYPE_NORMAL);
		bgm.Play(BGMManager.Type.GachaNormal);
		toggleButton.interactable = true;
        initializeBall();
        itemView.GetComponent<Animator>().Play("gacha_return");
        flashLay.Close();
        itemRank.text = string.Empty;
        itemName.text = string.Empty;
        ManagerList.GatyaType.showTypeSelector();
        ShowBackButton();
		se.Stop();
    }

    public void SceneBackButtonClicked() {
        ManagerList.SceneTransManager.MoveScene("Main");
    }

    public void HideBackButton() {
        SceneBackButton.SetActive(false);
    }

    public void ShowBackButton() {
        SceneBackButton.SetActive(true);
    }

	public void PlayBaseAnimation() {
		baseAnimation.Play();
		se.Play(se.clipBunyo);
	}
}
