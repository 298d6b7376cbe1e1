/// <summary>
/// Groups the serializable shapes of JSON sent to and received from the server. PostDataJSON and
/// SendScenarioInquiryJSON fill their user fields from ManagerList.UserManager when constructed, so
/// the user manager must be registered before either is created. Reply classes default every field
/// to an empty string, so a deserializer that fills only the keys present leaves absent ones as ""
/// rather than null. Every field is a string, including levels, counts and coordinates, so readers
/// convert them themselves.
/// </summary>
public static class JsonStructList
{
	/// <summary>
	/// Read from Application.version once, when this class is first touched, and then copied into
	/// each new PostDataJSON.
	/// </summary>
	public static string AppVersion = UnityEngine.Application.version;

	[System.Serializable]
	public class PostDataJSON
	{
		public string type;

		/// <summary>
		/// Captured when the object is constructed, so the payload keeps whatever ID the user
		/// manager held at that moment; a null UserManager throws here.
		/// </summary>
		public string user_id = ManagerList.UserManager.UserID;

		public string hash = System.String.Empty;

		public string version = JsonStructList.AppVersion;

		public string food_id = System.String.Empty;

		public string state = System.String.Empty;

		public string tp = System.String.Empty;

		public string input = System.String.Empty;

		public string outputs = System.String.Empty;

		public string coin = System.String.Empty;

		public string question = System.String.Empty;

		public string question_id = System.String.Empty;

		public string question_type = System.String.Empty;

		public string answer = System.String.Empty;

		public string scenario_name = System.String.Empty;

		public string pay_amount = System.String.Empty;

		public string consume_type = System.String.Empty;

		public string skill_name = System.String.Empty;

		public string level = System.String.Empty;

		public string coin_type = System.String.Empty;

		public string skill_type = System.String.Empty;

		public string draw_type = System.String.Empty;

		/// <summary>
		/// Like user_id, this is copied at construction rather than read at send time, so a token
		/// changed after creation is not picked up.
		/// </summary>
		public string token = ManagerList.UserManager.UserToken;

		public string max_hp = System.String.Empty;

		public string last_id = System.String.Empty;

		public string item_id = System.String.Empty;

		public string correct_data = System.String.Empty;

		public string incorrect_data = System.String.Empty;

		public string incorrect_data_type = System.String.Empty;

		public string skin_id = System.String.Empty;

		public string head_item_id = System.String.Empty;

		public string body_item_id = System.String.Empty;

		public string age = System.String.Empty;

		public string incorrect_item_log = System.String.Empty;

		public string incorrect_skill_log = System.String.Empty;

		public string os = System.String.Empty;

		public string receipt = System.String.Empty;

		public string hash_game_data = System.String.Empty;

		public string revision = System.String.Empty;

		public string tmp_token = System.String.Empty;

		/// <summary>
		/// Only type is set here; all other fields come from their initializers, which run before
		/// this body.
		/// </summary>
		public PostDataJSON(string type)
		{
			this.type = type;
		}
	}

	[System.Serializable]
	public class SendScenarioInquiryJSON
	{
		public string type = "run_scenario";

		public string user_id = ManagerList.UserManager.UserID;

		public string story;

		public string scenario;

		public SendScenarioInquiryJSON(string story, string scenario)
		{
			this.story = story;
			this.scenario = scenario;
		}
	}

	[System.Serializable]
	public class ReplyJSON
	{
		public string status = System.String.Empty;

		public string message = System.String.Empty;

		public string result = System.String.Empty;

		public string responseWith = System.String.Empty;

		public string choices = System.String.Empty;

		public string token = System.String.Empty;

		public string news_link = System.String.Empty;

		public string news_title = System.String.Empty;

		public string option = System.String.Empty;

		public string responsedFrom = System.String.Empty;

		public string tmp_token = System.String.Empty;

		public string level = System.String.Empty;

		public string hp = System.String.Empty;

		public string fp = System.String.Empty;

		public string tp = System.String.Empty;

		public string state = System.String.Empty;

		public string coin = System.String.Empty;

		public string free_coin = System.String.Empty;

		public string max_hp = System.String.Empty;

		public string question_id = System.String.Empty;

		public string questions = System.String.Empty;

		public string answers = System.String.Empty;

		public string date = System.String.Empty;

		public string main_text = System.String.Empty;

		public string transaction_id = System.String.Empty;
	}
        
	[System.Serializable]
	public class ReplyGameParameterJSON
	{
		public string status = System.String.Empty;

		public string level = System.String.Empty;

		public string hp = System.String.Empty;

		public string fp = System.String.Empty;

		public string tp = System.String.Empty;

		public string state = System.String.Empty;

		public string coin = System.String.Empty;
	}

	[System.Serializable]
	public class ReplyQuestionDataJSON
	{
		public string status = System.String.Empty;

		public string question_id = System.String.Empty;

		public string questions = System.String.Empty;

		public string answers = System.String.Empty;
	}

	[System.Serializable]
	public class ReplyScenarioInquiryJSON
	{
		public string story = System.String.Empty;

		public string scenario = System.String.Empty;

		public string content = System.String.Empty;

		public string scenario_amount = System.String.Empty;

		public string scenario_number = System.String.Empty;

		public string level = System.String.Empty;
	}

	[System.Serializable]
	public class GachaItemJSON
	{
		public string status = System.String.Empty;

		public string item_id = System.String.Empty;

		public string type = System.String.Empty;

		public string name = System.String.Empty;

		public string rank = System.String.Empty;

		public string coin = System.String.Empty;

		public string free_coin = System.String.Empty;
	}

	[System.Serializable]
	public class SkillJSON
	{
		public string skill_type = System.String.Empty;

		public string content = System.String.Empty;

		public string answer = System.String.Empty;

		public string choices = System.String.Empty;
	}

	[System.Serializable]
	public class ItemImageDataJSON
	{
		public string part = System.String.Empty;

		public string imagePath = System.String.Empty;
	}

	[System.Serializable]
	public class ItemPositionDataJSON
	{
		public string parent = System.String.Empty;

		public string position_x = System.String.Empty;

		public string position_y = System.String.Empty;

		public string position_z = System.String.Empty;

		public string scale_x = System.String.Empty;

		public string scale_y = System.String.Empty;

		public string scale_z = System.String.Empty;

		public string rotation_z = System.String.Empty;

		public string order = System.String.Empty;
	}

	private const string UserID = "YOUR_USER_ID";

	private const string AccountID = "YOUR_ACCOUNT_ID";

	private const string BotID = "YOUR_BOT_ID";

	private const string BotToken = "YOUR_BOT_TOKEN";

	private const string OSName = "Android";
}
