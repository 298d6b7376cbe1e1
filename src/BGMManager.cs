/*
 * Plays one background track at a time on the BackGroundMusic source and keeps it alive across
 * scene loads. Tracks are chosen by enum or by a registered name through PlayInSkill; the enum
 * path for the main theme also checks HPManager's sleep state. bgmLatest remembers the current
 * clip, so asking for it again does nothing unless a restart is forced, and Stop clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BGMManager : MonoBehaviour 
{	
	private AudioSource bgmSource;

	// 各BGM
	public AudioClip bgmMain;
	public AudioClip bgmYukai;
	public AudioClip bgmOmocha;
	public AudioClip bgmIchigo;
	public AudioClip bgmHenteko;
	public AudioClip bgmMachi;
	public AudioClip bgmNodoka;
	public AudioClip bgmKeikai;
	public AudioClip bgmKyujitsu;
	public AudioClip bgmSuimin;
    public AudioClip bgmCaffe;

    public AudioClip bgmGachaNormal;
	public AudioClip bgmGachaRare;
	public AudioClip bgmGachaEvent;

	private AudioClip bgmLatest;
	private AudioClip bgmGachaNow;

	/// <summary>
	/// Holds the names that PlayInSkill(string) accepts. Awake fills it, and Add throws if a name
	/// is registered twice.
	/// </summary>
	private Dictionary<string, AudioClip> dcClip;

	System.Random rand = new System.Random ();
	private int bgmId;

	/// <summary>
	/// Instance is assigned when the object is constructed, which is before Awake. rand.Next(3)
	/// yields 0, 1 or 2.
	/// </summary>
	private BGMManager()
	{
		Instance = this;

		bgmId = rand.Next (3);
	}

	public static BGMManager Instance 
	{
		get;
		private set;
	}

	public enum Type
	{
		Main,
		Sleep,
		Gacha,
		GachaNormal,
		GachaRare,
		GachaEvent,
	};

	void Awake()
	{
		dcClip = new Dictionary<string, AudioClip> ();
		bgmSource = GameObject.Find ("BackGroundMusic").GetComponent<AudioSource>();

		RegisterAudioClip ("メイン", bgmMain);
		RegisterAudioClip ("ゆかい", bgmYukai);
		RegisterAudioClip ("おもちゃ", bgmOmocha);
		RegisterAudioClip ("いちご", bgmIchigo);
		RegisterAudioClip ("へんてこ", bgmHenteko);
		RegisterAudioClip ("まち", bgmMachi);
		RegisterAudioClip ("軽快", bgmKeikai);
		RegisterAudioClip ("のどか", bgmNodoka);
		RegisterAudioClip ("休日", bgmKyujitsu);
		RegisterAudioClip ("睡眠", bgmSuimin);
		RegisterAudioClip ("カフェ", bgmCaffe);

		DontDestroyOnLoad (this);
		DontDestroyOnLoad (bgmSource);
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public static BGMManager GetInstance()
	{
		return Instance;
	}


	public bool PlayInSkill(string clipname)
	{
		Debug.Log ("AudioClip name [" + clipname + "]");
		
		if (!dcClip.ContainsKey (clipname)) 
		{	
			Debug.LogWarning ("AudioClip name [" + clipname + "] is not found ");
			Debug.LogWarning (" Keys ... " + string.Join (", ", new List<string> (dcClip.Keys).ToArray ()));
			
			return false;					
		}
		
		var clip = dcClip[clipname];
		Play (clip);
		return true;
	}

	public void PlayInSkill(AudioClip clip)
	{
		Play (clip);
	}

	public void Play(Type type)
	{
		switch(type)
		{
		case Type.Main:
			// A Sleepy state silences the music, a Sleeping state switches to the sleep track, and
			// any other state plays the main track.
			if (ManagerList.HPManager.sleepingState == HPManager.SleepingState.Sleepy) 
			{
				Debug.Log("don't play main bgm because hitomi is sleepy");
				Stop();
				return;
			}
			
			if (ManagerList.HPManager.sleepingState == HPManager.SleepingState.Sleeping) 
			{
				Debug.LogWarning("don't play main bgm because hitomi is sleeping");
				Play (Type.Sleep);
				return;
			}

			Play(bgmMain);
			break;

		case Type.Gacha:
            // Restart is forced, so this track starts again from the beginning even when it is
            // already playing.
            Play(bgmIchigo, true);
            break;

        case Type.GachaNormal:
            Play(bgmIchigo, true);
            break;
        case Type.GachaRare:
			Play (bgmGachaRare);
			break;
		case Type.GachaEvent:
			Play (bgmGachaEvent);
			break;
		case Type.Sleep:
			Play (bgmSuimin);
			break;
		default:
			break;
		}
	}

	public void OnBecameSleepy()
	{
		Stop ();
	}

	public void OnSleeped()
	{
		Play (Type.Sleep);
	}

	public void OnAwoke()
	{
		Play (Type.Main);
	}

	public void OnLocalScenarioFinished()
	{
		Play (Type.Main);
	}

	public void PlayLatest()
	{
		Play (bgmLatest);
	}

	public void Stop()
	{
		if (bgmSource == null) {
			Debug.LogWarning("bgmSource == null");
			return;	
		}

		// Clearing bgmLatest lets the next Play of the same clip start it again. Calling
		// PlayLatest right after Stop passes null and only logs a warning.
		bgmLatest = null;
		bgmSource.Stop ();
	} 

	public void SetVolume(float volume)
	{
		bgmSource.volume = volume;
	}

	void Play(AudioClip clip, bool restart = false)
	{
		if (clip == null) {
			Debug.LogWarning("AudioClip == null");
			return;	
		}

		// With BGM set to 0 this returns early, so a track that is already playing keeps playing.
		if (ManagerList.UserManager.BGM == 0) 
		{
			Debug.Log("BGM setting: Off");
			return;	
		}

		// Repeated requests for the current track end here, so calls such as OnAwoke or
		// OnLocalScenarioFinished do not restart music that is already playing.
		if (bgmLatest == clip && !restart) 
		{
			return;
		}

		bgmLatest = clip;
		
		bgmSource.clip = clip;			
		bgmSource.Play ();		
	}
	
	// clip を登録する
	void RegisterAudioClip(string name, AudioClip clip)
	{
		dcClip.Add (name, clip);
	}

}
