/*
 * Persistent singleton that turns game requests into HTTP calls: GET for list, title, test and
 * service-state data, and JSON POST for skill data. Each public request method builds a URL or
 * body, then hands the processor and a DataType to a private helper. The helper creates a fresh
 * APIClient and runs its coroutine on this object, so the answer arrives later through the
 * processor, tagged with that DataType. Awake keeps the first instance alive across scene loads,
 * and later copies destroy themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class APIGateway : MonoBehaviour
{
    public static APIGateway Instance { get; private set; }
	private const string rootUrl = "https://api.example/api_dev/";
	private const string langUrl = "https://api.example/api_dev/data/language/";
	private const string saiminUrl = "https://api.example/api_dev/data/language/listscenario/saimin/";
	private const string listScenarioUrl = "https://api.example/api_dev/data/language/listscenario/";
	private const string shinriTestUrl = "https://api.example/api_dev/data/language/shinritest/?num=1";
	private const string titleListUrl = "https://api.example/api_dev/data/language/listscenario/list/title/";
	private const string gameDataUrl = "https://api.example/hitomi_game/hitomi_game/game_data.php";
	private const string maintenanceCheckURL = "https://status.example/ServiceState/HitomiPLUS/state/index.php";

    void Awake() {
		// DontDestroyOnLoadが付けられたものの中に自分がいるか
		if(DontDestroyManager.IsExist(gameObject.name)){
			// 自分がいるので自身を破棄する
			Debug.Log("is exist api gatewa");
			// A duplicate destroys itself and leaves Instance pointing at the surviving object.
			Destroy (gameObject);
		}else {
			// 自分がいないので追加して破棄されないようにする
			DontDestroyManager.AddDontDestroyObject (this.gameObject);
			Debug.Log ("APIGateway ...Awake");

			Instance = this;
			DontDestroyOnLoad (this);
		}
    }

	void Start () {
	}
	
	void Update () {
	}

	public void GetListScenario(IAPIDataProcessor processor, string title)
	{
		// title goes into the query string without URL escaping, so it must already be query-safe.
		string url = listScenarioUrl + "?title=" + title;
		GetDataFromServer( processor, url, DataType.ListScenario );
	}

	/// <summary>
	/// Each value travels unchanged through APIClient back to the processor, which lets one
	/// processor tell its responses apart.
	/// </summary>
	public enum DataType {
		ListScenario,
		TitleList,
		Shinri,
		MapScenario,
		MapScenarioList,
		SkillNormalList,
		ShortSkillNormalList,
		SkillRareList,
		ShortSkillRareList,
        ServiceState,
    }

	/// <summary>
	/// Maps each of the four skill list types to its skill_type string; for example, SkillRareList
	/// sends "SkillRare" and comes back tagged SkillRareList. Any other value only logs a warning,
	/// so no request starts and the processor gets no callback.
	/// </summary>
	public void GetSkillList(IAPIDataProcessor processor, DataType datatype)
	{
		switch ( datatype )
		{
			case DataType.SkillNormalList:
				GetMapScenarioList(processor, "SkillNormal", datatype);
				break;
			case DataType.SkillRareList:
				GetMapScenarioList(processor, "SkillRare", datatype);
				break;
			case DataType.ShortSkillNormalList:
				GetMapScenarioList(processor, "ShortSkillNormal", datatype);
				break;
			case DataType.ShortSkillRareList:
				GetMapScenarioList(processor, "ShortSkillRare", datatype);
				break;
			default:
				Debug.LogWarning("IllegalDataType ... " + datatype);
				break;
		}
	}

	/// <summary>
	/// Posts a JSON object with type, skill_type and a hash_game_data field that is recomputed on
	/// each call from RalvaliaUtils values; datatype defaults to MapScenarioList when the method is
	/// called directly.
	/// </summary>
	public void GetMapScenarioList(IAPIDataProcessor processor, string skillType, DataType datatype = DataType.MapScenarioList)
	{
		string url = gameDataUrl;
		Dictionary<string, string> post_data = new Dictionary<string, string>
		{
			{ "type", "get_skill_by_skill_type" },
			{ "skill_type", skillType },
			{ "hash_game_data", RalvaliaUtils.Sha256(RalvaliaUtils.PlaneStr, (RalvaliaUtils.Key + RalvaliaUtils.KeyGameData)) }
		};
		string post_data_str = JsonUtil.Serialize(post_data);
		PostToServer(processor, url, post_data_str, datatype);
	}

	/// <summary>
	/// Uses the same endpoint and hash as GetMapScenarioList, but asks for one skill's content by
	/// name and always reports back as MapScenario.
	/// </summary>
	public void GetMapScenario(IAPIDataProcessor processor, string skillName)
	{
		var post_data = new Dictionary<string, string>();
		post_data["type"] = "get_local_skill_content";
		post_data["skill_name"] = skillName;
		post_data["hash_game_data"] = RalvaliaUtils.Sha256(RalvaliaUtils.PlaneStr, (RalvaliaUtils.Key + RalvaliaUtils.KeyGameData));

		string url = gameDataUrl;
		string post_data_str = JsonUtil.Serialize(post_data);
		PostToServer(processor, url, post_data_str, DataType.MapScenario);
	}

    public void GetServiceState(IAPIDataProcessor p) {
        GetDataFromServer(p, maintenanceCheckURL, DataType.ServiceState);
    }

	public void GetShinriTest(IAPIDataProcessor processor)
	{
		string url = shinriTestUrl;
		GetDataFromServer(processor, url, DataType.Shinri);
	}

	public void GetListScenarioTitleList(IAPIDataProcessor processor, string type)
	{
		string url = titleListUrl + "?type=" + type;
		GetDataFromServer(processor, url, DataType.TitleList);
	}

	private void GetDataFromServer(IAPIDataProcessor processor, string url, DataType datatype)
	{
		// Coroutines run on this MonoBehaviour, so destroying or deactivating the gateway object
		// stops any requests still in flight.
		APIClient client = new APIClient(processor, datatype);
		Debug.Log(url);
		StartCoroutine(client.Get(url));
	}

	private void PostToServer(IAPIDataProcessor processor, string url, Dictionary<string, string> data, DataType datatype)
	{
		APIClient client = new APIClient(processor, datatype);
		// The dictionary overload sends its fields as a URL-encoded form instead of a JSON body.
		StartCoroutine(client.Post(url, data));
	}

	private void PostToServer(IAPIDataProcessor processor, string url, string data, DataType datatype)
	{
		APIClient client = new APIClient(processor, datatype);
		StartCoroutine(client.Post(url, data));
	}

	/// <summary>
	/// Uses the static Instance, so Awake must have run on a gateway first or this throws
	/// NullReferenceException.
	/// </summary>
	static public void TestGetMapScenario()
	{
		Debug.LogWarning("TestGetMapScenario");
		var processor = new TestAPIDataProcessor();
		Instance.GetMapScenario(processor, "LuckyItem");
	}
	
	static public void TestGetSkillList()
	{
		Debug.LogWarning("TestGetSkillList");
		var processor = new TestAPIDataProcessor();
		// The four requests run concurrently, each with its own processor, so their logs appear in
		// the order the responses arrive.
		Instance.GetSkillList(processor, DataType.SkillNormalList);
		processor = new TestAPIDataProcessor();
		Instance.GetSkillList(processor, DataType.SkillRareList);
		processor = new TestAPIDataProcessor();
		Instance.GetSkillList(processor, DataType.ShortSkillNormalList);
		processor = new TestAPIDataProcessor();
		Instance.GetSkillList(processor, DataType.ShortSkillRareList);
	}

	/// <summary>
	/// Logs the DataType and raw body on success; on error it logs only a fixed message, not the
	/// error text.
	/// </summary>
	public class TestAPIDataProcessor : IAPIDataProcessor 
	{
		public void ProcessAPIData(string data, APIGateway.DataType datatype)
		{
			Debug.LogWarning("TestAPIDataProcessor.ProcessAPIData");
			Debug.LogWarning(datatype.ToString());
			Debug.LogWarning(data);
		}

		public void APIDataErrorOccured(string errorText, APIGateway.DataType datatype)
		{
			Debug.LogWarning("APIDataErrorOccured");
		}
	}
}
