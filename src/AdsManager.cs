/*
 * Registers itself in ManagerList on Awake and initializes Unity Ads in Start when the platform
 * reports support. ShowRewardedAd raises a blocking panel through PopupManager before showing the
 * rewarded placement. HandleShowResult then grants stamina (15 when finished, 10 when skipped,
 * none on failure) and closes that panel for every result.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{

	private const string androidGameId = "YOUR_ANDROID_GAME_ID";
	private const string iosGameId = "YOUR_IOS_GAME_ID";
	private string gameId = string.Empty;
	/// <summary>
	/// Placement id given to IsReady and Show for rewarded ads; ShowAd uses the default placement
	/// instead.
	/// </summary>
	private string rewardedVideo = "rewardedVideoCouldSkip";

	// Use this for initialization
	void Awake () {
		ManagerList.AdsManager = this;
	}

	void Start ()
	{
		initialize();
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	private void initialize ()
	{
		gameId = androidGameId;
		if (Advertisement.isSupported) { //プラットフォームがサポート対象かどうか（現状エディタもtrueが返る）
			Advertisement.Initialize(gameId);
		}
	}

	public void ShowAd ()
	{
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		}
	}

	public void ShowRewardedAd ()
	{
		if (Advertisement.IsReady (this.rewardedVideo)) {
			// The panel is raised only once the placement is ready, and HandleShowResult closes
			// it.
			ManagerList.PopupManager.PopupDisablePanel ();

			var options = new ShowOptions {
				resultCallback = HandleShowResult
			};
			Advertisement.Show (this.rewardedVideo, options);
		}
	}

	private void HandleShowResult (ShowResult result)
	{
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			recoverHp (15);
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			recoverHp (10);
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}

		ManagerList.PopupManager.CloseDisablePanel ();
	}

	private void recoverHp (int addition)
	{
		var currentHp = ManagerList.HPManager.HP;
		ManagerList.HPManager.HP = currentHp + addition;
		//回復ポップアップ
		ManagerList.PopupManager.Popup (string.Format ("動画を鑑賞しました！\nひとみのスタミナが{0}回復しました", addition));
	}
}
