/*
 * Sends the game's commands to the server strictly one at a time, and routes each reply by the
 * type of the request it answers. Every request method builds a PostDataJSON stamped with the
 * shared hash, appends it to the queue and calls sendNext, which posts the head only when nothing
 * is out. ProcessAnswer takes the reply text, reads the head's type, drops the head, dispatches
 * through processReply and then sends the next queued command. Awake must run first: it builds
 * ServerList's table, adds the RalvaliaClient and computes the hash that command copies into each
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Sends the game's commands to the game server one at a time and hands each reply to the handler
/// that waits for it. Requests wait in a CommandQueue; the head is the one out, and its type tells
/// what the reply answers.
/// </summary>
public class RalvaliaGateway : MonoBehaviour {

	private RalvaliaClient client;
	private CommandQueue queue = new CommandQueue ();
	private string hash;
	/// <summary>
	/// The single-flight flag: true from the moment sendNext posts the head until ProcessAnswer or
	/// the IsAsking setter drops it.
	/// </summary>
	private bool isAsking = false;

	/// <summary>
	/// True while the head of the queue waits for its reply. Setting it false by hand (the retry
	/// popup's OK after a timeout) gives up on that request and sends the next one.
	/// </summary>
	public bool IsAsking {
		get { return isAsking; }
		set {
			// Only a change from true to false drops the head and moves on; any other assignment
			// just stores the value.
			if (isAsking && !value) {
				queue.Delete ();
				isAsking = false;
				sendNext ();
			}
			isAsking = value;
		}
	}

	void Awake () {
		// If another kept object of the same name exists, this one is a duplicate: it destroys
		// itself and returns before touching ManagerList, so the surviving gateway keeps its queue
		// and client.
		if (DontDestroyManager.IsExist (gameObject.name)) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		DontDestroyManager.AddDontDestroyObject (gameObject);
		ManagerList.RalvaliaGateway = this;
		// The URL table must exist before the first sendNext, since GetUrl reads it.
		ServerList.CreateDictionary ();
		client = gameObject.AddComponent<RalvaliaClient> ();
		InitHashValue ();
	}

	public void InitHashValue () {
		// Both inputs are constants, so the hash is the same for every request; command copies it
		// into each one.
		hash = RalvaliaUtils.Sha256 (RalvaliaUtils.PlaneStr, RalvaliaUtils.Key);
	}

	// -------------- Requests -----------------

	public void SendFree () { send (command (CommandTypeList.Free)); }

	public void Talk (string utterance) {
		// Like every request method here: build the command, fill the field it uses, queue it. A
		// request made while another is out waits; for example, Talk then SendLevel(3) gives two
		// posts, the second only after Talk's reply is processed.
		var c = command (CommandTypeList.Talk);
		c.input = utterance;
		send (c);
	}

	public void SendChangeState (int state) {
		var c = command (CommandTypeList.GameChangeState);
		c.state = state.ToString ();
		send (c);
	}

	public void SendLevel (int level) {
		var c = command (CommandTypeList.SetLevel);
		c.level = level.ToString ();
		send (c);
	}

	public void SendTouchPoint (int point) {
		var c = command (CommandTypeList.GameSetTouch);
		c.tp = point.ToString ();
		send (c);
	}

	public void SendGameDataFood (int food) {
		var c = command (CommandTypeList.GameHaveFood);
		c.food_id = food.ToString ();
		send (c);
	}

	public void SendGameParameter (string parameter) {
		var c = command (CommandTypeList.GameParameter);
		// GameParameter reuses the state field for its text.
		c.state = parameter;
		send (c);
	}

	public void SendMaxHp (int maxHp) {
		var c = command (CommandTypeList.SetMaxHp);
		c.max_hp = maxHp.ToString ();
		send (c);
	}

	public void SendAnswer (string questionId, string answer) {
		var c = command (CommandTypeList.GameAddAnswer);
		c.question_id = questionId;
		c.answer = answer;
		send (c);
	}

	public void GetNewID () { send (command (CommandTypeList.ID)); }

	public void GetNotification (string lastId) {
		var c = command (CommandTypeList.GetNotification);
		c.last_id = lastId;
		send (c);
	}

	public void GetPersonalNotification (string lastId) {
		var c = command (CommandTypeList.GetPersonalNotification);
		c.last_id = lastId;
		send (c);
	}

	public void GetAcquiredItem () { send (command (CommandTypeList.GetAcquiredItems)); }

	public void ReportInCorrectItem (string log) {
		var c = command (CommandTypeList.IncorrectItem);
		c.incorrect_item_log = log;
		send (c);
	}

	public void ReportInCorrectSkill (string log) {
		var c = command (CommandTypeList.IncorrectSkill);
		c.incorrect_skill_log = log;
		send (c);
	}

	public void GetNote () { send (command (CommandTypeList.GetNote)); }

	public void GetPersonality () { send (command (CommandTypeList.GetPersonality)); }

	public void RunScenario (string scenarioName) {
		var c = command (CommandTypeList.Scenario);
		c.scenario_name = scenarioName;
		send (c);
	}

	public void GetGachaItem (string drawType) {
		var c = command (CommandTypeList.Gacha);
		c.draw_type = drawType;
		send (c);
	}

	public void AddSkill (string skillName) {
		var c = command (CommandTypeList.AddSkill);
		c.skill_name = skillName;
		send (c);
	}

	public void SellItem (string itemId) {
		var c = command (CommandTypeList.SellItem);
		c.item_id = itemId;
		send (c);
	}

	/// <summary>
	/// Paid and free coins share one command type and differ only in coin_type; for example,
	/// DecreaseFreeCoin(3) posts DecreaseCoin with coin "3" and coin_type DiamondManager.FreeCoin.
	/// </summary>
	public void IncreaseCoin (int num) { sendCoin (CommandTypeList.IncreaseCoin, num, DiamondManager.PaidCoin); }
	public void IncreaseFreeCoin (int num) { sendCoin (CommandTypeList.IncreaseCoin, num, DiamondManager.FreeCoin); }
	public void DecreaseCoin (int num) { sendCoin (CommandTypeList.DecreaseCoin, num, DiamondManager.PaidCoin); }
	public void DecreaseFreeCoin (int num) { sendCoin (CommandTypeList.DecreaseCoin, num, DiamondManager.FreeCoin); }

	private void sendCoin (string type, int num, string coinType) {
		var c = command (type);
		c.coin = num.ToString ();
		c.coin_type = coinType;
		send (c);
	}

	public void CheckUserToken () { send (command (CommandTypeList.CheckUserToken)); }

	public void VerifyPurchase (string purchaseData) {
		var c = command (CommandTypeList.VerifyIAP);
		c.receipt = purchaseData;
		// Sent as the RuntimePlatform enum's name, such as "Android".
		c.os = Application.platform.ToString ();
		send (c);
	}

	public void GetTmporaryToken () { send (command (CommandTypeList.GetToken)); }

	public void LoadUserdata (string token) {
		var c = command (CommandTypeList.LoadUserData);
		c.tmp_token = token;
		send (c);
	}

	public void LoadUserdataFromOldAppToken (string token) {
		var c = command (CommandTypeList.LoadUserDataFromOldAppToken);
		c.tmp_token = token;
		send (c);
	}

	public void SetNewUserToken () { send (command (CommandTypeList.SetNewUserToken)); }

	public void SetHitomiAppearance (string skinId, string headItemId, string bodyItemId, int age) {
		var c = command (CommandTypeList.SetItem);
		c.skin_id = skinId;
		c.head_item_id = headItemId;
		c.body_item_id = bodyItemId;
		c.age = age.ToString ();
		send (c);
	}

	/// <summary>
	/// A reply known on the device (a taught word) is spoken without asking the server.
	/// </summary>
	public void SetReply (string reply) {
		// Bypasses the queue: it neither waits for nor changes isAsking.
		ManagerList.BehaviorManager.Say (reply);
	}

	private JsonStructList.PostDataJSON command (string type) {
		// Every request carries the hash set by InitHashValue; before Awake it is still null.
		var c = new JsonStructList.PostDataJSON (type);
		c.hash = hash;
		return c;
	}

	private void send (JsonStructList.PostDataJSON c) {
		queue.AddCommand (c);
		sendNext ();
	}

	private void sendNext () {
		if (isAsking || queue.IsEmpty ()) {
			return;
		}
		// The flag is set before Post, so any request made while this one is out only queues.
		isAsking = true;
		// The head is posted but stays in the queue; ProcessAnswer or the IsAsking setter removes
		// it, and its type is read back to route the reply.
		client.Post (ServerList.GetUrl ("ralvalia"), JsonUtility.ToJson (queue.GetCommand ()));
	}

	// -------------- Replies -----------------

	public void ProcessAnswer (string text) {
		// With nothing out, the text cannot be matched to a request, so it is dropped and nothing
		// more is sent.
		if (queue.IsEmpty ()) {
			Debug.LogWarning ("RalvaliaGateway: a reply with no request waiting");
			return;
		}
		// The type must be read before Delete, which removes the head it comes from.
		string type = queue.GetCommandType ();
		queue.Delete ();
		isAsking = false;
		// The finally keeps the queue moving when handling throws (a missing key or an unparsable
		// number); the exception still reaches the caller.
		try {
			processReply (type, text);
		} finally {
			sendNext ();
		}
	}

	private void processReply (string type, string text) {
		// reply is null when the text is not a JSON object; the branches that pass only text to a
		// manager do not read it.
		IDictionary reply = Json.Deserialize (text) as IDictionary;
		switch (type) {
		case CommandTypeList.Talk:
		case CommandTypeList.Free:
		case CommandTypeList.Scenario:
			speak (reply);
			break;
		case CommandTypeList.ID:
			// Both keys are read with ToString, so a reply lacking either throws here.
			ManagerList.UserManager.SaveUserID (reply ["result"].ToString (), reply ["token"].ToString ());
			break;
		case CommandTypeList.GetNotification:
			// The flag separates the personal feed (true) from the general one.
			ManagerList.NotificationManager.ParseResult (text, false);
			break;
		case CommandTypeList.GetPersonalNotification:
			ManagerList.NotificationManager.ParseResult (text, true);
			break;
		case CommandTypeList.GetAcquiredItems:
			ManagerList.UserManager.CheckUserAcquiredItems (text);
			ManagerList.PopupManager.CloseDisablePanel ();
			break;
		case CommandTypeList.GameParameter:
			setQuestions (reply);
			break;
		case CommandTypeList.SetMaxHp:
			// HP and coins change only on an ok reply; otherwise isOk has already shown the error
			// popup.
			if (isOk (reply)) {
				ManagerList.HPManager.AddHP ();
				commitCoins (JsonUtility.FromJson<JsonStructList.ReplyJSON> (text));
			}
			break;
		case CommandTypeList.GetNote:
			ManagerList.NoteManager.SaveNote (text);
			ManagerList.PopupManager.PopupNote ();
			break;
		case CommandTypeList.GetPersonality:
			ManagerList.PopupManager.PopupSetting (text);
			break;
		case CommandTypeList.Gacha:
			if (!isOk (reply)) {
				break;
			}
			// The gacha reply carries the new totals, which are set directly rather than through
			// commitCoins, so UpdateNum is not called and the disable panel is not closed here.
			var item = JsonUtility.FromJson<JsonStructList.GachaItemJSON> (text);
			UserItemList.AddUserItem (item.item_id);
			DiamondManager.Instance.SetAllNum (int.Parse (item.coin), int.Parse (item.free_coin));
			ManagerList.GatyaManager.SetNewItemInformation (item.item_id);
			break;
		case CommandTypeList.AddSkill:
			if (isOk (reply)) {
				UserSkillList.AddSkill (reply ["skill_name"].ToString ());
				commitCoins (JsonUtility.FromJson<JsonStructList.ReplyJSON> (text));
			}
			break;
		case CommandTypeList.IncreaseCoin:
		case CommandTypeList.DecreaseCoin:
			commitCoins (JsonUtility.FromJson<JsonStructList.ReplyJSON> (text));
			break;
		case CommandTypeList.CheckUserToken:
			// Unlike isOk, a failure here shows the error popup without the server's message; only
			// ok goes on to the purchase.
			if (reply ["status"].ToString () == "ok") {
				ManagerList.IAPManager.BuyDiamond ();
			} else {
				ManagerList.PopupManager.PopupError ();
			}
			break;
		case CommandTypeList.VerifyIAP:
			if (isOk (reply)) {
				// The pending purchase is confirmed with the server's transaction id before the
				// coins are committed.
				ManagerList.IAPManager.ConfirmPendingPurchase (reply ["transaction_id"].ToString ());
				commitCoins (JsonUtility.FromJson<JsonStructList.ReplyJSON> (text));
			}
			break;
		case CommandTypeList.GetToken:
			ManagerList.LoadAccountManager.DisplayTemporaryToken (reply ["tmp_token"].ToString ());
			ManagerList.PopupManager.CloseDisablePanel ();
			break;
		case CommandTypeList.LoadUserData:
		case CommandTypeList.LoadUserDataFromOldAppToken:
			ManagerList.LoadAccountManager.ParseLoadedUserData (text);
			break;
		case CommandTypeList.SetNewUserToken:
			ManagerList.UserManager.SaveUserToken (reply ["token"].ToString ());
			break;
		default:
			// Any other type, such as SetLevel or SellItem, has no handler and is only logged.
			Debug.Log ("RalvaliaGateway: " + type + " " + text);
			break;
		}
	}

	/// <summary>
	/// The character says the reply (a scenario's lines one after another); with choices, they
	/// show on the choice panel once she has said it.
	/// </summary>
	private void speak (IDictionary reply) {
		// A list result is a scenario's lines: each is said in turn, and news and choices are not
		// read.
		IList lines = reply ["result"] as IList;
		if (lines != null) {
			foreach (object line in lines) {
				ManagerList.BehaviorManager.Say (line.ToString ());
			}
			return;
		}
		if (reply.Contains ("news_link")) {
			ManagerList.UIManager.SetNewsInfo (reply ["news_link"].ToString ());
		}
		IList choices = reply.Contains ("choices") ? reply ["choices"] as IList : null;
		string type = string.Empty;
		// Choices are handed over before Say so the panel has its text when speech ends; for
		// example, {"result":"Hi","choices":["Yes","No"]} sets two choices and says "Hi" with type
		// TouchPanel, while absent or empty choices keep the empty type.
		if (choices != null && choices.Count > 0) {
			ManagerList.PopupManager.SetChoicesText (choices);
			type = "TouchPanel";
		}
		ManagerList.BehaviorManager.Say (reply ["result"].ToString (), type);
	}

	private void setQuestions (IDictionary reply) {
		ManagerList.QuestionManager.SetQuestions (jsonList (reply, "questions"));
		ManagerList.QuestionManager.SetAnswers (jsonList (reply, "answers"));
	}

	private static List<string> jsonList (IDictionary reply, string key) {
		var list = new List<string> ();
		// A missing key or a non-list value gives an empty list, never null. Each item is turned
		// back into a JSON string, so [{"id":1}] gives the single string {"id":1}.
		IList items = reply.Contains (key) ? reply [key] as IList : null;
		if (items != null) {
			foreach (object item in items) {
				list.Add (Json.Serialize (item));
			}
		}
		return list;
	}

	/// <summary>
	/// True for a reply whose status is ok; any other shows the server's message on the error popup.
	/// </summary>
	private bool isOk (IDictionary reply) {
		// Because of "as string", a missing or non-string status counts as failure; the message
		// may then be null.
		if (reply ["status"] as string == "ok") {
			return true;
		}
		ManagerList.PopupManager.PopupError (reply ["message"] as string);
		return false;
	}

	/// <summary>
	/// The prepared diamond counts are committed, and replaced by the server's where they differ.
	/// </summary>
	private void commitCoins (JsonStructList.ReplyJSON reply) {
		DiamondManager diamond = DiamondManager.Instance;
		diamond.UpdateNum ();
		// int.Parse throws on a missing or non-numeric count, and the disable panel then stays
		// open.
		int coin = int.Parse (reply.coin);
		int freeCoin = int.Parse (reply.free_coin);
		// Either count differing replaces both; for example, local counts of 10 paid and 5 free
		// against a reply of 10 and 6 call SetAllNum(10, 6).
		if (!diamond.CheckDiamondNum (coin) || !diamond.CheckFreeDiamondNum (freeCoin)) {
			diamond.SetAllNum (coin, freeCoin);
		}
		ManagerList.PopupManager.CloseDisablePanel ();
	}

	/// <summary>
	/// Nothing sends the parts-image request that this would answer; the reply is only logged.
	/// </summary>
	public void ProcessHitomiPartsImage (string text) {
		Debug.Log ("RalvaliaGateway: parts image " + text);
	}
}
