using UnityEngine;

/// <summary>
/// Sends the game's commands to the game server and hands each reply to the handler that waits for
/// it. The requests and replies are written by the Gateway issue; until then each member sends
/// nothing.
/// </summary>
public class RalvaliaGateway : MonoBehaviour {

	public bool IsAsking { get; set; }

	void Awake () {
		if (DontDestroyManager.IsExist (gameObject.name)) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		DontDestroyManager.AddDontDestroyObject (gameObject);
		ManagerList.RalvaliaGateway = this;
	}

	public void SendFree () { }
	public void Talk (string utterance) { }
	public void SendChangeState (int state) { }
	public void SendLevel (int level) { }
	public void SendTouchPoint (int point) { }
	public void SendGameDataFood (int food) { }
	public void SendGameParameter (string parameter) { }
	public void SendMaxHp (int maxHp) { }
	public void SendAnswer (string questionId, string answer) { }
	public void GetNewID () { }
	public void GetNotification (string type) { }
	public void GetPersonalNotification (string type) { }
	public void GetAcquiredItem () { }
	public void ReportInCorrectItem (string itemId) { }
	public void ReportInCorrectSkill (string skillName) { }
	public void GetNote () { }
	public void RunScenario (string scenarioName) { }
	public void GetGachaItem (string drawType) { }
	public void AddSkill (string skillName) { }
	public void SellItem (string itemId) { }
	public void IncreaseCoin (int num) { }
	public void IncreaseFreeCoin (int num) { }
	public void DecreaseCoin (int num) { }
	public void DecreaseFreeCoin (int num) { }
	public void CheckUserToken () { }
	public void VerifyPurchase (string purchaseData) { }
	public void GetTmporaryToken () { }
	public void LoadUserdata (string token) { }
	public void LoadUserdataFromOldAppToken (string token) { }
	public void InitHashValue () { }
	public void SetNewUserToken () { }
	public void SetHitomiAppearance (string skin, string item, string position, int rank) { }
	public void SetReply (string reply) { }
	public void ProcessAnswer (string text) { }
	public void ProcessHitomiPartsImage (string text) { }
}
