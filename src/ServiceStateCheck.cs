/*
 * Asks APIGateway for the service status and records two states: how far the exchange has got
 * (Initial, Waiting, Completed or Failed) and the parsed service state (Unknown, Maintenance or
 * Available). The instance persists across scene loads and is reached through Instance. APIGateway
 * calls back through the IAPIDataProcessor methods, where a ServiceState response is parsed from
 * its JSON state key and errors mark the exchange Failed. The static Test lets callers poll until
 * an answer is settled and then read ServiceState.
 */
using UnityEngine;

public class ServiceStateCheck : MonoBehaviour, IAPIDataProcessor
{
    private const string JsonKey = "state";

    /// <summary>
    /// Points at the last instance whose Awake ran; Test reads the states through it.
    /// </summary>
    public static ServiceStateCheck Instance { get; private set; }

    public enum CommunicationStates {
        Initial,
        Waiting,
        Completed,
        Failed,
    }

    public CommunicationStates CommunicationState { get; private set; }

    public enum ServiceStates {
        Unknown,
        Maintenance,
        Available,
    }

    public ServiceStates ServiceState { get; private set; }

    void Awake()
    {
        Transit(CommunicationStates.Initial);
        Transit(ServiceStates.Unknown);

        Instance = this;
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Marks the exchange as Waiting and asks APIGateway for the status, passing this object as the
    /// callback target. ServiceState keeps its previous value until a response is parsed.
    /// </summary>
    public void RequestServiceState()
    {
        Debug.Log("RequestServiceState");
        Transit(CommunicationStates.Waiting);
        APIGateway.Instance.GetServiceState(this);
    }

    void IAPIDataProcessor.APIDataErrorOccured(string errorText, APIGateway.DataType datatype)
    {
        // Any error marks the exchange Failed, even for an unexpected data type, which is only
        // logged.
        Transit(CommunicationStates.Failed);

        if (datatype != APIGateway.DataType.ServiceState) {
            Debug.LogWarning("Unexpected APIGateway datatype: [" + datatype + "]");
            Debug.LogWarning("ErrorText: [" + errorText + "]");
        }
    }

    void IAPIDataProcessor.ProcessAPIData(string data, APIGateway.DataType datatype)
    {
        // Responses of other types are ignored and leave the state at Waiting.
        if (datatype != APIGateway.DataType.ServiceState) {
            Debug.LogWarning("Unexpected APIGateway datatype: [" + datatype + "]");
            return;
        }

        // Completed is set before parsing, so an unreadable body ends as Completed with Unknown.
        Transit(CommunicationStates.Completed);

        var nextState = ParseTextFromServer(data);
        Transit(nextState);
    }

    /// <summary>
    /// Reads the state key from the JSON and matches its text case-sensitively; unparseable text, a
    /// missing key or any other value all give Unknown.
    /// </summary>
    ServiceStates ParseTextFromServer(string text)
    {
        var dc = JsonUtil.ToDictionary(text);
        if (dc == null) {
            Debug.LogWarning("dc == null");
            return ServiceStates.Unknown;
        }

        if (!dc.ContainsKey(JsonKey)) {
            Debug.LogWarning("Unexpected response: [" + text + "]");
            return ServiceStates.Unknown;
        }

        var s = (string)dc[JsonKey];

        switch (s) {
        case "Available":
            return ServiceStates.Available;
        case "Maintenance":
            return ServiceStates.Maintenance;
        default:
            Debug.LogWarning("Unexpected state name: [" + s + "]");
            return ServiceStates.Unknown;
        }
    }

    void Transit(CommunicationStates nextState)
    {
        this.CommunicationState = nextState;
    }

    void Transit(ServiceStates nextState)
    {
        this.ServiceState = nextState;

        switch (nextState) {
        case ServiceStates.Maintenance:
            break;

        case ServiceStates.Available:
            break;

        case ServiceStates.Unknown:
            break;
        }
    }

    /// <summary>
    /// Returns true once an answer is settled, meaning the exchange failed or completed, and false
    /// while no request was sent or the response is pending.
    /// </summary>
    public static bool Test()
    {
        var self = ServiceStateCheck.Instance;

        switch (self.CommunicationState) {
        case CommunicationStates.Initial:
            DebugLog("ServiceStateCheck：まだサーバにリクエストを送ってない");
            return false;

        case CommunicationStates.Waiting:
            DebugLog("ServiceStateCheck：サーバのレスポンスを待ってる");
            return false;

        case CommunicationStates.Failed:
            DebugLog("ServiceStateCheck：サーバとのやりとりに失敗");
            return true;

        case CommunicationStates.Completed:
            DebugLog("ServiceStateCheck：通信成功");
            break;
        }

        switch (self.ServiceState) {
        case ServiceStates.Available:
            DebugLog("ServiceStateCheck：サービス利用可能");
            return true;

        case ServiceStates.Maintenance:
            DebugLog("ServiceStateCheck：メンテナンス中");
            return true;

        case ServiceStates.Unknown:
            Debug.LogWarning("不正な値が返ってきた");
            return true;
        }

        return false;
    }

    static void DebugLog(string text)
    {
        // Messages are printed only when print is true.
        var print = false;

        if (print) {
            Debug.Log(text);
        }
    }
}
