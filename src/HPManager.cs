/*
 * Manages Hitomi's stamina (HP) as one object kept across scenes; Awake destroys any later copy
 * and loads HP, max HP and the partial recovery timer from PlayerPrefs. While the game runs,
 * Update adds one point per recoveryTime seconds and shows a countdown on the Main scene. On pause
 * or quit the wall-clock time and HP are saved, and on resume or Start setRecovery grants points
 * for the minutes away. Talk and ExecuteSkill spend HP and move Hitomi between Awake, Sleepy and
 * Sleeping, and SetMeter wakes her once HP rises past wakeupHP. Every HP assignment caps at maxHP,
 * saves and refreshes the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class HPManager : MonoBehaviour {

	private const string hpKey = "hp";
	private const string maxHpKey = "maxHp";
	private const string timeOnPauseKey = "timeOnPause";
	private const string elapsedTimeKey = "elapsed_time";

	int currentHP, maxHP;
	/// <summary>
	/// minHP 5 is the floor after spending, below tiredHP 10 Hitomi turns sleepy, and above
	/// wakeupHP 20 SetMeter wakes her.
	/// </summary>
	int hpDefault = 100, maxDefult = 100, talkCost = 1, skillCost = 10, minHP = 5, tiredHP = 10, wakeupHP = 20;
	bool isRunning = true;
	int addHp = 10;
	int recoverHpPrice = 1, addHpPrice = 3;
	/// <summary>
	/// Offline recovery rate: 10 minutes away gives 10 * 0.5 = 5 points.
	/// </summary>
	float recoveryPerMinute = 0.5f;
	/// <summary>
	/// Period of the running-recovery coroutine; each tick adds (int)(0.5 * 240 / 60) = 2 points.
	/// </summary>
	float hpRecoveryLatencyWhileRunning = 240f;

	Image LifeMeter;
	Text HpMeterText;
	DiamondManager _diamond;

	string sleepText = "ひとみは疲れて眠っているようです...";
	string tiredText = "どうやらひとみは眠そうです...";

	public bool IsSleepy { get; private set; }
	public bool isSleeping;

	public SleepingState sleepingState { get; private set; }
	public enum SleepingState {
		Sleeping,
		Sleepy,
		Awake,
	}

	BGMManager bgm;
	LocalScenarioManager lsm;

	void Awake(){
		// A manager whose object name is already registered is a duplicate; returning right after
		// Destroy stops it from replacing ManagerList.HPManager.
		if (DontDestroyManager.IsExist (gameObject.name)) {
			Debug.Log ("is exist hp manager");
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		DontDestroyManager.AddDontDestroyObject(gameObject);
		Debug.Log ("hp manager");
		ManagerList.HPManager = this;
		IsSleepy = false;
		sleepingState = SleepingState.Awake;
		Initialize ();
	}

	// Use this for initialization
	void Start () {
		bgm = BGMManager.Instance;
		lsm = LocalScenarioManager.Instance;
		setRecovery ();
	}

	const int maxHpLimit = 1000;
	/// <summary>
	/// 120 seconds of play per recovered point.
	/// </summary>
	float recoveryTime = 2*60;

	float elapsedTime;
	/// <summary>
	/// Whole second last shown, so the countdown text is rebuilt once a second rather than every
	/// frame.
	/// </summary>
	int elapsedSeconds;

	void Update () {
		updateRecoveryTime ();
	}

	void updateRecoveryTime(){

		// 回復が必要の場合のみ計測する
		if (HP == maxHP)	return;

		// With time scale at zero, the timer does not advance.
		if (Time.timeScale > 0)
		{
			elapsedTime += Time.deltaTime;

			// 可回复状态时, 开始计时
			if(elapsedTime >= recoveryTime){
				HP++;
				elapsedTime = elapsedTime - recoveryTime;
			}
			// 计时改变时, 刷新画面
			if (elapsedSeconds != (int)elapsedTime &&
				ManagerList.SceneTransManager.GetActiveScene() == SceneTransManager.SceneName.Main) {

				var remain = recoveryTime - elapsedTime;
				// Example: elapsedTime 45.3 gives remain 74.7, truncated to 74, shown as "01:14".
				var remainMinute = (int)remain / 60;
				var remainSecond = (int)remain - remainMinute * 60;
				string format = remainMinute.ToString("D2") + ":" + remainSecond.ToString("D2");
				ManagerList.UIManager.SetHpRecoveryTime(format);
			}
			elapsedSeconds = (int)elapsedTime;
		}
	}

	void OnActiveSceneChanged(UnityEngine.SceneManagement.Scene i_preChangedScene, UnityEngine.SceneManagement.Scene i_postChangedScene) 
	{ 
		Debug.LogFormat("OnActiveSceneChanged() preChangedScene:{0} postChangedScene:{1}", i_preChangedScene.name, i_postChangedScene.name); 

		// Main シーン時の処理
		if (i_postChangedScene.name.Equals("Main")) 
		{ 
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		// isRunning false stops the running-recovery coroutine from adding points while paused.
		// The timestamp saved here is what setRecovery measures from.
		// The timestamp is set before saveHpValue saves, as the app may be ended in the background.
		if (pauseStatus) {
			isRunning = false;
			saveTimeOnPause();
			saveHpValue ();
		} else {
			isRunning = true;
			setRecovery();
		}
	}

	/// <summary>
	/// On quit, HP is saved before the timestamp, and both are persisted for the next launch.
	/// </summary>
	void OnApplicationQuit() {
		isRunning = false;
		saveHpValue();
		saveTimeOnPause ();
	}

	void Initialize(){
		// With no saved values, HP and max HP both start at 100.
		currentHP = PlayerPrefs.GetInt(hpKey, hpDefault);
		Debug.Log ("current hp : " + currentHP);
		maxHP = PlayerPrefs.GetInt (maxHpKey, maxDefult);
		// The saved partial timer is restored, so progress toward the next point survives a
		// restart.
		elapsedTime = PlayerPrefs.GetFloat(elapsedTimeKey, 0);
	}

	public void SetMeter(){
		var scene = ManagerList.SceneTransManager.GetActiveScene ();
		if (scene != SceneTransManager.SceneName.Main)	return;

		setHpMeterText ();
		setMeterValue (GetRatio ());

		// Waking happens only above wakeupHP; a Sleeping behaviour is returned to stand-by, and a
		// Sleepy Hitomi state is cleared.
		if (currentHP > wakeupHP) {
			if (ManagerList.BehaviorManager.CheckCurrentState (BehaviorManager.Sleeping)) {
				isSleeping = false;
				ManagerList.BehaviorManager.SetStandBy ();
				ManagerList.UIManager.HideStateText ();
				ManagerList.BehaviorManager.Say ("起きたーーーーーー！！！", "IntonedVoice");
				if (currentHP > tiredHP) {
					TransitSleepingState (SleepingState.Awake);
				} else {
					TransitSleepingState (SleepingState.Sleepy);
				}
			} else if (ManagerList.HitomiManager.HitomiState == HitomiManager.Sleepy) {
				isSleeping = false;
				IsSleepy = false;
				ManagerList.HitomiManager.SetState (HitomiManager.Standby);
				ManagerList.UIManager.HideStateText ();
				TransitSleepingState (SleepingState.Awake);
			}
		}
	}

	void TransitSleepingState(SleepingState nextState) {
		Debug.LogWarning ("current: " + sleepingState.ToString ());
		Debug.LogWarning ("next: " + nextState.ToString ());
		// Repeating the current state does nothing, so BGM callbacks fire only on a real change.
		if (sleepingState == nextState) {
			return;
		}
		var prevState = sleepingState;
		sleepingState = nextState;
		switch (nextState) {
		case SleepingState.Sleeping:
			bgm.OnSleeped ();
			switch(prevState){
			case SleepingState.Sleepy:
				break;
			case SleepingState.Awake:
				break;
			}
			break;
		case SleepingState.Sleepy:
			bgm.OnBecameSleepy ();
			switch(prevState){
			case SleepingState.Sleeping:
				// Leaving Sleeping resumes a paused scenario, both here and in the Awake branch
				// below.
				if (LocalScenarioManager.Instance.IsPausing())
				{
					LocalScenarioManager.Instance.Resume();
				}
				break;
			case SleepingState.Awake:
				break;
			}
			break;
		case SleepingState.Awake:
			bgm.OnAwoke ();
			switch(prevState){
			case SleepingState.Sleeping:
				if (LocalScenarioManager.Instance.IsPausing())
				{
					LocalScenarioManager.Instance.Resume();
				}
				break;
			case SleepingState.Sleepy:
				break;
			case SleepingState.Awake:
				break;
			}
			break;
		}
	}

	IEnumerator showPopup(){
		yield return new WaitForSeconds (3);
		ManagerList.PopupManager.Popup (AlertTextList.AdsRecovery);
	}

	float GetRatio(){
		// Fraction for the meter, e.g. 45 of 100 gives 0.45.
		return (float)currentHP / (float)maxHP;
	}

	public void Talk(int TalkCost = 0){
		// A cost of 0 means "use talkCost", so a zero-cost talk cannot be asked for.
		if (TalkCost == 0)	TalkCost = talkCost;
		HP = HP - TalkCost;
		isSleeping = false;
		// Example: HP 7 minus skill cost 10 gives -3, which is below 5, so HP becomes 5 and Hitomi
		// falls asleep unless she is already sleeping.
		if (currentHP < minHP) {
			// hp 0
			HP = minHP; // トークでHPは0にはならないように
			if (ManagerList.BehaviorManager.CurrentBehavior != BehaviorManager.Sleeping) {
				isSleeping = true;
				ManagerList.BehaviorManager.Sleep (true);
				ManagerList.UIManager.SetStateText (sleepText);
				TransitSleepingState (SleepingState.Sleeping);
			}
		} else if (currentHP < tiredHP) {
			// hp low
			if (!IsSleepy) {
				ManagerList.BehaviorManager.Sleepy ();
				ManagerList.UIManager.SetStateText (tiredText);
				IsSleepy = true;
				TransitSleepingState (SleepingState.Sleepy);
			}
		} else {
			// hp full
			IsSleepy = false;
		}
		saveHpValue ();
	}

	public int HP {
		get{ return currentHP; }
		set{ 
			// Only the upper bound is applied here; Talk applies its own floor of minHP.
			if (value > maxHP) {
				currentHP = maxHP;
			} else {
				currentHP = value;
			}
			saveHpValue (); 
			SetMeter ();
			if (ManagerList.SceneTransManager.GetActiveScene () == SceneTransManager.SceneName.Main) {
				// 回复时间提示
				if (currentHP == maxHP) {
					ManagerList.UIManager.SetHpRecoveryTime (false);
					elapsedTime = 0;
				}
				// 没有满时,显示剩余时间
				else {
					ManagerList.UIManager.SetHpRecoveryTime (true);
				}
			}
		}
	}

	public void ExecuteSkill(){
		Talk (skillCost);
	}

	public bool WillSleepExecutingSkill () {
		// Tells whether a skill would hit the floor, e.g. HP 14 gives 4 < 5, so true.
		return HP - skillCost < minHP;
	}

	void setHpMeterText(){
		ManagerList.UIManager.SetHpMeterText (currentHP.ToString () + "/" + maxHP.ToString ());
	}
	void setMeterValue(float value){
		ManagerList.UIManager.SetHpMeterValue (value);
	}
	void saveHpValue(){
		PlayerPrefs.SetInt (hpKey, currentHP);
		PlayerPrefs.SetInt (maxHpKey, maxHP);
		// Save writes the preferences out at once rather than waiting for the application to exit.
		PlayerPrefs.Save ();
	}

	public void setRecovery(){
		int recoverValue = getRecoveryValue ();
		HP = HP + recoverValue;
	}

	int getRecoveryValue(){
		TimeSpan ts = GetGapTimeSincePause ();
		// TotalMinutes keeps the fraction: 7.5 minutes away gives (int)3.75 = 3 points.
		double dm = ts.TotalMinutes;
		// Seconds is only the seconds part of the span (0–59); 7 minutes 30 seconds adds 30.
		elapsedTime += ts.Seconds;
		return (int)(dm * recoveryPerMinute);
	}

	public TimeSpan GetGapTimeSincePause(){
		// Local time is used both here and when the pause time is saved.
		DateTime now = DateTime.Now;
		DateTime prev = getTimeOnPause ();
		return (now - prev);
	}

	void saveTimeOnPause(){
		// ToBinary keeps the DateTime kind; it is stored as a string because PlayerPrefs has no
		// 64-bit integer type.
		PlayerPrefs.SetString (timeOnPauseKey, System.DateTime.Now.ToBinary().ToString());
		PlayerPrefs.SetFloat (elapsedTimeKey, elapsedTime);
	}

	DateTime getTimeOnPause(){
		// With nothing saved, the fallback is the current time, so the gap is about zero and no
		// offline points are granted.
		return System.DateTime.FromBinary(System.Convert.ToInt64(PlayerPrefs.GetString(timeOnPauseKey, System.DateTime.Now.ToBinary().ToString())));
	}

	IEnumerator HpRecoveryWhileRunning(){
		for(;;){
			yield return new WaitForSeconds (hpRecoveryLatencyWhileRunning);
			// While paused, the tick adds nothing.
			if (isRunning) {
				HP = HP + (int)(recoveryPerMinute * (hpRecoveryLatencyWhileRunning / 60));
			}
		}
	}

	public void ConfirmRecoverHp () {
		if (currentHP == maxHP) {
			ManagerList.PopupManager.Popup ("ひとみのスタミナは最大です！");
			return;
		}
		_diamond = DiamondManager.Instance;
		Debug.Log (_diamond._currentFreeNum);
		// Without enough diamonds, the purchase prompt is shown instead of the recovery prompt.
		if (!_diamond.CheckDiamondNumForBuy (recoverHpPrice))
			ManagerList.PopupManager.PopupDiamondConfirm (recoverHpPrice, null, AlertTextList.BuyDiamond);
		else
			ManagerList.PopupManager.PopupDiamondConfirm (recoverHpPrice, null, AlertTextList.RecoverHp);
	}

	public void ConfirmExtendHpMax () {
		// At or above the 1000 limit, the player is offered a refill instead.
		if (maxHP >= maxHpLimit) {
			ConfirmRecoverHp ();
			return;
		}
		_diamond = DiamondManager.Instance;
		Debug.Log (_diamond._currentFreeNum);
		if (!_diamond.CheckDiamondNumForBuy (addHpPrice))
			ManagerList.PopupManager.PopupDiamondConfirm (addHpPrice, null, AlertTextList.BuyDiamond);
		else
			ManagerList.PopupManager.PopupDiamondConfirm (addHpPrice, null, AlertTextList.AddHp);
	}

	public void PrepareForRecoverHP () {
		// The price is taken before HP is refilled.
		DiamondManager.Instance.Decrement(recoverHpPrice, false);
		RecoverHP ();
	}

	public void RecoverHP () {
		HP = maxHP;
		saveHpValue ();
	}

	public void PrepareForAddHP () {
		ManagerList.PopupManager.PopupDisablePanel ();
		// This only sends maxHP + addHp to the gateway; maxHP itself changes in AddHP or
		// ForceSetMaxHp.
		ManagerList.RalvaliaGateway.SendMaxHp (maxHP + addHp);
	}

	public void AddHP () {
		maxHP = maxHP + addHp;
		HP = maxHP;
		saveHpValue ();
	}

	public void ForceSetMaxHp (int max_hp) {
		maxHP = max_hp;
		// HP is set after the new max, so the setter's cap uses that new max.
		HP = maxHP;
		saveHpValue ();
	}

	public int GetMaxHp () {
		return maxHP;
	}
}
