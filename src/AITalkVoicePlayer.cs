/*
 * Decodes big-endian 16-bit mono PCM bytes into an AudioClip and plays it on the HitomiSpeaker
 * source. It then tells ManagerList.SoundManager that speech is done, either half a second before
 * the clip ends or one second after StopSpeak.
 */
using UnityEngine;
using System.Collections;

public class AITalkVoicePlayer : MonoBehaviour 
{
	private AudioSource audioSource;
	private Coroutine playingCoroutine;

	// Use this for initialization
	void Start () 
	{
		audioSource = GameObject.Find ("HitomiSpeaker").GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void PlaySound(byte[] data)
	{
		playingCoroutine = StartCoroutine (PlaySoundCoroutine (data));
	}

	private IEnumerator PlaySoundCoroutine(byte[] data)
	{
		// とりあえずここでエンディアンを変換しておく
		var convertedData = ConvertBigToLitteEndian (data);

		// Each byte pair becomes one sample divided by 32767, so 32767 maps to 1.0. At 16000
		// samples per second, 32000 bytes make a 1 s clip whose finish notice comes after 0.5 s.
		var floatData = Convert16bitByteToFloat (convertedData);

		// create AudioClip for cache
		AudioClip clip = AudioClip.Create("speech", floatData.Length, 1, 16000, false);

		// set data
		clip.SetData(floatData, 0);

		audioSource.PlayOneShot (clip);

		// SEの再生が終わったらもう一度scenarioのコルーチンを動かして終了。
		yield return new WaitForSeconds (clip.length - 0.5f);

		ManagerList.SoundManager.OnSpeakFinished ();
	}

	private byte[] ConvertBigToLitteEndian(byte[] array)	
	{
		byte[] conv = new byte[array.Length];
		// A trailing odd byte is not copied, and the conversion drops it as well when it halves
		// the length.
		for (int i = 0; i < array.Length / 2; i ++)
		{
			int idx = i * 2;
			conv[idx] = array[idx + 1];
			conv[idx + 1] = array[idx];
		}

		return conv;
	}

	private float[] Convert16bitByteToFloat(byte[] array)
	{
		int alength = array.Length / 2;
		short[] shortdata = new short[alength];
		float[] floatdata = new float[alength];

		for (int i = 0; i < shortdata.Length; ++ i)
		{
			shortdata[i] = System.BitConverter.ToInt16(array, i * 2);
			floatdata[i] = shortdata[i];
			floatdata[i] = floatdata[i] / 32767.0f;
		}
		
		return floatdata;
	}

	public void StopSpeak()
	{
		audioSource.Stop ();

		if(playingCoroutine != null)
		{
			// Stopping the coroutine keeps its own finish notice from firing. The wait coroutine
			// sends one after 1 s instead.
			StopCoroutine (playingCoroutine);
		}

		StartCoroutine (wait ());
	}

	private IEnumerator wait()
	{
		yield return new WaitForSeconds (1f);
		ManagerList.SoundManager.OnSpeakFinished ();
	}
}
