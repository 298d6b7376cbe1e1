/*
 * Runs one MapScenario at a time as a scene singleton and reports its end to registered listeners.
 * Execute starts the map's initial list scenario through ListScenarioExecuter and registers it
 * with the map's Waiter; Next starts further named list scenarios the same way. Update checks
 * every frame and finishes the run once the Waiter has nothing waiting, while Finish ends it at
 * once. Finished clears the run, notifies listeners and then starts any scenario queued during the
 * run. Maps fetched from the server arrive in ProcessAPIData.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapScenarioExecuter: MonoBehaviour, IAPIDataProcessor
{

    public static MapScenarioExecuter Instance{get;private set;}

    private ListScenarioExecuter listScenarioExecuter = null;

    private MapScenario runningScenario;
    private MapScenario nextScenario;

    private void Awake()
    {
        // Instance and the listener list are set in Awake, so Execute and AddListener need this
        // object awake first. The list scenario executer is only fetched in Start.
        Instance = this;
        ls_listener = new List<IStateListener>();
    }

    void Start ()
    {
        listScenarioExecuter = ListScenarioExecuter.Instance;
        listScenarioExecuter.ToString();
    }

    void Update ()
    {
        // The run ends once every list scenario started for it is done, including those started
        // through Next.
        if (runningScenario != null && runningScenario.Waiter.GetNumWaiting() == 0)
        {
            Finished();
        }
    }

    public static MapScenarioExecuter GetInstance()
    {
        return Instance;
    }

    public bool IsRunning()
    {
        return runningScenario != null;
    }

    bool hasNext;

    public void HasNext()
    {
        hasNext = true;
    }

    bool isCanceling;

    /// <summary>
    /// While another run is active, the new scenario is kept in nextScenario only when setNext is
    /// true, and runs when that run finishes; otherwise it is ignored.
    /// </summary>
    public void Execute(MapScenario struc, bool setNext, bool force)
    {
        struc.ToString();
        if (IsRunning())
        {
            Debug.Log("IsRunning" + runningScenario.ToText());
            if (setNext)
            {
                nextScenario = struc;
                Debug.Log("setNext" + nextScenario.ToText());
            }
            return;
        }


        runningScenario = struc;
        isCanceling = false;

        Debug.Log("Execute .... "+ struc.ToText());

        if (struc.InitialScenarioName == null)
        {
            Debug.LogWarning("Failed to execute MapScenari because initialScenarioName is not registered");
            foreach (string name in struc.Scenario.Keys)
            {
                Debug.LogWarning("Contains... " + name);
            }
            return;
        }
        else if (!struc.Scenario.ContainsKey(struc.InitialScenarioName))
        {
            Debug.LogWarning("Failed to execute MapScenari because initialScenario[" + struc.InitialScenarioName + "] is not registered");
            foreach (string name in struc.Scenario.Keys)
            {
                Debug.LogWarning("Contains... " + name);
            }
            return;
        }

        ListScenarioStruct lss = new ListScenarioStruct(struc.Scenario[struc.InitialScenarioName]);

        listScenarioExecuter.ToString();
        listScenarioExecuter.ExecuteNext(lss, force);

        struc.Waiter.WaitFor(lss);

    }

    /// <summary>
    /// Executes MapScenario from server database.
    /// </summary>
    /// <param name="title">Title.</param>
    public void ExecuteFromServer (string title)
    {
        APIGateway.Instance.GetMapScenario(this, title);
    }

    public void Finish()
    {
        if (!IsRunning())
        {
            Debug.LogWarning("no scenario is running");
            return;
        }
        // Pending list scenarios are cancelled both in the executer and in the map before
        // listeners are told of the end.
        isCanceling = true;
        listScenarioExecuter.CancelListScenario();
        runningScenario.Cancel();
        Finished();
    }

    public void Cancel ()
    {
        Finish();
    }


    public ListScenarioStruct Next (string scenarioName)
    {
        Debug.Log("MapScenario Next [" + scenarioName + "]");
        // Returns null when nothing is running or the name is unknown; a key that maps to null
        // ends the whole run.
        if (runningScenario == null)
        {
            Debug.Log("runningScenario == null");
            return null;
        }
        
        if (!runningScenario.Scenario.ContainsKey(scenarioName))
        {
            Debug.LogWarning("Scenario [" + scenarioName + "] is not Registered");
            return null;
        }

        ListScenarioModel model = runningScenario.Scenario[scenarioName];
        if (model == null)
        {
            Debug.LogWarning("Scenario name[" +scenarioName+  "] is not found");
            Debug.LogWarning("Contained keys .... [");
            foreach (string key in runningScenario.Scenario.Keys)
            {
                Debug.LogWarning("\"" + key + "\"");
            }
            Debug.LogWarning("]");
            Finished();
            return null;
        }

        hasNext = true;

        ListScenarioStruct lss = new ListScenarioStruct(runningScenario.Scenario[scenarioName]);
        listScenarioExecuter.Execute(lss);
        // Registering with the Waiter keeps Update from finishing the map while this list scenario
        // is still going.
        runningScenario.Waiter.WaitFor(lss);

        return lss;
    }

    public void ProcessAPIData(string data, APIGateway.DataType datatype)
    {
        Debug.Log(data);
        if (datatype == APIGateway.DataType.MapScenario)
        {
            MapScenarioModel model = MapScenarioModel.ParseDataFromServer(data);
            MapScenario ms = new MapScenario(model);
            // setNext is true, so a map that arrives during another run is queued rather than
            // dropped.
            Execute(ms, true, true);
        }
    }

    public void APIDataErrorOccured(string errorText, APIGateway.DataType datatype)
    {
        Debug.LogWarning("Failed to get map scenario from server");
    }





    public interface IStateListener
    {
        void NotifiedState(State state);
    }

    public enum State
    {
        Finished,
    }

    private List<IStateListener> ls_listener;

    public void AddListener(IStateListener listener)
    {
        // ToString throws NullReferenceException for a null listener, so null is never added.
        listener.ToString();
        ls_listener.Add(listener);
    }

    public void RemoveListener(IStateListener listener)
    {
        listener.ToString();
        if( ls_listener.Contains(listener) )
        {
            ls_listener.Remove(listener);
        }
        else
        {
            Debug.LogWarning("this listener is not registered");
        }
    }

    private void Finished()
    {
        Debug.Log("MapScenario finished");
        
        // The run is cleared before listeners are called, so they see IsRunning false and may
        // start another run.
        runningScenario = null;
        // Iterating over a copy lets listeners remove themselves during the call, as
        // BaseMapScenario does.
        foreach (IStateListener li in ls_listener.ToArray())
        {
            li.NotifiedState(State.Finished);
        }
        // The scenario kept by setNext runs now.
        MapScenario next = nextScenario;
        nextScenario = null;
        if (next != null)
        {
            Execute(next, true, true);
        }
    }
}
