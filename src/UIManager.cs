/*
 * Drives the main scene's interface: Awake registers this object in ManagerList, adds the Popup
 * scene when no PopupManager exists yet, and finds every Canvas element by name, and Start sets up
 * the timer, login bonus, input mode and action menu. Typed text and speech recognizer results
 * both end in processInput, which shows the user's line and hands it to BehaviorManager, HPManager
 * and LevelManager. Hitomi's replies are typed out one character at a time by a coroutine, and its
 * running state is shared with SoundManager through IsHitomiUtteranceDisplaying and
 * OnSpeakFinished. The class also drives the meters, the question-and-answer flow, the action menu
 * and sharing. DictionaryUtil adds random pick and shuffle extensions for dictionaries.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Every UI reference is looked up by object name in Awake, so a renamed or missing Canvas object
/// makes the matching GetComponent call throw before Start runs.
/// </summary>
public class UIManager : MonoBehaviour {
	/// <summary>
	/// True only while DisplayTextString is typing a line; the end of that coroutine or
	/// StopHitomiUtteranceDisplay sets it back to false.
	/// </summary>
	public bool IsHitomiUtteranceDisplaying { get; private set; }

	private GameObject Header;
	private GameObject MenuButtons;
	private GameObject HitomiUtteranceObject;
	///<summary>
	/// タッチの邪魔にならないように暗く
	///</summary>
	private GameObject Overlay;
	private Text HitomiUtterance;
	private Text UserUtterance;
	private Text StateText;
	private Text StageText;
	private Text ProgressText;
	private Text TopStateText;
	private Text SendButtonText;   // 音声認識入力と送信ボタンの入力を切り替えるためテキストを変更する用
	private Text InputPlaceHolder; // 音声認識入力と送信ボタンの入力を切り替えるためテキストを変更する用
	private Text ActionMenuText;   // 開く、閉じるでテキストを変更する用

	// Upper Animator. チャット吹き出し移動アニメーション
	private Animator UserUtteranceAnimator;
	private InputField UtteranceInput;
	public GameObject InputItems { get; private set;}
	private GameObject DebugItems;
	private GameObject DebugButton1;
	private GameObject DebugButton2;
	private GameObject StateTextObject;
	private GameObject TimeBackground;
	private GameObject NewsButton;
	/// <summary>
	/// While true, StoryButtonClicked loads the Scenario scene directly and Update leaves the timer
	/// alone; while false, Update ticks the timer onto the story button and the button asks for a
	/// diamond confirmation.
	/// </summary>
	private bool _storyFlag = true;
	public Sprite DayTime;
	public Sprite Night;
	public string newsUrl;
	private GameObject GachaButton;
	private GameObject ShareButton;
	private GameObject NotificationButton;
	private GameObject InputModeButton;
	/// <summary>
	/// Filled in Awake in the order gacha, share, notification, input mode; ShowActionButtons
	/// reveals them in this order and HideActionButtons hides them in reverse.
	/// </summary>
	private List<GameObject> actionButtonList = new List<GameObject>();
	private Animation NotificationAnimation;

    private Image HpMeter;
    private Text HpMeterText;
    private Text HpRecoveryTimeText;

	// Coroutine object
	private Coroutine displayCoroutine;
	/// <summary>
	/// Keeps DisplayRecognizerString's loop running and stops SendButtonClicked from starting a
	/// second recognition; EndRecognizerMode clears it, and so does SetSendButtonText when
	/// switching to text input.
	/// </summary>
	private bool isRecognizerTextDisplaying;
	private Text InputTypeText;
	public Sprite TextInputImage;
	public Sprite SpeechInputImage;
	private Image InputTypeImage;
	private bool previousInputFocused;
	/// <summary>
	/// Decided by ToggleActionButtons; Start closes the menu through ForceCloseActionButton without
	/// changing it, so it keeps its false start value there.
	/// </summary>
	private bool isActionButtionsDisplayed = false;
	/// <summary>
	/// Handle of the running show or hide coroutine, kept so a new toggle can stop it first.
	/// </summary>
	private Coroutine actionButtonsCoroutine;
	
	/*	==================================
	 * 　　　　　　Utterances
	 *
	 * 	==================================
	 */

	private Animator HitomiUtteranceAnimator;

	private Slider hp_slider;

	//	Header ================
	private GameObject DesireMeters;

	// Desire Meter ==================
	private GameObject QuestionAnswer;
	private Image FoodMeter;
	private Image LifeMeter;
	private Image TouchMeter;
	private Image OverlayImage;
	private Image StageMeter;

	/// <summary>
	/// Cycled by ageTest from LevelManager.Baby up to LevelManager.High and then back to Baby.
	/// </summary>
	private int age = LevelManager.Baby;
	private string defaultPlaceHolder = "ひとみにはなしかける";
	private string speechPlaceHolder = "認識ボタンを押して音声認識を開始";
	private string TextInput = "テキスト\n入力";
	private string VoiceInput = "音声入力";
	private string actionMenuOpen = "メニュー";
	private string actionMenuClose = "閉じる";
	/// <summary>
	/// Set by enterCoroutine when a question is spoken, and shown again by DisplayAnswerForm.
	/// </summary>
	private string currentQuestionText;

	private GameObject StoryButton;
	private TimerManager timer;
	private DiamondManager _diamond;
	private AsyncOperation async;
	private LocalScenarioManager lsm;

	[SerializeField]
	private Text diamondNum;

	/// <summary>
	/// Runs before any Start, so other managers can reach ManagerList.UIManager from their own
	/// Start.
	/// </summary>
	void Awake () {
		ManagerList.UIManager = this;

		// The Popup scene is loaded additively only while ManagerList.PopupManager is still null.
		if (ManagerList.PopupManager == null) {
			SceneManager.LoadScene ("Popup", LoadSceneMode.Additive);
		}

		// Canvasからそれぞれを取得する．
		Header = GameObject.Find ("Header");
		MenuButtons = GameObject.Find ("MenuButtons");
		HitomiUtteranceObject = GameObject.Find ("HitomiUtterance");
		HitomiUtterance = GameObject.Find ("HitomiUtterance").GetComponent<Text> ();
		HitomiUtteranceAnimator = GameObject.Find ("HitomiUtterance").GetComponent<Animator> ();
		UserUtterance = GameObject.Find ("UserUtterance").GetComponent<Text> ();
		UserUtteranceAnimator = GameObject.Find ("UserUtterance").GetComponent<Animator> ();
		UtteranceInput = GameObject.Find ("UtteranceInput").GetComponent<InputField> ();
		DebugItems = GameObject.Find ("DebugItems");
		DebugButton1 = GameObject.Find ("DebugButton");
		DebugButton2 = GameObject.Find ("DebugButton2");
		StateTextObject = GameObject.Find ("StateText");
		StateText = GameObject.Find ("StateText").GetComponent<Text> ();
		DesireMeters = GameObject.Find ("DesireMeters");
		LifeMeter = GameObject.Find ("HeartMeter_Sleep").GetComponent<Image> ();
		StageMeter = GameObject.Find ("meter").GetComponent<Image>();
		QuestionAnswer = GameObject.Find ("QuestionAnswer");
		StoryButton = GameObject.Find ("StoryButton");
		InputItems = GameObject.Find ("InputItems");

		StageText = GameObject.Find ("stageText").GetComponent<Text>();
		ProgressText = GameObject.Find ("progress").GetComponent<Text>();
		TimeBackground = GameObject.Find ("timeBackground");
		IsHitomiUtteranceDisplaying = false;
		NewsButton = GameObject.Find ("newsButton");

		TopStateText = GameObject.Find ("hitomiStateText").GetComponent<Text> ();
		SendButtonText = GameObject.Find ("sendButtonText").GetComponent<Text> ();
		InputPlaceHolder = GameObject.Find ("inputPlaceHolder").GetComponent<Text> ();
		InputTypeText = GameObject.Find ("inputModeText").GetComponent<Text> ();
		GachaButton = GameObject.Find ("gachaButton");
		ShareButton = GameObject.Find ("shareButton");
		NotificationButton = GameObject.Find ("notificationButton");
		InputModeButton = GameObject.Find ("InputModeButton");
		ActionMenuText = GameObject.Find ("ActionMenuText").GetComponent<Text> ();
		// The order of these four Add calls sets the order in which the action menu opens and
		// closes.
		actionButtonList.Add (GachaButton);
		actionButtonList.Add (ShareButton);
		actionButtonList.Add (NotificationButton);
		actionButtonList.Add (InputModeButton);
		InputTypeImage = GameObject.Find ("InputModeButton").GetComponent<Image>();
		NotificationAnimation = GameObject.Find ("notificationButton").GetComponent<Animation>();
        // HpMeter and LifeMeter are found from the same HeartMeter_Sleep object, so
        // SetHpMeterValue and the life case of SetMeterValueNotAnimation write the same fill.
        HpMeter = GameObject.Find("HeartMeter_Sleep").GetComponent<Image>();
        HpMeterText = GameObject.Find("hpMeterText").GetComponent<Text>();
        HpRecoveryTimeText = GameObject.Find("RecoveryTime").GetComponent<Text>();
	}

	/// <summary>
	/// Runs after every Awake, so the managers reached through ManagerList are already registered.
	/// </summary>
	void Start () {
		_diamond = DiamondManager.Instance;
        DebugItems.SetActive(false);
        HideStateText();
        ManagerList.HPManager.SetMeter();
		timer = new TimerManager ();
		// CheckLogInBonus saves today's date when it passes, so this diamond drops at most once
		// per calendar day.
		if (CheckLogInBonus()) {
            ManagerList.FallingSkillManager.DropDiamond();
		}
		NewsButton.SetActive (false);

		changeSendButtonMode (ManagerList.UserManager.InputType);
		// Closes the action menu in one frame so the scene starts with the buttons hidden.
		ForceCloseActionButton ();
		lsm = LocalScenarioManager.GetInstance ();
	}
	
	// Update is called once per frame
	void Update () {
		// The timer exists only after Start, and it is ticked here only while _storyFlag is false.
		if (!_storyFlag) {
			timer.UpdateTimer (Time.deltaTime);
			StoryButton.GetComponentInChildren<Text> ().text = timer._currentTimer;
		}
		setDiamondNum ();
		// タップ ペーストされた場合にもInputFiledをタップしたことにしちゃうと便利だよ。
		if (!previousInputFocused && UtteranceInput.isFocused) {
			InputClicked ();
		}
		// Saved after the check, so the next frame compares against this frame's focus and
		// InputClicked runs once on each frame the field gains focus.
		previousInputFocused = UtteranceInput.isFocused;
	}

	// -------------- Event -----------------
	/// <summary>
	/// テキスト入力エリアが押された時のイベント
	/// </summary>
	public void InputClicked() {
		// 　選択肢を潰し忘れると、UtteranceInput か　InputTouchPanel か PanelInput 　のどれかにタッチが引っかかってしまう。
		if (ManagerList.SoundManager.IsSpeaking) {
			Debug.Log ("isspeaking");
			Debug.Log (ManagerList.SoundManager.GetCurrentSpeechType());
			string type = ManagerList.SoundManager.GetCurrentSpeechType ();
			if (type != null) {
				if (ManagerList.SoundManager == null) {
					Debug.LogWarning ("送信と入力を連投しまくると、この辺で落ちる");
				}
				if (ManagerList.SoundManager.GetCurrentSpeechType () == null) {
					Debug.LogWarning ("送信と入力を連投しまくると、この辺で落ちる");
				}
				// Only while SoundManager is speaking with the "TouchPanel" speech type does
				// focusing the field show the choice panel again; every other case does nothing
				// here.
				if (ManagerList.SoundManager.GetCurrentSpeechType ().Equals("TouchPanel")) {
					Debug.Log ("touch panel");
					ManagerList.PopupManager.PopupChoicePanel ();
				}
			}
		}
	}

	/// <summary>
	/// Utterance Inputでエンターを押した時に、UtteranceInput.textを送信する
	/// </summary>
	public void EndInputEdit() {
		// In speech mode, ending an edit does not send the field's text.
		if (ManagerList.UserManager.InputType == UserManager.TEXT_INPUT) {
			processInput();
		}
	}

	/// <summary>
	/// 送信ボタンが押された時のイベント
	/// </summary>
	public void SendButtonClicked() {
		// テキスト入力の時
		if (ManagerList.UserManager.InputType == UserManager.TEXT_INPUT) {
			processInput();
			// 音声入力(Default) AndroidでAndroidSpeechRecognizerを噛ませるときもここ
		} else {
			// Skipped while the recognizing animation runs, so repeated taps do not start another
			// recognition.
			if (!isRecognizerTextDisplaying) {
				SetRecognizerMode();
			}
		}
	}

	/// <summary>
	/// 音声認識モードに入っているときに、モードを切り替えると、UIがバグるので注意
	/// </summary>
	public void ChangeInputMode() {
		// Flips between TEXT_INPUT and SPEECH_INPUT, saves the choice through UserManager, and
		// updates the label, placeholder and icon to match.
		if (ManagerList.UserManager.InputType == UserManager.TEXT_INPUT) {
			ManagerList.UserManager.SaveInputType (UserManager.SPEECH_INPUT);
			changeSendButtonMode (UserManager.SPEECH_INPUT);
		} else {
			ManagerList.UserManager.SaveInputType (UserManager.TEXT_INPUT);
			changeSendButtonMode (UserManager.TEXT_INPUT);
		}
	}

	/// <summary>
	/// Any value other than SPEECH_INPUT shows the text-input icon.
	/// </summary>
	private void changeSendButtonMode(int inputType) {
		SetSendButtonText (inputType);
		if (inputType == UserManager.SPEECH_INPUT) {
			InputTypeImage.sprite = SpeechInputImage;
		} else {
			InputTypeImage.sprite = TextInputImage;
		}
	}

	public void SettingButtonClicked() {
		Debug.Log("setting button");
		MainSceneObserver.Instance.stopBgm = false;
		ManagerList.SceneTransManager.MoveScene ("Menu");
	}

	/// <summary>
	/// DebugItemsをActive・GetActiveする．
	/// </summary>
	public void ToggleDebugButton() {
		DebugItems.SetActive (!DebugItems.activeSelf);
	}

    public void ToggleDesireMeters() {
        DesireMeters.SetActive(!DesireMeters.activeSelf);
    }

    public void ToggleNotification() {
    }

    public void ToggleUtterance() {
		InputItems.SetActive(!InputItems.activeSelf);
	}

	public void DebugButtonClicked() {
	}
	public void DebugButton2Clicked() {
	}
	/// <summary>
	/// For example, at LevelManager.High one more call wraps age back to Baby before SetHitomiAge
	/// is called.
	/// </summary>
	public void ageTest() {
		age++;
		if (age > LevelManager.High) {
			age = LevelManager.Baby;
		}
		ManagerList.ItemManager.SetHitomiAge (age);
	}

	/// <summary>
	/// Utterance表示Objectに送りたい文字列を送る。
	/// </summary>
	/// <param name="utterance">Utterance.</param>
	public void SetUserUtterance(string utterance) {
		// Null or empty text leaves the bubble as it is; every other line replays the
		// UserUtteranceInput animation.
		if(string.IsNullOrEmpty(utterance)) {
			return;
		}
		UserUtterance.text = utterance;
		UserUtteranceAnimator.Play ("UserUtteranceInput");
	}


	/// <summary>
	/// ユーザーの入力をBehaviorManagerに渡し，Inputを空にする．
	/// </summary>
	void processInput(string result = null) {
		// A non-null result is recognizer text and the field is not read; null means the field's
		// text is sent. Empty text returns at once, so nothing is shown, sent, levelled or
		// cleared.
		var utterance = result == null ? UtteranceInput.text : result;
		if (utterance.Equals (string.Empty)) {
			return;
		}
		SetUserUtterance(utterance);
		ManagerList.BehaviorManager.Talk (utterance);
		Debug.Log ("text input : "  + utterance);
		UtteranceInput.text = string.Empty;
		// utterance を Managerに送る。
		if (utterance != string.Empty) {
			// HP is charged for talking only while no local scenario is running, but the level
			// rises by 0.02 for every sent line.
			if (!lsm.IsRunning()) {
				ManagerList.HPManager.Talk (0);
			}
			ManagerList.LevelManager.RaiseLevel(0.02f);
		}
		NewsButton.SetActive (false);

		// The state text stays visible only while BehaviorManager or HitomiManager reports the
		// Speaking state.
		if (false == (ManagerList.BehaviorManager.CheckCurrentState (BehaviorManager.Speaking) ||
              ManagerList.HitomiManager.HitomiState == BehaviorManager.Speaking)) {
			HideStateText ();
		}
	}

    public void ActiveUtteranceInput(bool active) {
        UtteranceInput.gameObject.SetActive(active);
    }

	/// <summary>
	///  Chat左側　ひとみ。で表示される内容。
	/// </summary>
	/// <param name="utterance">Utterance.</param>
	public void SetHitomiUtterance(string utterance) {
		if (this == null) {
			Debug.LogWarning ("UserManager == null");
			return;
		}
		// The previous typing coroutine is stopped first so two lines never append into the same
		// Text; the bubble is then cleared and sized before typing starts.
		if(displayCoroutine != null) {
			StopCoroutine (displayCoroutine);
		}

		HitomiUtterance.text = string.Empty;
		this.setHitomiFontSize (utterance);
		displayCoroutine = StartCoroutine (DisplayTextString(utterance));
	}

	/// <summary>
	/// Longer lines get smaller fonts: more than 30 characters gives 15, 21–30 gives 16, 19–20
	/// gives 17, 16–18 gives 18, 12–15 gives 19, 8–11 gives 20, 5–7 gives 21, and 4 or fewer gives
	/// 22. For example, a 25-character line passes the &gt;20 test and gets 16.
	/// </summary>
	private void setHitomiFontSize(string utterance) {
		int fontSize = 19;
		if (utterance.Length > 30) {
			fontSize = 15;
		} else if (utterance.Length > 20) {
			fontSize = 16;
		} else if (utterance.Length > 18) {
			fontSize = 17;
		} else if (utterance.Length > 15) {
			fontSize = 18;
		} else if (utterance.Length > 11) {
			fontSize = 19;
		} else if (utterance.Length > 7) {
			fontSize = 20;
		} else if (utterance.Length > 4) {
			fontSize = 21;
		} else {
			fontSize = 22;
		}
		HitomiUtterance.fontSize = fontSize;
	}

	/// <summary>
	/// Adds one character every 0.15 seconds, so a 20-character line takes about 3 seconds. If this
	/// coroutine is stopped midway, OnSpeakFinished is not called from here.
	/// </summary>
	private IEnumerator DisplayTextString(string text) {
		IsHitomiUtteranceDisplaying = true;
		for(int i =0; i < text.Length; i++){
			var character = text[i];
			HitomiUtterance.text += character;
			yield return new WaitForSeconds (0.15f);
		}
		IsHitomiUtteranceDisplaying = false;
		// おしゃべり機能がONの時　音が止まったら次の発話に行くようにする
		if (ManagerList.UserManager.Voice == 0) {
			ManagerList.SoundManager.OnSpeakFinished ();
		}
	}

	/// <summary>
	/// The coroutine runs up to its first yield before the recognizer starts, so
	/// isRecognizerTextDisplaying is already true if the recognizer ends at once and calls
	/// EndRecognizerMode.
	/// </summary>
	public void SetRecognizerMode () {
		StartCoroutine (DisplayRecognizerString ());
		ManagerList.SpeechRecognitionManager.StartSpeechRecognition ();
	}

	/// <summary>
	/// Cycles the placeholder through one, two and three dots every 0.5 seconds while the flag
	/// stays set.
	/// </summary>
	private IEnumerator DisplayRecognizerString() {
		var recognizerText = "音声認識中";
		isRecognizerTextDisplaying = true;

		int count = 0;
		while (isRecognizerTextDisplaying) {
			switch (count%3) {
			case 0:
				InputPlaceHolder.text = recognizerText + ".";
				break;
			case 1: 
				InputPlaceHolder.text = recognizerText + "..";
				break;
			case 2:
				InputPlaceHolder.text = recognizerText + "...";
				break;
			}
			count++;
			// The 18th update comes about 8.5 seconds after the start; this side then gives up and
			// shows the failure animation.
			if (count >= 18) {
				EndRecognizerMode (false);
				yield break;
			}
			yield return new WaitForSeconds (0.5f);
		}
	}
	/// <summary>
	/// Clearing the flag ends the dot loop the next time it wakes. Success restores the speech
	/// placeholder at once, and failure restores it after displayFailedRecognition's four
	/// 0.8-second steps (3.2 seconds).
	/// </summary>
	public void EndRecognizerMode (bool recogSuccess = true) {
		isRecognizerTextDisplaying = false;
		if (recogSuccess) {
			InputPlaceHolder.text = speechPlaceHolder;
		} else {
			StartCoroutine (displayFailedRecognition ());
		}
	}

	private IEnumerator displayFailedRecognition () {
		InputPlaceHolder.text = "認識失敗";
		yield return new WaitForSeconds (0.8f);
		InputPlaceHolder.text = "認識失敗・";
		yield return new WaitForSeconds (0.8f);
		InputPlaceHolder.text = "認識失敗・・";
		yield return new WaitForSeconds (0.8f);
		InputPlaceHolder.text = "認識失敗・・・";
		yield return new WaitForSeconds (0.8f);
		InputPlaceHolder.text = speechPlaceHolder;
	}

	/// <summary>
	/// Shows a whole line at once: typing stops and the full text replaces the part typed so far.
	/// OnSpeakFinished is not called on this path.
	/// </summary>
	public void StopHitomiUtteranceDisplay(string utterance) {
		if(displayCoroutine != null) {
			StopCoroutine (displayCoroutine);
		}
		HitomiUtterance.text = utterance;
		IsHitomiUtteranceDisplaying = false;
	}

	/// <summary>
	/// 現在の発話を調整したい時に
	/// </summary>
	public void HitomiUtteranceClicked() {
		ManagerList.SoundManager.StopSpeak ();
	}

	/// <summary>
	/// Appends to whatever is shown; a typing coroutine that is still running keeps adding its
	/// characters after this text.
	/// </summary>
	public void AddHitomiUtterance(string utterance) {
		HitomiUtterance.text += utterance;
	}

	public void SetStateDisplay(string state) {
		StateText.text = state;
	}

	/// <summary>
	/// Takes a 0–100 percentage and sets a 0–1 slider value, so 75 gives 0.75.
	/// </summary>
	public void SetHPSlider(float value) {
		hp_slider.value = (value / 100f);
	}

	/// <summary>
	/// Divides by 100f, so an int such as 75 gives 0.75 rather than being truncated to 0.
	/// </summary>
	public void SetHPSlider(int value) {
		float setValue = value / 100f;
		hp_slider.value = (setValue);
	}

	public void SetMeterValue(int meter, float value) {
	}

	/// <summary>
	/// The three meters animate in parallel from their current fill to value/100 over 1.5 seconds;
	/// for example, fp 60 targets 0.6.
	/// </summary>
	public void SetMeterValues(float fp, float hp, float tp) {
		StartCoroutine (ChangeMeterValue (FoodMeter, FoodMeter.fillAmount, fp / 100, 1.5f));
		StartCoroutine (ChangeMeterValue (LifeMeter, LifeMeter.fillAmount, hp / 100, 1.5f));
		StartCoroutine (ChangeMeterValue (TouchMeter, TouchMeter.fillAmount, tp / 100, 1.5f));
	}

	/// <summary>
	/// Steps from `from` toward `to` every interval seconds, then sets `to` exactly so rounding
	/// never leaves the meter short.
	/// </summary>
	private IEnumerator ChangeMeterValue(Image meter, float from, float to, float duration) {
		float interval = 0.1f;
		// For example, 15 steps from 0.2 to 0.8 add 0.04 each. A duration under 0.1 gives 0 steps:
		// the float division gives infinity or NaN without throwing, the loop is skipped, and only
		// the final assignment runs.
		int step = (int)(duration / interval);
		float diff = (to - from) / step;
		for (int i = 0; i < step; ++i) {
			meter.fillAmount = from + diff * i;
			yield return new WaitForSeconds (interval);
		}
		meter.fillAmount = to;
	}
		
	/// <summary>
	/// 欲求度を連動させて上げる。
	/// </summary>
	/// <param name="meter">Meter.</param>
	/// <param name="value">Value to 0-&lt;&gt;100</param>
	public void SetMeterValueNotAnimation(int meter, float value) {
		// Any index other than 0, 1 or 2 is ignored; value is divided by 100, so 40 fills to 0.4.
		switch(meter) {
		case 0: // Food
			FoodMeter.fillAmount = value / 100;
			break;
		case 1: // Life
			// Setting the Life meter also resets the placeholder text to the default chat prompt,
			// in text input mode.
			LifeMeter.fillAmount = value / 100;
			if (ManagerList.UserManager.InputType == UserManager.TEXT_INPUT) {
				InputPlaceHolder.text = defaultPlaceHolder;
			}
			break;
		case 2: // Touch
			TouchMeter.fillAmount = value / 100;
			break;
		default:
			break;
		}
	}

	// --------------- Any Meter Process ---------------
	public void FoodMeterClicked() {
		Debug.Log("food meter is clicked");
		ManagerList.PopupManager.Popup(AlertTextList.GiveFood);
	}

	public void LifeMeterClicked() {
		Debug.Log("sleep meter is clicked");
		// Shows the Awake alert while the current behavior is Sleeping, and the Sleep alert in
		// every other state.
		if (ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Sleeping) {
			ManagerList.PopupManager.Popup(AlertTextList.Awake);
		} else {
			ManagerList.PopupManager.Popup(AlertTextList.Sleep);
		}
	}

	public void TouchMeterClicked() {
		Debug.Log ("touch meter is clicked");
	}

	public void SetNotification(bool active) {
	}

	//-------------------------- Notification Function---------------------------

	/// <summary>
	/// Notification settingボタンが押された時に呼ばれます．
	/// </summary>
	public void NotificationClicked() {
		Debug.Log ("notification is clicked");
		ManagerList.PopupManager.Popup (AlertTextList.Question);
	}

	/// <summary>
	/// Scaling BackGround to one shows the black screen; AnswerSendButtonClicked later scales it
	/// back to zero.
	/// </summary>
	public void StartQuestionnaire() {
		// 暗転
		ManagerList.PopupManager.Blackout();

		// ブラックスクリーン　ON
		GameObject.Find ("BackGround").transform.localScale =new Vector3 (1f, 1f, 1f);

		// ひとみが奥に行く
		StartCoroutine (enterCoroutine ());
	}

	/// <summary>
	/// Waits for the full length of the footstep clip before lifting the blackout, so the sound
	/// plays behind the dark screen.
	/// </summary>
	private IEnumerator enterCoroutine() {
		SoundEffectManager se = SoundEffectManager.Instance;
		se.Play (se.clipFootStep);
		yield return new WaitForSeconds (se.clipFootStep.length);

		// 明転
		ManagerList.PopupManager.FreeBlackout();

		//axismapを変更する
		AxisMap.SetJapaneseStyle();

		QuestionManager.Question question = ManagerList.QuestionManager.GetNewQuestion();
		string name = question.user_id;
		string content = question.content;

		// The spoken line is built from the question's user_id and content and queued with speech
		// type "Question"; the same string is kept for the answer form.
		string text = "こんにちは。私は" + name + "のひとみです。実は" + name + "さんは" + content;
		ManagerList.SoundManager.AddSpeech (text, "Question");
		currentQuestionText = text;
	}

	/// <summary>
	/// Clears Hitomi's bubble and copies currentQuestionText into the form's Question child. The
	/// form is shown by scaling it to one and is hidden again by AnswerSendButtonClicked.
	/// </summary>
	public void DisplayAnswerForm(string text) {
		HitomiUtterance.text = string.Empty;
		Text question = QuestionAnswer.transform.FindChild ("Question").gameObject.GetComponent<Text> ();
		question.text = currentQuestionText;

		QuestionAnswer.GetComponent<Animator> ().Play ("AnswerFormStart");
		QuestionAnswer.transform.localScale =new Vector3 (1f, 1f, 1f);
	}

	/// <summary>
	/// The answer goes out with the question_id from GetNewQuestion before OnAnsweredQuestion is
	/// called, then the form and BackGround are scaled to zero and the axis map goes back to
	/// gradation style.
	/// </summary>
	public void AnswerSendButtonClicked() {
		InputField inputField = QuestionAnswer.transform.FindChild ("AnswerInput").gameObject.GetComponent<InputField> ();

		string question_id = ManagerList.QuestionManager.GetNewQuestion().question_id;
		ManagerList.RalvaliaGateway.SendAnswer (question_id, inputField.text);

		ManagerList.QuestionManager.OnAnsweredQuestion ();
		SetNotification (false);

		QuestionAnswer.GetComponent<Animator> ().Play ("AnswerFormEnd");
		ManagerList.PopupManager.Flash();
		QuestionAnswer.transform.localScale =new Vector3 (0f, 0f, 0f);
		GameObject.Find("BackGround").transform.localScale =new Vector3 (0f, 0f, 0f);

		//axismapを変更する
		AxisMap.SetGradationStyle();
	}

	/// <summary>
	/// While _storyFlag is false, 5 and the Scenario scene name are passed to a diamond
	/// confirmation popup instead of loading the scene directly.
	/// </summary>
	public void StoryButtonClicked() {
		if (_storyFlag) {
			SceneManager.LoadScene ("Scenario");
		} else {
			ManagerList.PopupManager.PopupDiamondConfirm (5, "Scenario",AlertTextList.Story);
		}
	}

	// ダイアモンドの表示
	private void setDiamondNum() {
		diamondNum.text = _diamond.GetNum().ToString();
	}

	/// <summary>
	/// Must be started with StartCoroutine by the caller. Stops the BGM, waits 1 second, shows the
	/// flashback popup, waits 2 more seconds, then runs FlashBackManager's text coroutine on this
	/// object, so that text stops if this object is disabled.
	/// </summary>
	public IEnumerator StartFlashBack() {
		BGMManager.GetInstance().Stop();
		yield return new WaitForSeconds(1);
		ManagerList.PopupManager.PopupFlashBack ();
		yield return new WaitForSeconds(2);
		StartCoroutine(ManagerList.FlashBackManager.setFlashText("おや。。。。？"));
		yield return null;
	}

	public void SetStageMeter() {
		var storyManager = StoryManager.Instance;
		var level = storyManager._level;
		var currentScn = storyManager._scnNumber;
		var scnAmount = storyManager._scnAmount;
		// For example, scene 3 of 12 prints "3/12" and fills 0.25. A scene count of 0 gives
		// infinity or NaN from the float division instead of an exception.
		float progress = (float)currentScn / (float)scnAmount;
		StageText.text = "Stage." + level;
		ProgressText.text = currentScn + "/" + scnAmount;
		StageMeter.fillAmount = progress;
	}

	// Coroutine for avoiding opening frame
	IEnumerator loadSceneCoroutine() {
		// Unity holds progress at 0.9 while allowSceneActivation is false, so the loop waits for
		// 0.9, and StartGachaScene then lets the loaded scene activate.
		async = SceneManager.LoadSceneAsync ("Gatya");
		async.allowSceneActivation = false; 
		while (async.progress < 0.9f) {
			Debug.Log(async.progress * 100 + "%");
			yield return new WaitForSeconds (0f);
		}
		yield return async;
	}

	/// <summary>
	/// Needs async from loadSceneCoroutine; async is null until that coroutine has run.
	/// </summary>
	public void StartGachaScene() {
		async.allowSceneActivation = true;
	}

	private void SetTimeBackground() {
		DateTime dt = DateTime.Now;
		// The day sprite covers hours 7 through 17 local time; hours 6 and 18 already count as
		// night.
		if (dt.Hour > 6 && dt.Hour < 18) {
			SetBackground(DayTime);
		} else {
			SetBackground(Night);
		}
	}

	private void SetBackground(Sprite sprite) {
		SpriteRenderer bg = TimeBackground.GetComponent<SpriteRenderer>();
		bg.sprite = sprite;
	}

	public void onNoteButtonClicked(){
		ManagerList.RalvaliaGateway.GetNote();
	}

	public void onDiamondMeterClicked() {
		ManagerList.PopupManager.PopupDiamond();
	}

	public void onClothButtonClicked() {
		ManagerList.SceneTransManager.AddScene("shop");
	}

	public void onSkillButtonClicked() {
		ManagerList.SkillListManager.SetSkills();
		ManagerList.PopupManager.PopupSkillPanel();
	}

	public void onKeywordButtonClicked() {
		ShowMainMenus (false);
		ManagerList.SceneTransManager.AddScene ("Keyword");
		ManagerList.AnimationManager.MovePartsCommand (AxisMap.Body, -1, 0f, 0f, 100);
	}

	public void ShowMainMenus(bool active) {
		Header.SetActive (active);
		MenuButtons.SetActive (active);
	}

	public void PlayDiamondAnimation() {
	}

	/// <summary>
	/// ログインボーナス（ダイアモンド付A・B・Cセット）を
	/// 一日に一回配るかどうかを決める
	/// </summary>
	public bool CheckLogInBonus() {
		// The date is compared as a yyyyMMdd string against the saved login_date, which reads as
		// "0" when it was never saved.
		string day = DateTime.Now.ToString ("yyyyMMdd");
		string loginDate = PlayerPrefs.GetString ("login_date", "0");
		// Before 04:00 the date is not saved, so a later launch that day can still pass. Example:
		// a launch at 03:30 gives false, a launch at 09:00 gives true and saves the date, and
		// every later launch that day gives false.
		if (loginDate != day) {
			// 朝 4時以降でなかったらダイアモンドは出さない
			if (DateTime.Now.Hour >= 4) {
				Debug.Log ("log in bonus!!");
				PlayerPrefs.SetString ("login_date", day);
				return true;
			} else {
				return false;
			}
		} 
		return false;
	}

	public void ShareInSocial() {
		StartCoroutine(Share());
	}

	public IEnumerator Share() {
		// On mobile, CaptureScreenshot writes its file name under persistentDataPath, which is why
		// this path is built with the same "image.png".
		string imagePath = Application.persistentDataPath + "/image.png" ;
		yield return new WaitForSeconds (1);
		// The waits before and after the capture give the file time to be written before it is
		// shared along with the text and URL.
		Application.CaptureScreenshot ("image.png");
		yield return new WaitForEndOfFrame ();
		string text = "人工知能と一緒に暮らそう！ #わたしのAIひとみ";
		string URL = "https://www.maker.example/products/HitomiPLUS/install/";
		yield return new WaitForSeconds (1);
		SocialConnector.SocialConnector.Share (text, URL, imagePath);
	}

	public void onGachButtonClicked() {
		if (ManagerList.SceneTransManager == null) {
			Debug.Log ("null desuyo");
		}
		ManagerList.SceneTransManager.MoveScene ("Gatya");
	}

	public void onNewsButtonClicked() {
		// Only a non-null newsUrl opens the WebView scene; the url and "main" as parent are passed
		// through WebViewManager's static fields.
		if (newsUrl != null) {
			WebViewManager.url = newsUrl;
			WebViewManager.parent = "main";
			SceneManager.LoadScene ("WebView");
		}
	}

	/// <summary>
	/// Start and every sent line hide the news button; this call shows it again with a new url.
	/// </summary>
	public void SetNewsInfo(string url) {
		newsUrl = url;
		NewsButton.SetActive (true);
	}

	public void SetStateText(string text) {
		Debug.Log(text);
		TopStateText.gameObject.SetActive(true);

		TopStateText.text = text;
	}

	public void HideStateText() {
		TopStateText.gameObject.SetActive(false);
	}

	public void onSkillDebugButtonClicked() {
	}

	/// <summary>
	/// An empty result counts as a failed recognition; any other text ends the recognizing
	/// animation as a success and is sent as if it had been typed.
	/// </summary>
	public void EndSpeechRecognition (string result) {
		if (result.Equals (string.Empty)) {
			EndRecognizerMode (false);
		} else {
			EndRecognizerMode ();
			processInput (result);
		}
	}

	public void WrongiOSVersionAlert(string status) {
		ManagerList.PopupManager.PopupSimple (AlertTextList.WrongIosVersion);
	}

	public void SetSendButtonText(int type) {
		if (type == UserManager.TEXT_INPUT) {
			// Clearing the flag also ends a running dot animation the next time it wakes.
			isRecognizerTextDisplaying = false;
			SendButtonText.text = "送信";
			InputPlaceHolder.text = defaultPlaceHolder;
		} else {
			SendButtonText.text = "認識";
			InputPlaceHolder.text = speechPlaceHolder;
		}

	}

	/// <summary>
	/// Sends the result without touching the recognizer placeholder; empty text is dropped in
	/// processInput, and null makes it send the field's text instead.
	/// </summary>
	public void EndAndroidSpeechRecognition(string result) {
		processInput (result);
	}

	/// <summary>
	/// The label changes at once, and then the buttons shrink from last to first, one every 0.03
	/// seconds, so four buttons take about 0.12 seconds. isActionButtionsDisplayed is left to the
	/// caller.
	/// </summary>
	public IEnumerator HideActionButtons() {
		ActionMenuText.text = actionMenuOpen;
		for(int i = actionButtonList.Count-1; i >= 0 ; i-- ) {
			actionButtonList [i].transform.localScale = new Vector3 (0f, 0f, 0f);
			yield return new WaitForSeconds (0.03f);
		}
	}

	/// <summary>
	/// Opens the buttons in list order, one every 0.03 seconds. Setting the flag here means the
	/// next toggle hides them even when this coroutine was started directly.
	/// </summary>
	public IEnumerator ShowActionButtons() {
		// The flag is already set by ToggleActionButtons, which stops a hide still running.
		isActionButtionsDisplayed = true;
		ActionMenuText.text = actionMenuClose;
		for (int i = 0; i < actionButtonList.Count; i++) {
			actionButtonList [i].transform.localScale = new Vector3 (1f, 1f, 0f);
			yield return new WaitForSeconds (0.03f);
		}
	}

	/// <summary>
	/// Reaches the same end state as HideActionButtons, but within a single frame.
	/// </summary>
	private void ForceCloseActionButton() {
		ActionMenuText.text = actionMenuOpen;
		for (int i = 0; i < actionButtonList.Count; i++) {
			actionButtonList [i].transform.localScale = new Vector3 (0f, 0f, 0f);
		}
	}

	public void ToggleActionButtons() {
		// The show or hide still running stops, so the buttons follow the label.
		if (actionButtonsCoroutine != null) StopCoroutine (actionButtonsCoroutine);
		// The flag flips before the coroutine starts, so a quick second tap reverses direction
		// mid-animation. For example, after two of the four buttons have appeared, the show stops
		// and the hide shrinks all four from the end.
		if (isActionButtionsDisplayed) {
			isActionButtionsDisplayed = false;
			actionButtonsCoroutine = StartCoroutine (HideActionButtons ());
		} else {
			isActionButtionsDisplayed = true;
			actionButtonsCoroutine = StartCoroutine (ShowActionButtons ());
		}
	}

	public void onShareButtonClicked() {
		ManagerList.PopupManager.Popup (AlertTextList.TakePicture);
	}

	// -------------- Animation Functions -------------
	public void PlayNotificationAnimation() {
		// Enlarges the notification button to 1.5 times its size; StopNotificationAnimation sets
		// it back to 1.
		NotificationButton.transform.localScale = new Vector3 (1.5f, 1.5f, 0);
	}

	public void StopNotificationAnimation() {
		NotificationButton.transform.localScale = new Vector3 (1f, 1f, 0);
	}

    public void onHpMeterClicked() {
        ManagerList.PopupManager.PopupThree(AlertTextList.RecoverHp);
    }

    public void SetHpMeterText(string text) {
        HpMeterText.text = text;
    }

    /// <summary>
    /// Takes a 0–1 fill directly, unlike SetMeterValueNotAnimation, which divides by 100.
    /// </summary>
    public void SetHpMeterValue(float value) {
        HpMeter.fillAmount = value;
    }

    public void SetHpRecoveryTime(string text) {
        HpRecoveryTimeText.text = text;
    }

    /// <summary>
    /// This overload only shows or hides the recovery time text; the string overload sets its
    /// content.
    /// </summary>
    public void SetHpRecoveryTime(bool active) {
        HpRecoveryTimeText.gameObject.SetActive(active);
    }
}


