/*
 * Moves an account from the old app: a typed token is posted to the server, and the returned user
 * is shown for confirmation before being written to PlayerPrefs. post sends the body with WWW, and
 * the waitForRequest coroutine polls it each frame until it ends or times out. A good reply
 * reaches parseLoadedUserData, which fills the confirm panel and the fields that
 * onConfirmButtonClicked saves before loading Title.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MiniJSON;

public class OldAppTransferManager : MonoBehaviour {

	//inspecter
	public GameObject InputPanel;
	/// <summary>
	/// Both panels stay active; they are shown by scaling to (1,1,0) and hidden by scaling to zero.
	/// </summary>
	public GameObject ResultPanel;
	public Text ResultText;
	public Text ErrorText;
	public InputField InputText;

	//private
	private string userID;
	private string userToken;
	private string userName;
	/// <summary>
	/// True only while dispError runs; submits during those two seconds are ignored.
	/// </summary>
	private bool doWaiting=false;

	private float timeoutTime = 10f;

	[System.Serializable]
	public class PostJSON{
		public string type=string.Empty;
		public string user_id=string.Empty;
		public string hash =string.Empty;
		public string tmp_token=string.Empty;
		public string version=string.Empty;

		public PostJSON(string type){
			this.type = type;
			hash = RalvaliaUtils.Sha256 (RalvaliaUtils.PlaneStr, RalvaliaUtils.Key);
		}
	};

	[System.Serializable]
	public class ReplyJSON{
		public string user_id=string.Empty;
		public string name=string.Empty;
	}

	// Use this for initialization
	void Awake () {
		// Runs in Awake, before any button click can reach ServerList.GetUrl.
		ServerList.CreateDictionary();
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void onTransferButtnClicked(){
		ShowInputPanel();
	}

	public void onCancelButtnClicked(){
		moveToTitle();
	}

	public void onSubmitButtonClicked(){
		if (doWaiting) {
			return;
		}

		string inputTokenString = InputText.text;

		// Empty input shows the error without sending a request; otherwise the field is cleared as
		// soon as the request starts.
		if (inputTokenString.Equals (string.Empty)) {
			StartCoroutine (dispError());
			return;
		}

		getOldNameFromServer (inputTokenString);

		InputText.text = string.Empty;
	}

	public void onConfirmButtonClicked(){
		saveInformation ();
		moveToTitle ();
	}

	public void ShowInputPanel(){
		InputPanel.transform.localScale = new Vector3 (1f, 1f, 0f);
	}

	public void ShowConfirmPanel(string id,string name){
		ResultPanel.transform.localScale = new Vector3 (1f, 1f, 0f);
		ResultText.text = string.Format ("ユーザデータ\n\nユーザID：{0}\nユーザ名：{1}\n",id,name);
	}

	public void HideInputPanel(){
		InputPanel.transform.localScale = new Vector3 (0f, 0f, 0f);
	}

	public void HideConfirmPanel(){
		ResultPanel.transform.localScale = new Vector3 (0f, 0f, 0f);
	}

	public void onTransferBackButtonClicked(){
		HideInputPanel ();
	}

	public void onConfirmBackButtonClicked(){
		HideConfirmPanel ();
	}

	private void saveInformation(){
		UserManager.SaveUserIDFromOldAppTransfer (userID,userToken,userName);
	}

	private void moveToTitle(){
		SceneManager.LoadScene ("Title");
	}

	/// <summary>
	/// The initializer runs after the constructor, so tmp_token is added to the type and hash
	/// already set.
	/// </summary>
	private void getOldNameFromServer(string oldToken){
		//Step0: 送信データクラス生成 シリアライズ
		string json = JsonUtility.ToJson (new PostJSON ("load_user_data_from_old_app_token") {tmp_token=oldToken});

		Debug.Log ("send json");
		//[送]ユーザデータ取得リクエスト
		post (ServerList.GetUrl("load_user_data_from_old_app_token"),json);	
	}

	void post(string url,string post_data)
	{
		//1-1: ヘッダ作成
		var headers = new Dictionary<string, string>();
		//1-2: JSON送受信なので，ヘッダに付加情報を付ける
		headers.Add("Content-Type", "application/json; charset=UTF-8");
		//1-3: JSON文字列をエンコード
		byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(post_data);
		//1-4: WWW送受信オブジェクトの生成，送受信
		WWW www = new WWW(url, postBytes,headers);
		//1-5: タイムアウトコルーチン
		StartCoroutine(waitForRequest(www));
		//1-6: 結果受け取りは `waitForRequest` にて行う
	}

	private IEnumerator waitForRequest(WWW www){
		// タイムアウト用タイマ
		float timeElapsed = 0;

		// Elapsed time is summed from Time.deltaTime once per frame: at 60 fps the 10 second limit
		// is reached after about 600 frames.
		while(!www.isDone) {
			// タイマ更新
			timeElapsed+=Time.deltaTime;
			// タイムアウトしていたら処理を打ち切る
			if(timeElapsed >=timeoutTime) {
				// timeoutProcess only logs, so a timeout or error leaves both panels as they were
				// and shows the player nothing.
				timeoutProcess();
				yield break;
			}
			yield return null;
		}

		if(www.error==null) {
			// 通信エラーなし
			Debug.Log ("WWW Ok!");
			processAnswer(www.text);
		}
		else {
			// タイムアウト処理
			Debug.Log ("WWW Error: "+ www.error);
			timeoutProcess();
		}
	}

	private void timeoutProcess() {
		// タイムアウト時の処理
		Debug.Log("WWW timeout");
	}

	private void processAnswer(string wwwText){
		if (string.IsNullOrEmpty (wwwText)) {
			return;
		}
		parseLoadedUserData (wwwText);
		Debug.Log("hoge");
	}

	private void parseLoadedUserData(string jsonString)
	{
		IDictionary json = (IDictionary)Json.Deserialize (jsonString);
		IDictionary userData = (IDictionary)json["user_data"];
		IList items=(IList)json["items"];
		IList skills = (IList)json["skills"];

		//アカウント情報読み込み
		if (userData == null) {
			// A reply without user_data shows the invalid-token message instead of the confirm
			// panel.
			StartCoroutine (dispError ());

			return;
		} else {
			string resultID = userData ["user_id"].ToString ();
			string resultName = userData ["name"].ToString();
			string resultToken = userData["token"].ToString();

			// The values are only held here; backing out saves nothing, and a later submit
			// overwrites them.
			ShowConfirmPanel (resultID, resultName);

			//ローカル変数で保存しておく 後々ローカルに保存する
			userID=resultID;
			userToken = resultToken;
			userName = resultName;
		}

	}

	private void retry(){
	}

	private IEnumerator dispError(){

		doWaiting = true;
		ErrorText.text = "無効なトークンです";
		yield return new WaitForSeconds (2f);
		ErrorText.text = string.Empty;
		doWaiting = false;
	}
}
