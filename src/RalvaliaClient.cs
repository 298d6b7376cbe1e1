/*
 * Sends HTTP requests through Unity's WWW and hands the response text to
 * ManagerList.RalvaliaGateway from coroutines. Get and Post poll each frame with a timeout, route
 * success to ProcessAnswer or show an error popup, then clear BehaviorManager.IsBehaviorRunning.
 * PostAsync waits with no timeout, passes success to ProcessHitomiPartsImage and leaves that flag
 * alone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using Object = System.Object;

public class RalvaliaClient : MonoBehaviour {

	/// <summary>
	/// Seconds before WaitForRequest gives up, summed from Time.deltaTime and so following
	/// Time.timeScale.
	/// </summary>
	float timeoutTime = 10f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Get(String url){
		var www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
	}


	public void Post(String url,String post_data){
		var headers = new Dictionary<string,string>();
		// The body is encoded as UTF-8 bytes to match this header; giving WWW a body makes the
		// request a POST.
		headers.Add("Content-Type", "application/json; charset=UTF-8");
		byte[] bytes = Encoding.UTF8.GetBytes(post_data);
		var www = new WWW(url,bytes,headers);
		StartCoroutine(WaitForRequest(www));
	}

	private IEnumerator WaitForRequest(WWW www)
	{
		// タイムアウト処理
		float timeElapsed = 0f;
		while(!www.isDone)
		{
			timeElapsed += Time.deltaTime;

			if (timeElapsed >= timeoutTime)	{
				timeoutProcess();
				// Returning early here leaves IsBehaviorRunning set; OK on the timeout popup
				// (RetryWWW) clears it.
				yield break;
			}
			yield return 0;
		}

		//通信無事終了
		if (String.IsNullOrEmpty(www.error)) {
			//WWWが成功したら
			ManagerList.RalvaliaGateway.ProcessAnswer(www.text);
		} else {
			//エラーの詳細が書かれているので。
			Debug.Log("WWW Error: " + www.error);
			errorProcess();
		}

		// Reached after success and after error, but not after a timeout.
		ManagerList.BehaviorManager.IsBehaviorRunning = false;
	}

	// タイムアウト時の処理本体
	private void timeoutProcess(){
		Debug.Log("WWW timeout");
		ManagerList.PopupManager.PopupSimple(AlertTextList.RetryWWW);
	}

	// エラー時の処理本体
	private void errorProcess(){
		Debug.Log("WWW timeout");
		ManagerList.PopupManager.PopupError(null);
	}


	public void PostAsync(String url,String post_data){
		var headers = new Dictionary<string,string>();
		headers.Add("Content-Type", "application/json; charset=UTF-8");
		byte[] bytes = Encoding.UTF8.GetBytes(post_data);
		var www = new WWW(url,bytes,headers);


		
		StartCoroutine(WaitForRequestAsync(www));
	}

	private IEnumerator WaitForRequestAsync(WWW www){
		yield return www;
		
		// check for errors
		if (www.error == null){
			Debug.Log("WWW Ok!: " + www.text);
			ManagerList.RalvaliaGateway.ProcessHitomiPartsImage(www.text);
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}//end if
	}
}
