/*
 * Keeps one persistent manager that finds every popup panel, overlay, label and input field in the
 * loaded scene and then opens and closes them for the rest of the game. Most Popup* methods set
 * IsDisplayed, open the shared background Overlay and then the panel; the matching Close* methods
 * undo this. The numeric popups store a code in PopupContent, and the OK, Yes, centre and
 * diamond-confirm button handlers later switch on that code to pick the follow-up action. Choice
 * buttons work in two steps: texts are buffered by SetChoicesText and shown later by
 * PopupChoicePanel.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PopupManager : MonoBehaviour {
    /// <summary>
    /// A single flag rather than a count: whichever open or close call ran last decides its value,
    /// even when another panel is still showing.
    /// </summary>
    public bool IsDisplayed { get; private set; }

    private Popup PopupPanel;
    private Popup PopupPanelYesNo;
    private Popup PopupPanelThree;
    private Popup PopupScrollPanel;
    private Popup Overlay;
    private Popup MenuPanel;
    private Popup SettingPanel;
    private Popup KeywordPanel;
    private Popup LogPanel;
    private Popup DiamondPanel;
    private Popup DiamondConfirmPanel;
    private Popup FlashBack;
    private Popup HitomisPanel;
    private Popup ChoicePanel;
    private Popup NotePanel;
    private Popup Note;
    private Popup SkillPanel;
    private Popup DisablePanel;
    private Popup InputTokenPanel;
    private Popup AccountInfoPanel;
    private Popup SkillDebugPanel;
    private Popup NetworkAlertPanel;
    private Popup NotificationPanel;
    private Popup PopupEternalPanel;

    private Overlay BlackoutOverlay;

    private Text PopupPanelText;
    private Text PopupPanelYesNoText;
    private Text PopupPanelThreeText;
    private Text PopupEternalPanelText;
    private Text AccountInfo;
    private Text diamondTextToUse;
    private Text currentDiamondText;
    private Text diamondAlertText;

    private AudioSource audioSource;
    public AudioClip clickSE;

    /// <summary>
    /// Code of the question currently shown, read by the button handlers when a click arrives; -1
    /// until the first numeric popup, and the plain string Popup and PopupEternal set it to 0.
    /// </summary>
    private int PopupContent = -1;
    private int _diamondNum;
    /// <summary>
    /// Scene to load after diamonds are spent; each PopupDiamondConfirm call overwrites it, and a
    /// null value makes UseDiamond stay in the current scene.
    /// </summary>
    private string _nextScene;
    private LogPanel logPanelScript;
    private MenuPanel menuPanelScript;

    private Animation flashAnimation;

    private GameObject LoadingText;
    private Slider ProgressBar;

    private InputField tokenInput;
    private InputField skillInput;

    private static bool IsExist = false;

    /// <summary>
    /// Holds the four choice buttons in order, so index 0 is choice1 and the onChoiceN handlers
    /// read index N-1.
    /// </summary>
    private List<GameObject> choices = new List<GameObject>();
    /// <summary>
    /// Choice texts waiting to be shown; filled by SetChoicesText and emptied when PopupChoicePanel
    /// displays them.
    /// </summary>
    private List<string> choicesString = new List<string>();
    /// <summary>
    /// True from PopupChoicePanel until CloseChoicePanel, so a second open request is ignored while
    /// choices are on screen.
    /// </summary>
    private bool choicePanelOpenKey = false;

    /// <summary>
    /// When DontDestroyManager already holds an object with this name, the new copy destroys itself
    /// and returns before any lookup, so the first instance keeps its references and
    /// ManagerList.PopupManager still points to it.
    /// </summary>
    void Awake() {
        if (DontDestroyManager.IsExist(this.gameObject.name)) {
            Debug.Log("is exist");
            Destroy(this.gameObject);
            return;
        }
        IsExist = true;
        ManagerList.PopupManager = this;
        DontDestroyOnLoad(this.gameObject);
        DontDestroyManager.AddDontDestroyObject(this.gameObject);

        this.PopupPanel = GameObject.Find("PopupPanel").GetComponent<Popup>();
        this.PopupPanelText = GameObject.Find("PopupPanel").transform.FindChild("PopupText").GetComponent<Text>();

        this.PopupEternalPanel = GameObject.Find("PopupEternalPanel").GetComponent<Popup>();
        this.PopupEternalPanelText = GameObject.Find("PopupEternalPanel").transform.FindChild("PopupText").GetComponent<Text>();

        this.PopupPanelYesNo = GameObject.Find("PopupPanelYesNo").GetComponent<Popup>();
        this.PopupPanelYesNoText = GameObject.Find("PopupPanelYesNo").transform.FindChild("PopupText").GetComponent<Text>();

        this.PopupPanelThree = GameObject.Find("PopupPanelThree").GetComponent<Popup>();
        this.PopupPanelThreeText = GameObject.Find("PopupPanelThree").transform.FindChild("PopupText").GetComponent<Text>();

        this.Overlay = GameObject.Find("BackGroundOverlay").GetComponent<Popup>();

        this.audioSource = GameObject.Find("AudioSource").GetComponent<AudioSource>();

        this.BlackoutOverlay = GameObject.Find("BlackoutOverlay").GetComponent<Overlay>();

        this.DiamondPanel = GameObject.Find("DiamondPanel").GetComponent<Popup>();

        this.DiamondConfirmPanel = GameObject.Find("DiamondConfirmPanel").GetComponent<Popup>();
        this.diamondTextToUse = GameObject.Find("DiamondConfirmPanel").transform.FindChild("useDiamondNum").GetComponent<Text>();
        this.currentDiamondText = GameObject.Find("DiamondConfirmPanel").transform.FindChild("diamondNum").GetComponent<Text>();

        this.FlashBack = GameObject.Find("flashBack").GetComponent<Popup>();

        this.flashAnimation = GameObject.Find("flashBack").GetComponent<Animation>();
        this.diamondAlertText = GameObject.Find("DiamondConfirmPanel").transform.FindChild("alertText").GetComponent<Text>();

        this.HitomisPanel = GameObject.Find("HitomisPanel").GetComponent<Popup>();

        // GameObject.Find returns only active objects, so the progress bar and loading text are
        // looked up first and deactivated afterwards; reversing these steps would leave the fields
        // null.
        this.LoadingText = GameObject.Find("LoadingText");
        this.ProgressBar = GameObject.Find("ProgressBar").GetComponent<Slider>();
        this.ProgressBar.gameObject.SetActive(false);

        this.BlackoutOverlay.SetActive(false);
        this.LoadingText.SetActive(false);

        this.ChoicePanel = GameObject.Find("ChoicePanel").GetComponent<Popup>();

        this.choices.Add(GameObject.Find("choice1"));
        this.choices.Add(GameObject.Find("choice2"));
        this.choices.Add(GameObject.Find("choice3"));
        this.choices.Add(GameObject.Find("choice4"));

        this.NotePanel = GameObject.Find("NotePanel").GetComponent<Popup>();
        this.Note = GameObject.Find("Note").GetComponent<Popup>();

        this.SkillPanel = GameObject.Find("SkillPanel").GetComponent<Popup>();
        this.DisablePanel = GameObject.Find("DisablePanel").GetComponent<Popup>();
        this.InputTokenPanel = GameObject.Find("InputTokenPanel").GetComponent<Popup>();
        this.AccountInfoPanel = GameObject.Find("AccountInfoPanel").GetComponent<Popup>();
        this.AccountInfo = GameObject.Find("AccountInfoPanel").transform.FindChild("accountInfo").GetComponent<Text>();
        this.tokenInput = GameObject.Find("tokenField").GetComponent<InputField>();
        this.SkillDebugPanel = GameObject.Find("SkillDebugPanel").GetComponent<Popup>();
        this.skillInput = GameObject.Find("skillInput").GetComponent<InputField>();
        this.NetworkAlertPanel = GameObject.Find("NetworkAlertPanel").GetComponent<Popup>();
        this.NotificationPanel = GameObject.Find("NotificationPanel").GetComponent<Popup>();
        this.MenuPanel = GameObject.Find("MenuPanel").GetComponent<Popup>();
        this.menuPanelScript = GameObject.Find("MenuPanel").GetComponent<MenuPanel>();
        this.SettingPanel = GameObject.Find("SettingPanel").GetComponent<Popup>();
        this.KeywordPanel = GameObject.Find("KeywordPanel").GetComponent<Popup>();
        this.LogPanel = GameObject.Find("LogPanel").GetComponent<Popup>();
        this.logPanelScript = GameObject.Find("LogPanel").GetComponent<LogPanel>();
        this.PopupScrollPanel = GameObject.Find("PopupScrollPanel").GetComponent<Popup>();
        Debug.Log("popup awake\t");
    }

	void Start () {
	
	}
	
	void Update () {
	}

    void OnDestroy() {
        Debug.Log("popup manager destroyed");
    }

    public void test() {
        SceneManager.LoadScene("Popup", LoadSceneMode.Additive);
    }

    private void PlaySE() {
    }

    // Popupを表示
    public void Popup(string text) {
        // Shows free text on the single-button panel; because PopupContent becomes 0, pressing OK
        // takes neither the error nor the retry branch.
        IsDisplayed = true;
        PlaySE();
        PopupPanelText.text = text;
        PopupContent = 0;
        this.Overlay.Open();
        PopupPanel.Open();
    }

    public void PopupEternal(string text) {
        IsDisplayed = true;
        PopupEternalPanelText.text = text;
        PopupContent = 0;
        this.Overlay.Open();
        PopupEternalPanel.Open();
    }

    /// <summary>
    /// Same panel as the string form, but the text comes from AlertTextList.PopupText and the code
    /// is kept, so PanelOKButtonClicked can react to it.
    /// </summary>
    public void PopupSimple(int content) {
        IsDisplayed = true;
        PlaySE();
        PopupContent = content;
        PopupPanelText.text = AlertTextList.PopupText[content];
        this.Overlay.Open();
        PopupPanel.Open();
    }

    // Popupを表示 Yes,Noボタン
    public void Popup(int content) {
        IsDisplayed = true;
        PlaySE();
        // The code picks the Yes branch in PanelYesButtonClicked; for example,
        // Popup(AlertTextList.Sleep) followed by Yes calls BehaviorManager.Sleep(true).
        PopupContent = content;
        PopupPanelYesNoText.text = AlertTextList.PopupText[content];
        this.Overlay.Open();
        PopupPanelYesNo.Open();
    }

    // Popupを表示（３つボタン）
    public void PopupThree(int content) {
        IsDisplayed = true;
        PopupContent = content;
        PopupPanelThreeText.text = AlertTextList.PopupText[content];
        this.Overlay.Open();
        PopupPanelThree.Open();
    }

    // エラー画面を表示
    public void PopupError(string errorText = null) {
        // Runs as a coroutine, so the error panel shows half a second after the call instead of at
        // once.
        StartCoroutine(startPopupError(errorText));
    }

    IEnumerator startPopupError(string errorText=null) {
        yield return new WaitForSeconds(0.5f);
        IsDisplayed = true;
        PopupContent = AlertTextList.ErrorDialog;
        // A null argument falls back to the stock error text; either way PopupContent is
        // ErrorDialog, so OK sends the player back to the title.
        if (errorText == null) {
            PopupPanelText.text = AlertTextList.PopupText[AlertTextList.ErrorDialog];
        } else {
            PopupPanelText.text = errorText;
        }
        this.Overlay.Open();
        PopupPanel.Open();
        Debug.Log("popup error");
    }

    /// <summary>
    /// Fills the confirm panel with the cost and the current diamond balance from DiamondManager,
    /// and stores the cost, scene and code for the Yes handler and UseDiamond.
    /// </summary>
    public void PopupDiamondConfirm(int diamondNum, string sceneName,int content) {
        _nextScene = sceneName;
        diamondAlertText.text = AlertTextList.PopupText[content];
        PopupContent = content;
        _diamondNum = diamondNum;
        DiamondManager diamondManager = DiamondManager.Instance;
        diamondTextToUse.text = diamondNum.ToString();
        currentDiamondText.text = diamondManager.GetNum().ToString();
        IsDisplayed = true;
        PlaySE();
        this.Overlay.Open();
        this.DiamondConfirmPanel.Open();
    }

    public void CloseDiamondConfirm() {
        IsDisplayed = false;
        PlaySE();
        this.Overlay.Close();
        this.DiamondConfirmPanel.Close();
    }

    /// <summary>
    /// Runs the action picked by the stored code and closes the confirm panel; a code with no case
    /// leaves the panel open and changes nothing.
    /// </summary>
    public void onDiamondConfirmYesButtonClicked() {
        switch(PopupContent) {
            case AlertTextList.Gatya:
                // Only the "rare" and "event" draw types switch the music and base image; any
                // other type still requests an item from the gateway below.
                if (ManagerList.GatyaType.GetDrawType() == "rare") {
                    BGMManager.GetInstance().Play(BGMManager.Type.GachaRare);
                    ManagerList.GatyaType.SetBaseImage(ManagerList.GatyaType.GetDrawType());
                }
                else if (ManagerList.GatyaType.GetDrawType() == "event") {
                    BGMManager.GetInstance().Play(BGMManager.Type.GachaEvent);
                    ManagerList.GatyaType.SetBaseImage(ManagerList.GatyaType.GetDrawType());
                }
                ManagerList.RalvaliaGateway.GetGachaItem(ManagerList.GatyaType.GetDrawType());
                ManagerList.GatyaType.hideTypeSelector();
                ManagerList.GatyaManager.HideBackButton();
                CloseDiamondConfirm();
                break;
            case AlertTextList.BuyDiamond:
                CloseDiamondConfirm();
                PopupDiamond();
                break;
            case AlertTextList.BuySkill:
                CloseDiamondConfirm();
                // The disable panel is opened before the AddSkill request, so input stays blocked
                // while the request is in progress.
                PopupDisablePanel();
                ManagerList.RalvaliaGateway.AddSkill(ManagerList.SkillListManager.selectedSkillName);
                break;
            case AlertTextList.RecoverHp:
                CloseDiamondConfirm();
                ManagerList.HPManager.PrepareForRecoverHP();
                break;
            case AlertTextList.AddHp:
                CloseDiamondConfirm();
                ManagerList.HPManager.PrepareForAddHP();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Takes the stored cost off the balance, then either loads the stored scene or, with no scene,
    /// hides the gacha type selector when the code was Gatya.
    /// </summary>
    public void UseDiamond() {
        CloseDiamondConfirm();
        DiamondManager diamondManager = DiamondManager.Instance;
        // Gacha draws open no disable panel; every other confirmation uses the default and opens it.
        if (PopupContent==AlertTextList.Gatya) {
            diamondManager.Decrement(_diamondNum, isDisable: false);
        }
        else {
            diamondManager.Decrement(_diamondNum); 
        }
        if(_nextScene != null) {
            SceneManager.LoadScene(_nextScene);
        } else {
            switch (PopupContent) {
                case AlertTextList.Gatya:
                    ManagerList.GatyaType.hideTypeSelector();
                    break;
                default:
                    break;
            }
        }
    }

    public void Flash() {
        this.BlackoutOverlay.FlashOverlay();
    }

    public void Blackout() {
        this.BlackoutOverlay.BlackoutOverlay();
    }

    public void FreeBlackout() {
        this.BlackoutOverlay.FreeBlackout();
    }

    // メニューパネルを表示
    public void PopupMenu() {
        IsDisplayed = true;
        PlaySE();
        this.Overlay.Open();
        this.MenuPanel.Open();
        menuPanelScript.SetScrollTop();
    }

    // メニューパネルを閉じる
    public void CloseMenu() {
        IsDisplayed = false;
        this.Overlay.Close();
        this.MenuPanel.Close();
    }

    // 設定パネルを表示
    public void PopupSetting(string jsonString) {
        // The JSON is parsed and the list built before the panel opens, and the scroll position is
        // reset after it opens.
        this.SettingPanel.GetComponent<SettingPanel>().ParseJsonResultForPersonality(jsonString);
        this.SettingPanel.GetComponent<SettingPanel>().InitializeSettingList();

        IsDisplayed = true;
        PlaySE();
        this.Overlay.Open();
        this.SettingPanel.Open();
        this.SettingPanel.GetComponent<SettingPanel>().SetScrollTop();
    }

    // 設定パネルを閉じる
    public void CloseSetting() {
        IsDisplayed = false;
        this.Overlay.Close();
        this.SettingPanel.Close();
    }

    // キーワードパネルを表示
    public void PopupKeyword() {
        this.KeywordPanel.GetComponent<KeywordPanel>().InitializeKeywordList();
        IsDisplayed = true;
        PlaySE();
        this.Overlay.Open();
        this.KeywordPanel.Open();
    }

    // キーワードパネルを閉じる
    public void CloseKeyword() {
        IsDisplayed = false;
        this.Overlay.Close();
        this.KeywordPanel.Close();
    }

    // ログパネルを表示
    public void PopupLog() {
        IsDisplayed = true;
        PlaySE();
        this.Overlay.Open();
        // The log contents are rebuilt on every open, between opening the overlay and opening the
        // panel.
        logPanelScript.Initialize();
        this.LogPanel.Open();
    }

    // ログパネルを閉じる
    public void CloseLog() {
        IsDisplayed = false;
        this.Overlay.Close();
        this.LogPanel.Close();
        // Closing the log reopens the menu panel, so IsDisplayed and the overlay end up set again.
        this.PopupMenu();
    }

    public void PopupDiamond() {
        IsDisplayed = true;
        PlaySE();
        this.Overlay.Open();
        this.DiamondPanel.Open();
        ManagerList.DiamondPanel.SetScrollTop();
    }

    // ダイヤモンドパネルを閉じる
    public void CloseDiamond() {
        // Acts only when the panel is open, so repeated calls don't close the shared overlay a
        // second time.
        if(this.DiamondPanel.state == global::Popup.State.Open) {
            IsDisplayed = false;
            this.Overlay.Close();
            this.DiamondPanel.Close();
        }
    }

    public void PopupFlashBack() {
        IsDisplayed = true;
        this.FlashBack.Open();
    }

    public void CloseFlashBack() {
        IsDisplayed = false;
        this.FlashBack.Close();
    }

    public void StartFlashBackAnimation() {
        this.flashAnimation.Play();
    }

    public void PopupHitomisPanel() {
        IsDisplayed = true;
        ManagerList.HitomisListManager.SetHitomis();
        this.HitomisPanel.Open();
    }

    public void CloseHitomisPanel() {
        IsDisplayed = false;
        this.HitomisPanel.Close();
    }

    /// <summary>
    /// Sets the label text before showing or hiding it; leaving out the text argument restores the
    /// default label.
    /// </summary>
    public void SetLoadingText(bool active,string text="通信中．．．") {
        this.LoadingText.GetComponent<Text>().text = text;
        this.LoadingText.SetActive(active);
    }

    /// <summary>
    /// Calls made while HPManager.isSleeping are dropped and the previous buffer is kept. Each
    /// element is cast to string by the foreach, so a non-string element throws
    /// InvalidCastException.
    /// </summary>
    public void SetChoicesText(IList choices) {
        if (ManagerList.HPManager.isSleeping) {
            return;
        }
        this.choicesString.Clear();
        foreach (string str in choices) {
            this.choicesString.Add(str);
        }
    }

    /// <summary>
    /// Does nothing while the panel is open or the buffer is empty. For example, after
    /// SetChoicesText with two texts, the first call shows two buttons and clears the buffer, so a
    /// second call before new texts returns early.
    /// </summary>
    public void PopupChoicePanel() {
        if (this.choicePanelOpenKey) {
            return;
        }
        if (this.choicesString.Count == 0) {
            return;
        }
        SetChoices(this.choicesString);
        this.choicesString.Clear();
        IsDisplayed = true;
        this.choicePanelOpenKey = true;
        this.ChoicePanel.Open();
    }

    public void CloseChoicePanel() {
        if (this.choicePanelOpenKey) {
            IsDisplayed = false;
            this.ChoicePanel.Close();
            this.choicePanelOpenKey = false;
        }
    }

    /// <summary>
    /// Every button is hidden first and then one is shown per text, so three texts show choice1 to
    /// choice3 and leave choice4 hidden; at most four texts fit the four-entry list.
    /// </summary>
    public void SetChoices(List<string> choiceTexts) {
        for (int i = 0; i < this.choices.Count; i++) {
            this.choices[i].SetActive(false);
        }
        for (int i = 0; i < choiceTexts.Count; i++) {
            this.choices[i].GetComponentInChildren<Text>().text = choiceTexts[i];
            this.choices[i].SetActive(true);
        }
    }

    /// <summary>
    /// The label is read back from the button, so the text sent on is the text that was displayed.
    /// </summary>
    public void onChoice1Clicked() {
        var text = this.choices[0].GetComponentInChildren<Text>().text;
        this.callScenarioMethod(text);
        this.CloseChoicePanel();
    }

    public void onChoice2Clicked() {
        var text = this.choices[1].GetComponentInChildren<Text>().text;
        this.callScenarioMethod(text);
        this.CloseChoicePanel();
    }

    public void onChoice3Clicked() {
        var text = this.choices[2].GetComponentInChildren<Text>().text;
        this.callScenarioMethod(text);
        this.CloseChoicePanel();
    }

    public void onChoice4Clicked() {
        var text = this.choices[3].GetComponentInChildren<Text>().text;
        this.callScenarioMethod(text);
        this.CloseChoicePanel();
    }

    public void PopupTokenPanel() {
        IsDisplayed = true;
        this.Overlay.Open();
        this.InputTokenPanel.Open();
    }

    public void CloseTokenPanel() {
        IsDisplayed = false;
        this.Overlay.Close();
        this.InputTokenPanel.Close();
    }

    public void PopupAccountInfoPanel(string info) {
        IsDisplayed = true;
        this.Overlay.Open();
        this.AccountInfo.text = info;
        this.AccountInfoPanel.Open();
    }

    public void CloseAccountInfoPanel() {
        IsDisplayed = false;
        this.Overlay.Close();
        this.AccountInfoPanel.Close();
    }

    public void onTokenConfirmButtonClicked() {
        CloseTokenPanel();
        var token = this.tokenInput.text;
        // A token equal to the signed-in user's own token is rejected with a message; otherwise
        // the loader is chosen by tokenType, and any other type does nothing after the panel
        // closes.
        if (token == ManagerList.UserManager.UserToken) {
            this.Popup("不正なトークンです");
        } else if (ManagerList.LoadAccountManager.tokenType == LoadAccountManager.tokenTypeNormal) {
            ManagerList.RalvaliaGateway.LoadUserdata(token);
        } else if (ManagerList.LoadAccountManager.tokenType == LoadAccountManager.tokenTypeOldApp) {
            ManagerList.RalvaliaGateway.LoadUserdataFromOldAppToken(token);
        }
    }

    public void onSwitchAccountButtonClickd() {
        ManagerList.LoadAccountManager.SwitchUser();
    }

    public void PopupNotePanel() {
        IsDisplayed = true;
        this.NotePanel.Open();
    }

    public void CloseNotePanel() {
        IsDisplayed = false;
        this.NotePanel.Close();
    }

    public void PopupNote() {
        ManagerList.NoteManager.CreateItemList();
        IsDisplayed = true;
        this.Note.Open();
    }

    public void CloseNote() {
        IsDisplayed = false;
        this.Note.Close();
    }

    public void PopupDisablePanel() {
        // The state check keeps a second request from reopening the panel while it is already
        // open.
        if (this.DisablePanel.state != global::Popup.State.Open) {
            IsDisplayed = true;
            this.DisablePanel.Open();
        }
    }

    /// <summary>
    /// The close waits 0.1 seconds in a coroutine and happens only if the panel is still open at
    /// that moment.
    /// </summary>
    public void CloseDisablePanel() {
        StartCoroutine(waitAndCloseDisablePanel());
    }

    private IEnumerator waitAndCloseDisablePanel() {
        yield return new WaitForSeconds(0.1f);
        if (this.DisablePanel.state == global::Popup.State.Open) {
            IsDisplayed = false;
            this.DisablePanel.Close();
        }
    }

    /// <summary>
    /// HP is spent for an utterance only when no local scenario is running; the chosen text then
    /// goes to the UI and to the behaviour manager.
    /// </summary>
    private void callScenarioMethod(string chosenText) {
        if (LocalScenarioManager.Instance.IsRunning()) {
            Debug.Log("in skill, don't reduce HP");
        } else {
            ManagerList.HPManager.Talk(0);
        }
        ManagerList.UIManager.SetUserUtterance(chosenText);
        ManagerList.BehaviorManager.Talk(chosenText);
        Debug.Log(chosenText);
    }

    public void PopupPanelToggle() {
        this.Overlay.Open();
        this.PopupPanel.Toggle();
    }

    public void PopupScrollPanelToggle() {
        this.Overlay.Open();
        this.PopupScrollPanel.Toggle();
    }

    public void OverlayToggle() {
        this.Overlay.Toggle();
    }

    public void SetPopupPanelText(string text) {
        PopupPanelText.text = text;
    }

    /// <summary>
    /// Closes the single-button panel, then acts on the stored code: ErrorDialog resets the code
    /// and returns to the title, and RetryWWW clears the gateway's asking flag and the
    /// behaviour-running flag.
    /// </summary>
    public void PanelOKButtonClicked() {
        this.Overlay.Close();
        this.PopupPanel.Close();
        IsDisplayed = false;

        if (PopupContent == AlertTextList.ErrorDialog) {
            PopupContent = 0;
            returnToTitle();
        } else if (PopupContent == AlertTextList.RetryWWW) {
            ManagerList.RalvaliaGateway.IsAsking = false;
            ManagerList.BehaviorManager.IsBehaviorRunning = false;
        }
    }

    //タイトルに戻る
    private void returnToTitle() {
        // The error flag is set before either branch, and the active scene name decides between
        // reloading items in place and clearing the persisted objects and loading Title.
        DataLoader.ErrorOccured = true;
        if (SceneManager.GetActiveScene().name.Equals("Title")) {
            DataLoader.Instance.ReloadItems();
        } else {
            DontDestroyManager.DestroyAll();
            SceneManager.LoadScene("Title");
        }
    }

    /// <summary>
    /// Acts only when the panel is open, so both close helpers can be called together and only the
    /// open panel touches the overlay and IsDisplayed.
    /// </summary>
    void CloseYesNoPopup() {
        if (this.PopupPanelYesNo.state == global::Popup.State.Open) {
            this.Overlay.Close();
            this.PopupPanelYesNo.Close();
            IsDisplayed = false;
        }
    }

    void CloseThreePopup() {
        if (this.PopupPanelThree.state == global::Popup.State.Open) {
            this.Overlay.Close();
            this.PopupPanelThree.Close();
            IsDisplayed = false;
        }
    }

    // ×ボタン
    public void PanelCloseButtonClicked() {
        Debug.Log("close");
        PlaySE();
        // One close button serves both the yes/no and the three-button panels; the helpers skip
        // whichever panel isn't open.
        CloseYesNoPopup();
        CloseThreePopup();
    }

    /// <summary>
    /// With RecoverHp the centre button leads to a second question: PopupThree(RecoverHp), then
    /// centre opens Popup(AdsRecovery), and Yes there calls ShowRewardedAd.
    /// </summary>
    public void PanelCenterButtonClicked() {
        this.CloseThreePopup();
        switch (PopupContent) {
            case AlertTextList.RecoverHp:
                this.Popup(AlertTextList.AdsRecovery);
                break;
            default:
                break;
        }
    }

    // ○(YES)ボタン
    public void PanelYesButtonClicked() {
        PlaySE();
        // Both panels are closed before the switch, so the handler works for yes/no and
        // three-button popups, and a follow-up popup opened in a case is not closed again.
        CloseYesNoPopup();
        CloseThreePopup();
        switch (PopupContent) {
            case AlertTextList.GiveFood:
                Debug.Log("food will be given to Hitomi");
                ManagerList.BehaviorManager.Eat();
                break;
            case AlertTextList.Sleep:
                Debug.Log("Hitomi will sleep");
                ManagerList.BehaviorManager.Sleep(true);
                break;
            case AlertTextList.Awake:
                Debug.Log("Hitomi will get up");
                ManagerList.BehaviorManager.Sleep(false);
                break;
            case AlertTextList.ReturnToMain:
                SceneManager.LoadScene("Main");
                break;
            case AlertTextList.Question:
                ManagerList.UIManager.StartQuestionnaire();
                break;
            case AlertTextList.ExtendKeyword:
                UserKeywordList.ExtendKeywordLimit();
                ManagerList.KeywordSetting.SetKeywordCount();
                // This string popup sets PopupContent to 0, so the OK on the follow-up message
                // triggers nothing further.
                Popup("覚えられる言葉の数が5つ増えました！");
                break;
            case AlertTextList.SellItem:
                DiamondManager diamondManager = DiamondManager.Instance;
                // Cancelling a skill gives back one free diamond before removing the item
                // and reloading both lists.
                diamondManager.Increment(1, DiamondManager.FreeCoin);
                ManagerList.HitomisListManager.DeleteSeletectedItem();
                ManagerList.HitomisListManager.ReloadList();
                ManagerList.ShopItemManager.ReloadList();
                break;
            case AlertTextList.TakePicture:
                ManagerList.UIManager.ToggleActionButtons();
                ManagerList.UIManager.ShareInSocial();
                break;
            case AlertTextList.NotAcquiredItem:
                ManagerList.ShopItemManager.SaveAndReturn();
                break;
            case AlertTextList.RecoverHp:
                // Reached through the Yes button of the three-button RecoverHp popup; its centre
                // button takes the advert route instead.
                ManagerList.HPManager.ConfirmExtendHpMax();
                break;
            case AlertTextList.AdsRecovery:
                ManagerList.AdsManager.ShowRewardedAd();
                break;
            case AlertTextList.AppQuit:
                Application.Quit();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The bar starts at 0 and keeps the overlay open until CloseProgressBar runs.
    /// </summary>
    public void OpenProgressBar() {
        this.Overlay.Open();
        this.ProgressBar.gameObject.SetActive(true);
        this.ProgressBar.value = 0f;
    }

    private IEnumerator testProgress() {
        while (ProgressBar.value < 1f) {
            ProgressBar.value += 0.05f;
            yield return new WaitForSeconds(0.1f);
        }
        CloseProgressBar();
    }

    /// <summary>
    /// Closing happens only when the value equals 1.0 exactly: SetProgressBar(0.25f) leaves the bar
    /// up, while SetProgressBar(1.0f) hides it and closes the overlay.
    /// </summary>
    public void SetProgressBar(float value) {
        ProgressBar.value = value;
        if(value == 1.0f) {
            CloseProgressBar();
        }
    }

    public void CloseProgressBar() {
        this.Overlay.Close();
        this.ProgressBar.gameObject.SetActive(false);
    }

    public void PopupSkillPanel() {
        IsDisplayed = true;
        SkillPanel.Open();
    }

    public void CloseSkillPanel() {
        IsDisplayed = false;
        SkillPanel.Close();
    }

    public void PopupSkillDebugPanel() {
        IsDisplayed = true;
        this.Overlay.Open();
        SkillDebugPanel.Open();
    }

    public void CloseSkillDebugPanel() {
        IsDisplayed = false;
        this.Overlay.Close();
        SkillDebugPanel.Close();
    }

    /// <summary>
    /// The text typed in skillInput is run through LocalScenarioManager.Execute, and the debug
    /// panel then closes.
    /// </summary>
    public void RunSkillDebugButtonClicked() {
        var code = skillInput.text;
        LocalScenarioManager scenarioManager = LocalScenarioManager.GetInstance();
        scenarioManager.Execute(code);
        CloseSkillDebugPanel();
    }

    /// <summary>
    /// The disable panel is opened here directly, without the state check PopupDisablePanel uses,
    /// and without the shared overlay.
    /// </summary>
    public void PopupNetworkAlertPanel() {
        IsDisplayed = true;
        DisablePanel.Open();
        NetworkAlertPanel.Open();
    }

    public void CloseNetworkAlertPanel() {
        IsDisplayed = false;
        DisablePanel.Close();
        NetworkAlertPanel.Close();
    }

    public void PopupNotificationPanel() {
        IsDisplayed = true;
        Overlay.Open();
        NotificationPanel.Open();
    }

    public void CloseNotificationPanel() {
        IsDisplayed = false;
        Overlay.Close();
        NotificationPanel.Close();
    }

    public void onNotificationPanelButtonClicked() {
        ManagerList.NotificationManager.ProcessNotificationContent();
        CloseNotificationPanel();
    }
}
