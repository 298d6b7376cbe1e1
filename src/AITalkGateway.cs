/*
 * Turns a line of text into speech: it swaps words that are easy to misread, picks slightly varied
 * voice settings, wraps both in SSML through AITalkSsml, and posts the result to the speech
 * service. A coroutine passes the reply's audio bytes to ManagerList.SoundManager and then sets
 * IsAsking back to false, whether or not the request failed. PreviousParams carries each call's
 * voice settings into the next call, so the variation drifts around the last values instead of a
 * fixed centre.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sends one SSML request at a time to the text-to-speech service and passes the returned audio to
/// the SoundManager; IsAsking stays true until the reply or its error.
/// </summary>
public class AITalkGateway : MonoBehaviour 
{
	public bool IsAsking{ get; set; }
	private const string ApiUrl = "https://api.apigw.smt.docomo.ne.jp/aiTalk/v1/textToSpeech";
	private const string ApiKey = "YOUR_API_KEY";
	private const string SpeakerName = "anzu";

	/// <summary>
	/// Awake seeds this with 1, 1, 1.3 and 1. Each GenerateVoiceParameters call replaces it with
	/// its result, including any explicit overrides.
	/// </summary>
	private VoiceParameters PreviousParams;

	/// <summary>
	/// Maps a written word to the spelling sent in its place. Add throws on a repeated key, so each
	/// word can appear only once.
	/// </summary>
	private Dictionary<string, string> convertWordDic = new Dictionary<string, string>();

	private class VoiceParameters
	{
		public float Pitch{ get; set; }
		public float Range{ get; set; }
		public float Rate{ get; set; }
		public float Volume{ get; set; }
	}

	void Awake()
	{
		PreviousParams = new VoiceParameters ();
		PreviousParams.Pitch = 1f;
		PreviousParams.Range = 1f;
		PreviousParams.Rate = 1.3f;
		PreviousParams.Volume = 1f;

		IsAsking = false;

		initializeConvertWords ();
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	void initializeConvertWords()
	{
		convertWordDic.Add ("行っ", "いっ");
		convertWordDic.Add ("滑舌", "かつぜつ");
		convertWordDic.Add ("労わる", "いたわる");
		convertWordDic.Add ("労る", "いたわる");
		convertWordDic.Add ("奴", "やつ");
		
		// 読み間違えやすい語の置換
		convertWordDic.Add ("小悪魔", "こ悪魔");
        convertWordDic.Add ("中吉", "ちゅうきち");
    }
    
	public void TextToSpeach(string text)
	{
		// A value of -1 in a slot means it was not given, so all four settings come from the drift
		// in GenerateVoiceParameters.
		TextToSpeach (text, -1f, -1f, -1f, -1f);
	}

	public void TextToSpeach(string text, float pitch, float range, float rate, float volume)
	{
		IsAsking = true;
		var formerText = ConvertKeyword(text);

		// The replaced text is what gets spoken, but the exclamation check inside
		// GenerateVoiceParameters still sees the original text.
		var param = GenerateVoiceParameters(text, pitch, range, rate, volume);

		var ssml = new AITalkSsml ();
		ssml.StartSpeaker (SpeakerName);
		ssml.StartProsody (param.Pitch, param.Range, param.Rate, param.Volume);
		ssml.AddText (formerText);
		ssml.EndProsody ();
		ssml.EndSpeaker ();
		ssml.MakeSsml ();

		string ssmlstring = ssml.GetSsmlString ();
		RequestAITalkSpeechSound (ApiUrl, ApiKey, ssmlstring);
	}
	
	// テキスト内に漢字の読み方を変える必要がある場合。
	// Keywordを置換します。
	private string ConvertKeyword(string text)
	{
		var result = text;
		// Each replacement runs on the output of the earlier ones, in the dictionary's enumeration
		// order.
		foreach (var keyword in convertWordDic.Keys) 
		{
			result = result.Replace (keyword, convertWordDic [keyword]);
		}

		return result;
	}

	// ゆらぎを発生させる为にvoiceParameterをいじります。
	private VoiceParameters GenerateVoiceParameters(string text, float pitch, float range, float rate, float volume)
	{
		var param = new VoiceParameters ();			

		// Random.Range(0f, 0.1f) minus 0.05 gives a step between -0.05 and +0.05 from the previous
		// value.
		param.Pitch = PreviousParams.Pitch + (Random.Range (0f, 0.1f) - 0.05f);
		param.Range = PreviousParams.Range + (Random.Range (0f, 0.1f) - 0.05f);
		param.Rate = PreviousParams.Rate + (Random.Range (0f, 0.1f) - 0.05f);
		param.Volume = PreviousParams.Volume + (Random.Range (0f, 0.1f) - 0.05f);

		// A value that drifts out of its band snaps back to the default instead of being clamped.
		// For example, a previous pitch of 1.18 plus 0.04 gives 1.22, which becomes 1.0.
		if (param.Pitch < 0.8f || 1.2f < param.Pitch) 
		{
			param.Pitch = 1f;
		}
		if (param.Range < 0.8f || 1.2f < param.Range) 
		{
			param.Range = 1f;
		}
		if (param.Rate < 1.1f || 1.5f < param.Rate) 
		{
			param.Rate = 1.3f;
		}
		if (param.Volume < 0.8f || 1.2f < param.Volume) 
		{
			param.Volume = 1f;
		}

		// The boost comes after the band check, so pitch can reach 1.3 here. On the next call, 1.3
		// ± 0.05 is outside 0.8 to 1.2 and resets to 1.
		if(text.Contains("!") || text.Contains("！"))
		{
			param.Pitch	+= 0.1f;
			param.Rate += 0.1f;
			param.Volume += 0.1f;
		}

		// 指定がある場合は修正
		if (pitch != -1f)
		
		{
			// An explicit value replaces the drifted one outright, skips the band check, and is
			// also kept in PreviousParams as the base for the next drift.
			param.Pitch = pitch;
		}

		if (range != -1f) 
		{
			param.Range = range;
		}

		if (rate != -1f) 
		{
			param.Rate = rate;
		}

		if (volume != -1f)
		{
			param.Volume = volume;
		}

		PreviousParams = param;
		return param;
	}

	// 音声合成を行う

	public void RequestAITalkSpeechSound(string apiurl, string apikey, string ssml )
	{
		//URLの作成
		string url = apiurl + "?APIKEY=" + apikey;
		
		//リクエスト送信
		byte[] postData = System.Text.Encoding.UTF8.GetBytes(ssml);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/ssml+xml; charset=UTF-8");
		// audio/L16 asks for raw 16-bit linear PCM with no file header.
		headers.Add("Accept", "audio/L16");
		headers.Add("Content-Length", postData.Length.ToString());
		// Passing post data makes WWW send a POST. The request starts at once and WaitForRequest
		// picks up its result.
		WWW www = new WWW(url, postData, headers);
		
		// ここで待つ。
		StartCoroutine( WaitForRequest(www));
	}
	
	private IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		
		// check for errors
		if (www.error == null)
		{
			ManagerList.SoundManager.SetSpeechData(www.bytes);
			IsAsking = false;
		} 
		else
		{
			// After an error the line is still waiting for its voice, and is asked for again.
			Debug.Log("WWW Error: " + www.error);
			// Both branches clear IsAsking, so callers polling it are released on failure too,
			// with nothing passed to SoundManager.
			IsAsking = false;
		}
	}
}
