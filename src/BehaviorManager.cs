/*
 * Drives the character's behavior state and speech. CurrentBehavior holds one of the int codes
 * below. Most actions are queued through waitForBehavior, which polls the shared IsBehaviorRunning
 * flag every 0.1 s, claims it, then runs the action. Hungry, Sleep and SetStandBy clear the flag
 * at the end of their action; the other queued actions leave it set, so the next queued action
 * waits until something clears it. Talk routes user input to a pending riddle, a running scenario,
 * keyword teaching or the gateway. Say cuts long text into chunks queued on SoundManager, and
 * Update measures idle time and reports it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using Debug = UnityEngine.Debug;

public class BehaviorManager : MonoBehaviour {

	public bool isMovingWhileSpeaking = true;

    public bool IsBehaviorRunning { get; set; }
    public bool IsGesturePlaying { get; set; }

    // State
    public const int Nothing = 0;
    public const int Speaking = 1;
    public const int Sleeping = 2;
    public const int Listening = 3;
    public const int Thinking = 4;
    public const int Laughing = 5;
    public const int Eating = 6;
    public const int Slipping = 7;
    public const int PlayingGesture = 8;
    public const int Touched = 9;

    /// <summary>
    /// Indexed by the behavior codes above, so its order must match them. Update looks up
    /// CurrentBehavior here every frame, and a code outside 0 to 9 would throw there.
    /// </summary>
    public static string[] BehaviorName = { "Nothing", "Speaking", "Sleeping", "Listening", "Thinking", "Laughing", "Eating", "Slipping", "Gesture", "Touched" };

    int currentBehavior;
	public int CurrentBehavior{
		get
		{
			return currentBehavior;
		}
		// Setting the behavior keeps the static IsSleeping in step. Because it is static it
		// outlives this component across scene loads, and DesireManager.Start reads it to restore
		// sleep.
		set
		{
			currentBehavior = value;
			if (value == Sleeping)
				IsSleeping = true;
			else
				IsSleeping = false;
		}	
	}
    public static bool IsSleeping { get; private set; }
    public static bool IsSlipping { get; set; }

    LocalScenarioManager lsm;

	string awakeUtter = "起きたーー！！";
	string sleepUtter = string.Empty;
    System.Random rand = new System.Random();
	string riddleAnswer; 

	/// <summary>
	/// Maximum number of characters per queued speech chunk in Say.
	/// </summary>
	const int oneSpeechThreshold = 70;

	float TimeElapsed;
	/// <summary>
	/// Seconds of uninterrupted idle time before Update sends a free notice.
	/// </summary>
	float FreeThreshold = 60;

    void Start()
    {
        lsm = LocalScenarioManager.GetInstance();
    }

    void Awake()
	{
        ManagerList.BehaviorManager = this;
        IsBehaviorRunning = false;
        IsGesturePlaying = false;
        IsSlipping = false;
	}

	/// <summary>
	/// Idle time grows only while the behavior is Nothing and no popup, scenario, shop or keyword
	/// setting is active; any of these resets it to zero. At 60 s in the Main scene it calls
	/// SendFree and restarts. In another scene the timer keeps growing, so the notice fires on the
	/// first qualifying frame after that.
	/// </summary>
	void Update()
	{
        ManagerList.UIManager.SetStateDisplay(BehaviorName[CurrentBehavior]);

		if (currentBehavior == Nothing)
			TimeElapsed += Time.deltaTime;
		else
		{
			TimeElapsed = 0;
			return;
		}
		
		if (ManagerList.PopupManager.IsDisplayed)
		{
			TimeElapsed = 0;
			return;
		}

		if (ManagerList.LocalScenarioManager.IsRunning())
		{
			TimeElapsed = 0;
			return;
		}

		if (ShopItemManager.IsActive)
		{
			TimeElapsed = 0;
			return;	
		}

		if (KeywordSetting.IsActive)
		{
			TimeElapsed = 0;
			return;	
		}


		if(TimeElapsed >= FreeThreshold && currentBehavior != Sleeping)
		{
			if (SceneManager.GetActiveScene().name == "Main" && !ManagerList.PopupManager.IsDisplayed && !lsm.IsRunning())
			{
                ManagerList.RalvaliaGateway.SendFree();
				TimeElapsed = 0;
			}
		}
	}

    /// <summary>
    /// Several calls can wait at once. Coroutines resume one at a time on the main thread, so the
    /// first to see the flag false claims it before any other can.
    /// </summary>
    IEnumerator waitForBehavior(System.Action action)
    {
        while (IsBehaviorRunning)
        {
            UnityEngine.Debug.Log("waiting for behavior");
            yield return new WaitForSeconds(0.1f);
        }
        IsBehaviorRunning = true;

        action();
    }

	public void CancelBehavior()
	{
		ManagerList.SoundManager.StopSpeak();
		ManagerList.SoundManager.StopSound();
	}

	// from Scenario
	public void Talk(string utterance)
	{
		// Input is dropped when empty or while either sleeping flag is set, before it is logged.
		if (utterance.Equals(string.Empty))
			return;
		
		if (CurrentBehavior == Sleeping)
			return;

		if(ManagerList.HPManager.isSleeping)
			return;

		ManagerList.DialogManager.AddSpeechLog(ManagerList.UserManager.UserName, utterance);

        // A pending riddle takes priority, so an answer is judged even while a scenario is
        // running.
        if (riddleAnswer != null)
        {
            checkAnswer(utterance);
            return;
        }

        if (ManagerList.LocalScenarioManager.IsRunning())
        {
            UnityEngine.Debug.Log("scenario is running");
            ManagerList.LocalScenarioManager.Next(utterance);
            return;
        }

        if (KeywordSetting.IsActive)
		{
			ManagerList.KeywordSetting.Teach(utterance);
			// Keyword teaching replies at once through Say instead of waiting for the behavior
			// queue.
			Say("へー、"+ManagerList.KeywordSetting.CurrentKeyword+"って"+utterance+"なんだね！");
			Say("教えてくれてありがとう");
			return;
		}

        // Everything else waits its turn, and the gateway only receives the text when no user
        // keyword matched it.
        StartCoroutine(waitForBehavior(() =>
        {
            if (!UserKeywordList.CheckUserKeyword(utterance))
            {
                Debug.Log("Delay call");
                ManagerList.RalvaliaGateway.Talk(utterance);
            }
        }));
    }

    // 喋る
    // from Book, Event

    public void Say(string utterance, string type = "")
    {

        // Nothing is queued while HPManager reports sleeping.
        if(!ManagerList.HPManager.isSleeping){
            // Sleepy speaks with a lower pitch and rate (0.9); -1 values leave the default.
            if (ManagerList.HitomiManager.HitomiState == HitomiManager.Sleepy)
            {
                Say(utterance, type, 0.9f, -1.0f, 0.9f, -1.0f);
                return;
            }
            Say(utterance, type,-1.0f, -1.0f, -1.0f, -1.0f);

        }
    }

	/// <summary>
	/// isNegoto lets sleep talk through while CurrentBehavior is Sleeping, but HPManager's sleeping
	/// flag still blocks everything.
	/// </summary>
	public void Say(string utterance, string type, float pitch, float range, float rate, float volume, bool isNegoto = false)
	{
        if(!ManagerList.HPManager.isSleeping){
            if (CurrentBehavior == Sleeping && !isNegoto)
            {
                return;
            }
            
            // 一文70文字以内になるように分割する
            if (utterance.Length > oneSpeechThreshold)
            {
                // Pieces are appended until the next one would push the chunk past 70 characters,
                // then the chunk is sent. For pieces of 40, 40 and 20 characters, the chunks are
                // 40 and 60. A single piece longer than 70 is not cut further.
                string str = string.Empty;
                foreach (string s in SplitMultiSeparator(utterance))
                {
                    if ((str + s).Length > oneSpeechThreshold)
                    {
                        ManagerList.SoundManager.AddSpeech(str, type, pitch, range, rate, volume);

                        str = string.Empty;
                    }
                    str += s;
                }
                if (!str.Equals(string.Empty))
                {
                    ManagerList.SoundManager.AddSpeech(str, type, pitch, range, rate, volume);
                }
            }
            else
            {
                ManagerList.SoundManager.AddSpeech(utterance, type, pitch, range, rate, volume);
            }
        }
	}

	//句点毎にstringを分割する
	List<string> SplitMultiSeparator(string text)
	{
		// Each separator is one character long, so a piece runs from just after one separator up
		// to and including the next.
		string[] separators = { "。", "!", "！", "?", "？" };
		int currentSearchPos = 0;
		List<int> separatorPos = new List<int>();
		// -1 acts as a virtual separator before the text, so the first piece starts at index 0.
		separatorPos.Add(-1);
		List<string> ret = new List<string>();

		foreach (string sep in separators)
		{
			currentSearchPos = 0;
			while (currentSearchPos + sep.Length < text.Length)
			{
				int i = text.IndexOf(sep, currentSearchPos);
				if (i == -1)
					break;

				separatorPos.Add(i);
				currentSearchPos = i + sep.Length;
			}
		}
		if (separatorPos.Count == 1)
		{
			ret.Add(text);
		}
		else
		{
			// Positions are collected one separator kind at a time, so sorting restores text
			// order. For "ab。cd！ef" the list is -1, 2, 5, giving "ab。", "cd！" and then the tail
			// "ef".
			separatorPos.Sort();

			for (int i = 0; i < separatorPos.Count - 1; i++)
				ret.Add(text.Substring(separatorPos[i] + 1, separatorPos[i + 1] - separatorPos[i]));

			// Text after the last separator forms a final piece; nothing is added when the text
			// ends on a separator.
			if (separatorPos[separatorPos.Count - 1] != text.Length - 1)
				ret.Add(text.Substring(separatorPos[separatorPos.Count - 1] + 1));
		}
		return ret;
	}

	public void Negoto()
	{
        Debug.LogWarning("Deplecated ... This method is not confirmed safety");

		if (CurrentBehavior != Sleeping)
		{
			Debug.LogWarning("hitomi is not sleeping");
			return;
		}
		
		// idle time
		int idleNum = rand.Next(3);
		switch (idleNum)
		{
			case 0:
                // This line passes 0 for pitch, range, rate and volume, unlike the -1 defaults
                // used elsewhere.
                Say("Zzzz.. ", string.Empty, 0f, 0f, 0f, 0f, true);
				break;
			case 1:
                Say("んーー... ", string.Empty, 0.9f, -1f, 0.9f, 0.3f, true);
				break;
			case 2:
                Say("ふわあああ... ", string.Empty, 0.9f, -1f, 0.9f, 0.3f, true);
				break;
			default:
				Debug.LogError("Unexpected Value: " +idleNum);
				break;
		}
	}

	public void Laugh()
	{		
		if (CurrentBehavior == Sleeping)
			return;	

		StartCoroutine(waitForBehavior(() =>
		{
			// Setting Laughing stops Update's idle timer; then the laughter clip plays and the
			// device vibrates.
			CurrentBehavior = Laughing;
			SoundEffectManager sem = SoundEffectManager.Instance;
			sem.Play (sem.clipLaughter);
			Handheld.Vibrate();
		}));
	}

	public void Listen()
	{
		// The action only logs, so this just claims the busy flag once it is free.
		StartCoroutine(waitForBehavior(() =>
		{
			Debug.Log("Delay call");
		}));
	}

	// from Hunger
	public void Sleepy()
	{	
		if (CurrentBehavior == Sleeping)
			return;

		StartCoroutine(waitForBehavior(() => {
			// Checked again because the behavior may have become Sleeping while this action
			// waited. The line goes straight to SoundManager, bypassing Say's checks and chunking.
			if (ManagerList.BehaviorManager.CurrentBehavior == Sleeping)
				return;
			ManagerList.HitomiManager.SetState(HitomiManager.Sleepy);
			ManagerList.SoundManager.AddSpeech("眠いよ。。。", string.Empty);
		}));
	}

	// from Hunger
	public void Hungry(bool isOn)
	{
		if (CurrentBehavior == Sleeping)
			return;	

		StartCoroutine(waitForBehavior(() => {
			if (isOn) 
			{
				ManagerList.HitomiManager.SetState(HitomiManager.Hungry);
				Say("お腹すいたー");
			}
			else
				ManagerList.HitomiManager.SetState(HitomiManager.Standby);

			// Either way the animation follows isOn and the busy flag is cleared, letting the next
			// queued action run.
			ManagerList.AnimationManager.Hungry(isOn);
			IsBehaviorRunning = false;
		}));
	}

	public void Sleep(bool isOn)
	{
		StartCoroutine(waitForBehavior(() => {
			ManagerList.HitomiManager.SetState(HitomiManager.Standby);
			if (isOn)
			{
				// Queued speech is stopped before entering Sleeping so talking does not carry into
				// sleep. The gateway gets state 1 for asleep and 0 for awake.
				ManagerList.SoundManager.StopSpeak();
				CurrentBehavior = Sleeping;
				ManagerList.AnimationManager.Sleep(true, true);
				ManagerList.UIManager.SetHitomiUtterance(sleepUtter);
                Debug.Log(sleepUtter);
                ManagerList.RalvaliaGateway.SendChangeState(1);
			}
			else
			{
				ManagerList.HitomiManager.SetState(HitomiManager.Standby);
				CurrentBehavior = Nothing;
				ManagerList.AnimationManager.Sleep(false, true);
				ManagerList.SoundManager.AddSpeech(awakeUtter, "awake");
                
                ManagerList.RalvaliaGateway.SendChangeState(0);
			}
			IsBehaviorRunning = false;
		}));
	}

    /// <summary>
    /// Applies the sleeping state at once without queuing or notifying the gateway.
    /// DesireManager.Start calls it after a scene load when IsSleeping is still set.
    /// </summary>
    public void SetSleepBehavior()
    {
        Debug.Log("set sleep behavito");
        ManagerList.HitomiManager.SetState(HitomiManager.Standby);
        CurrentBehavior = Sleeping;
        ManagerList.AnimationManager.Sleep(true, false);
		ManagerList.UIManager.SetHitomiUtterance("Zzz...");
    }

	// 未使用
	public void Eat()
	{
		if (CurrentBehavior == Sleeping)
			return;
		
		StartCoroutine(waitForBehavior(() => {
			ManagerList.AnimationManager.StartEatingAnimation();
		}));
	}

	public void PlayGesture(string gestureName)
	{
		if (CurrentBehavior == Sleeping)
			return;	

		StartCoroutine(waitForBehavior(() => {
			// Axes are reset before the forced animation; IsGesturePlaying is set here and not
			// cleared in this class.
			ManagerList.AnimationManager.InitializeAxes();
			CurrentBehavior = PlayingGesture;
            IsGesturePlaying = true;
			ManagerList.AnimationManager.PlayAnimationForce(gestureName);
		}));
	}

	public void PlayGestureAndVoice(string gestureName, string utterance)
	{
		Debug.Log("PlayGestureAndVoice");
		if (CurrentBehavior == Sleeping)
			return;	
		// The speech is queued immediately, but SoundManager.Say is only called inside the queued
		// action after the gesture starts. A null gestureName gives voice only.
		ManagerList.SoundManager.AddSpeech(utterance, string.Empty);
		StartCoroutine(waitForBehavior(() => {
			ManagerList.AnimationManager.InitializeAxes();
			CurrentBehavior = PlayingGesture;
            IsGesturePlaying = true;
			if (gestureName != null)
				ManagerList.AnimationManager.PlayAnimationForce(gestureName);
			ManagerList.SoundManager.Say();
		}));
	}

	// from Scenario Only
	public void AskRiddle(string riddle, string answer)
	{
		Say("なぞなぞ！"+ riddle);
		// Stored after asking, so the user's next Talk input goes to checkAnswer.
		riddleAnswer = answer;
	}

	private void checkAnswer(string answer)
	{
		// A reply counts as correct when it contains the answer, so with answer "apple" the reply
		// "an apple" passes. The answer is cleared either way, so only one reply is judged.
		if (answer.Contains(riddleAnswer))
		{
			Say("正解だよ！すごい！");
		}
		else
		{
			Say("残念！正解は、" +riddleAnswer + "だよ！");
		}

		riddleAnswer = null;
	}

	public bool CheckCurrentState(int state)
	{
		if (currentBehavior == state)
			return true;
		else
			return false;
	}

    public void SetStandBy()
    {
        // Standby is applied, the behavior returns to Nothing, the wake animation runs and the
        // gateway is told state 0, all before the busy flag is released.
        StartCoroutine(waitForBehavior(() => {
            ManagerList.HitomiManager.SetState(HitomiManager.Standby);
            ManagerList.HitomiManager.SetState(HitomiManager.Standby);
            CurrentBehavior = Nothing;
            ManagerList.AnimationManager.Sleep(false, true);
            ManagerList.RalvaliaGateway.SendChangeState(0);

            IsBehaviorRunning = false;
        }));
    }
}
