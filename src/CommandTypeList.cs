/*
 * Holds string identifiers for command names as public constants, loosely grouped by blank lines,
 * with Game-prefixed and item-related names gathered toward the end. Because they are const, each
 * value is copied into callers at compile time, so changing a value means rebuilding every
 * assembly that uses it.
 */
using UnityEngine;

public static class CommandTypeList {

	public const string Talk			= "chat";
	public const string Free			= "free";
	public const string Test			= "test";
	/// <summary>
	/// Constant names do not always mirror their values: ID maps to a new-user string here, and
	/// Gacha further down maps to draw_item, so search by value when matching text that comes from
	/// elsewhere.
	/// </summary>
	public const string ID				= "add_new_user";
	public const string Scenario		= "run_scenario";
	public const string GetNote			= "get_note";
	public const string Pay				= "pay";

	public const string AddSkill		= "add_skill";
	public const string GetPersonality 	= "get_personality";
	public const string SetLevel		= "set_level";
	public const string LoadUserData	= "load_user_data";
	public const string SetMaxHp		= "set_max_hp";

	public const string GetNotification = "get_notification";
	public const string SellItem		= "sell_item";

	public const string IncorrectData		= "incorrect_data";
	/// <summary>
	/// SetItem and GetAcquiredItems carry longer, user-prefixed values than their names suggest.
	/// </summary>
	public const string SetItem				="set_user_set_item";
	public const string GetAcquiredItems	="get_user_acquired_item";
	public const string IncorrectItem 		= "incorrect_item";
	public const string IncorrectSkill 		= "incorrect_skill";
	public const string LoadUserDataFromOldAppToken 		= "load_user_data_from_old_app_token";
	public const string IncreaseCoin 		= "increase_coin";
	public const string DecreaseCoin 		= "decrease_coin";
	public const string GetToken 		= "get_user_token";
	public const string CancelScenario				= "cancel_scenario";
	public const string SetNewUserToken 		= "set_new_user_token";
	public const string CheckUserToken 		= "check_token";

	public const string GetPersonalNotification = "get_personal_notification";
	public const string AddUserSkillLog = "user_skill_log";

	public const string GameParameter	= "game_param";
	/// <summary>
	/// GameTalk's value differs from Talk's value above, so the two are distinct identifiers
	/// despite their similar names.
	/// </summary>
	public const string GameTalk		= "talk";
	public const string GameHaveFood    = "have_food";
	public const string GameOpen		= "open";
	public const string GameChangeState = "change_state";
	public const string GetLog = "get_log";
	public const string GameSetTouch = "set_tp";
	public const string GameAddResponce = "add_response";
	public const string GameNewUser		= "new_user";
	public const string GameSetCoin		= "set_coin";
	public const string GameGetQuestions		= "get_questions";
	public const string GameGetAnswers		= "get_answers";

	public const string GameAddQuestion		= "add_question";
	public const string GameAddAnswer		= "add_answer";

	public const string GameData		= "game_data";

	public const string ItemList		= "get_item_list";
	public const string ItemIDList		= "get_all_item_id";
	public const string CheckItemUpdate	= "check_item_revision";
	public const string Gacha			= "draw_item";
	public const string GetSkill		= "get_skill";
	public const string VerifyIAP		= "verify_iap";

}
