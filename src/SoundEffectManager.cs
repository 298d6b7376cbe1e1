/*
 * Plays one-shot sound effects, chosen by name or given directly, on the SESpeaker source, and
 * honours the user's SE setting. Play by name returns a GeneralStateMachine that fails at once for
 * an unknown name. Otherwise it runs and succeeds after the clip's length, so a caller can wait
 * for the effect to end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundEffectManager : MonoBehaviour {

	// 各SE
	public AudioClip clipPoteti;
	public AudioClip clipButton;
	public AudioClip clipAtari;
	public AudioClip clipHazure;
	public AudioClip clipShupa;
	public AudioClip clipPokyu;
	public AudioClip clipCupsel;
	public AudioClip clipBunyo;
	public AudioClip clipShine;
	public AudioClip clipClick;
	public AudioClip clipFootStep;
	public AudioClip clipLaughter;
	public AudioClip clipGachaGetNormal;
	public AudioClip clipGachaGetRare;
	public AudioClip clipGachaGetSRare;


	private AudioSource audioSource;
	private Dictionary<string, AudioClip> dcAudioClip{ get; set; }		// Initilize of audioclip

	public static SoundEffectManager Instance 
	{
		get;
		private set;
	}

	public enum Event
	{
		Start,
		Finish,
	}

	void Awake()
	{
		// A later instance returns here, which leaves Instance on the first one and leaves this
		// instance's dictionary and source unset.
		if (Instance != null) {
			return;	
		}

		Instance = this;

		dcAudioClip = new Dictionary<string, AudioClip> ();
		audioSource = GameObject.Find ("SESpeaker").GetComponent<AudioSource>();

		// effect の登録
		RegisterAudioClip ("ポテチ", clipPoteti);
		RegisterAudioClip ("ボタン", clipButton);
		RegisterAudioClip ("あたり", clipAtari);
		RegisterAudioClip ("はずれ", clipHazure);
		RegisterAudioClip ("ポキュ", clipPokyu);
		RegisterAudioClip ("シュパ", clipShupa);
		RegisterAudioClip ("カプセル", clipCupsel);
		RegisterAudioClip ("ボヨン", clipBunyo);
		RegisterAudioClip ("シャイン", clipShine);
		RegisterAudioClip ("クリック", clipClick);
		RegisterAudioClip ("足音", clipFootStep);
		RegisterAudioClip ("笑い声", clipLaughter);
	}
	
	void Start () 
	{

	}
	
 	void Update () 
	{

	}

	public static SoundEffectManager GetInstance()
	{
		return Instance;
	}

	
	// clip name で流す
	public GeneralStateMachine Play(string clipname)
	{

		Debug.Log ("AudioClip name [" + clipname + "]");

		var s = new GeneralStateMachine ();

		if (!dcAudioClip.ContainsKey (clipname)) 
		{	
			Debug.LogWarning ("AudioClip name [" + clipname + "] is not found ");
			Debug.LogWarning (" Keys ... " + dcAudioClip.Keys);

			s.Fail ();
			return s;					
		}

		var clip = dcAudioClip[clipname];
		Play (clip);

		var playtime = clip.length;

		// The state still runs and succeeds after the clip length when SE is off and nothing
		// sounds, so callers wait the same time either way.
		s.Run ();
		StartCoroutine (SleepAndNotify (playtime, s));
		return s;
	}

	// 雑なコールバック
	// clip を再生
	public void Play(AudioClip clip)
	{
		if (clip == null) 
		{
			Debug.LogWarning("clip == null");
			return;
		}

		if (ManagerList.UserManager.SE == 0) 
		{
			Debug.Log("SE : off");
			return;
		}

		audioSource.PlayOneShot (clip);		
	}

	public void Stop()
	{
		// This cuts the sound but does not stop SleepAndNotify, so a pending state still succeeds
		// at its original time.
		audioSource.Stop ();
	}

	public void Vibrate()
	{
		Handheld.Vibrate ();
	}

	private IEnumerator SleepAndNotify(float playtime, GeneralStateMachine state)
	{
		yield return new WaitForSeconds (playtime);
		state.Succeed ();
	}

	// clip を登録する
	void RegisterAudioClip(string name, AudioClip clip)
	{
		dcAudioClip.Add (name, clip);
	}

	public static void Test()
	{
		// Goes through the singleton, so it needs an instance whose Awake has already registered
		// the clips.
		var mamger = GetInstance ();
		mamger.Play ("ポテチ");
	}
}