/// <summary>
/// Extension methods that pick dictionary entries at random using UnityEngine.Random and Guid
/// ordering.
/// </summary>
public static class DictionaryUtil {
	public static KeyValuePair<TKey, TValue> ElementAtRandom<TKey, TValue>(this Dictionary<TKey, TValue> self) {
		// Random.Range with int arguments excludes the maximum, so the index runs from 0 to
		// Count-1. An empty dictionary makes ElementAt(0) throw ArgumentOutOfRangeException.
		return self.ElementAt (UnityEngine.Random.Range (0, self.Count));
	}

	/// <summary>
	/// ランダムにすべての要素を並び変えます。
	/// </summary>
	/// <returns>シャッフルされた辞書のKeyValuePairのList.</returns>
	/// <param name="self">辞書型.</param>
	/// <typeparam name="TKey">キーの型</typeparam>
	/// <typeparam name="TValue">値の型</typeparam>
	public static List<KeyValuePair<TKey, TValue>> ElementsAtRandom<TKey, TValue>(this Dictionary<TKey, TValue> self) {
		// Copies the pairs into a new list, then orders them by one fresh Guid per element to get
		// a random order. The dictionary is not changed, and an empty one gives an empty list.
		List<KeyValuePair<TKey, TValue>> dic = new List<KeyValuePair<TKey,TValue>> (self);
		List<KeyValuePair<TKey,TValue>> resultDic = dic.OrderBy (i => Guid.NewGuid ()).ToList ();
		return resultDic;
	}
}
