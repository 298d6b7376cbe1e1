/*
 * Runs the title screen: it shows a random tip, lets the player choose fast or slow asset loading,
 * and preloads the Main scene behind a progress bar once Equipment reports all downloads complete.
 * Activation is held until the player taps the screen after the "Start" text appears, and that tap
 * also saves the chosen load limit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;

public class Title : MonoBehaviour
{
	[SerializeField]
	public Text Tips;
    public Button LoadButton;
    public Text LoadButtonText;

	AsyncOperation async; // シーン遷移のためのオブジェクト

    List<string> tips = new List<string>();
	
	int touchCount = 0;

	private GameObject startText;

    private bool isPopupNetworkAlert = false;

    void Awake()
	{

        if (ManagerList.PopupManager == null)
        {
            // The popup scene is loaded additively only when no PopupManager is registered.
            SceneManager.LoadScene("Popup", LoadSceneMode.Additive);
        }

        startText = GameObject.Find("Start");
        // Stays hidden until preloading reaches 0.9; OnScreenClicked ignores taps until then.
        startText.SetActive(false);

        makeTips();
    }
    
	void Start(){
		Tips.text = getTips ();

        // The button text names the other mode: high load shows the slow-load label, and any other
        // limit shows the fast one.
        if (AssetBundleGateway.Instance.CoroutineNumLimit == AssetBundleGateway.HighLoad)
        {
            LoadButtonText.text = lowText;
        }
        else
        {
            LoadButtonText.text = highText;
        }

        // 通信エラーが発生していたら再度ロード
		if (DataLoader.ErrorOccured) {
			DataLoader.Instance.ReloadItems();
		}
	}

	void Update(){

		// Check All Download Completed;
		if (Equipment.LoadCompleted && touchCount == 0) {
			
            LoadButton.gameObject.SetActive(false);

			StartCoroutine(loadSceneCoroutine());
			touchCount++;

		}
	}

    private const string highText = "高速ロード";
    private const string lowText = "低速ロード";

    private void makeTips()
	{
		tips.Add ("☆ひとみはお話に疲れると寝てしまいますが、時間が経つと回復します");
		tips.Add ("☆ダイヤモンドは1日1つ手に入れることができます");
		tips.Add ("☆ひとみの服やアイテムはガチャで手に入れることができます");
		tips.Add ("☆ひとみはタップで触ることができます");
		tips.Add ("☆ひとみの体力の上限はダイヤモンドで上げることができます");
		tips.Add ("☆きせかえではピンクアイテムの試着をすることができます");
		tips.Add ("☆ひとみはスキルによって特別なコミュニケーションを行うことができます");
		tips.Add ("☆メニューの音声認識モードを選択することで、ひとみと音声会話が楽しめます");
		tips.Add ("☆お知らせでは運営からのプレゼントやお知らせが届きます");
		tips.Add ("☆ひとみの写真を撮ってみんなにシェアしましょう");
		tips.Add ("☆図鑑ではいらなくなったアイテムを売却できます");
		tips.Add ("☆設定ではアプリの設定とあなたのパーソナリティを設定できます");
		tips.Add ("☆会話履歴ではひとみとお話した内容をふり返ることができます");
		tips.Add ("☆たくさんお話するとひとみのレベルが上がっていきます");
        tips.Add("☆ひとみのレベルが5上がるとダイヤモンドを手に入れることができます");
        tips.Add("☆ひとみに色々な質問をしてみてください。面白い答えが聞けるかもしれません");
        tips.Add("☆ひとみは動画を見ると体力が少し回復します");
    }

	private string getTips (){
		// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count - 1.
		int randomIntValue = Random.Range(0, tips.Count);
		string tip = tips[randomIntValue];
		return tip;			
	}

	public void OnScreenClicked(){
        // Taps are ignored while a data load error stands.
        if (DataLoader.ErrorOccured)
        {
            return;
        }

        if (startText.activeSelf) {
			
			// ネットワークエラーか？
			if (isPopupNetworkAlert) {
				ManagerList.PopupManager.CloseNetworkAlertPanel();
			}

			// async is set by loadSceneCoroutine before it shows startText, so it exists whenever
			// this branch runs.
			async.allowSceneActivation = true; // シーン遷移を許可

            AssetBundleGateway.Instance.SaveCoroutineNumLimit();
		}
	}

    public void OnLoadButtonClicked()
    {
        // Chooses the new mode by comparing the current label text.
        if (LoadButtonText.text.Equals(highText))
        {
            AssetBundleGateway.Instance.CoroutineNumLimit = AssetBundleGateway.HighLoad;
            LoadButtonText.text = lowText;
        }
        else
        {
            AssetBundleGateway.Instance.CoroutineNumLimit = AssetBundleGateway.LowLoad;
            LoadButtonText.text = highText;
        }
    }

    private IEnumerator loadSceneCoroutine()
    {
        //シーン遷移を開始
        async = SceneManager.LoadSceneAsync("Main");

        //すぐにはBuildIndexで指定したシーンに遷移しない
        async.allowSceneActivation = false;

        // プログレスバーから読み込み
        ManagerList.PopupManager.OpenProgressBar();
        // Progress holds at 0.9 while activation is off, so this loop ends when loading is done.
        while (async.progress < 0.9f)
        {
            ManagerList.PopupManager.SetProgressBar(async.progress);
            yield return new WaitForSeconds(0.01f);
        }

        ManagerList.PopupManager.CloseProgressBar();
        ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
        startText.SetActive(true);
        yield return async;
    }
}
