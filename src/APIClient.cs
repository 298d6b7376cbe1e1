/*
 * Wraps Unity WWW requests in coroutines that report to one IAPIDataProcessor, using the DataType
 * fixed at construction. Get and both Post overloads build and start the request, then return
 * WaitForRequest, which the caller must run with StartCoroutine. WaitForRequest polls until the
 * request is done or timed out, forwards the success text or the error to the processor, and shows
 * the error popup on failure. PostAsync instead waits with no timeout and hands the body to a
 * ManagerList gateway.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class APIClient 
{
	IAPIDataProcessor processor;
	APIGateway.DataType datatype;
	float timeoutTime = 10.0f;

	public APIClient(IAPIDataProcessor processor, APIGateway.DataType datatype)
	{
		this.processor = processor;
		this.datatype = datatype;
	}

	public IEnumerator Get(string url)
	{
		Debug.Log("Get : " + url);
		// The WWW constructor starts the download, so the request is sent even if the returned
		// enumerator is never run.
		WWW www = new WWW(url);
		return WaitForRequest(www);
	}

	public IEnumerator Post( string url, Dictionary<string, string> post_data )
	{
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> post_arg in post_data)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW( url, form );
		return WaitForRequest( www );
	}

	public IEnumerator Post(string url, string post_data)
	{
		// Sends post_data as a raw UTF-8 JSON body rather than as form fields.
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json; charset=UTF-8");
		var encoding = System.Text.Encoding.UTF8;

		WWW www = new WWW(url, encoding.GetBytes(post_data), headers);
		return WaitForRequest(www);
	}

	private IEnumerator WaitForRequest(WWW www)
	{
		float timeElapsed = 0.0f;
		while ( ! www.isDone)
		{
			// Elapsed time adds Time.deltaTime once per frame, so it follows scaled game time;
			// with the default 10 seconds that is about 600 frames at 60 fps.
			timeElapsed += Time.deltaTime;
			if (timeElapsed >= timeoutTime)
			{
				ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
				errorProcess();
				yield break;
			}
			yield return 0;
		}
		if (www.error == null)
		{
			// success connection.
			processor.ProcessAPIData(www.text != null ? www.text : "null", datatype );
		}
		else
		{
			// connect error.
			Debug.Log("WWW Error: " + www.error);
			processor.APIDataErrorOccured(www.error != null ? www.error : "null", datatype );
			errorProcess();
		}
	}

	void errorProcess() {
		ManagerList.PopupManager.PopupError(null);

	}

	public IEnumerator PostAsync(string url, string post_data)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json; charset=UTF-8");
		var encoding = System.Text.Encoding.UTF8;
		WWW www = new WWW(url, encoding.GetBytes(post_data), headers);
		return WaitForRequestAsync(www);
	}

	private IEnumerator WaitForRequestAsync(WWW www)
	{
		yield return www;

		if (www.error == null)
		{
			// success connection.
			Debug.Log("WWW Ok!: " + www.text);
			ManagerList.RalvaliaGateway.ProcessHitomiPartsImage(www.text);
		}
		else
		{
			// connect error.
			Debug.Log("WWW Error: " + www.error);
		}
	}
}
