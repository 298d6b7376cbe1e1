/*
 * Runs a map scenario as a local scenario by handing it to the shared MapScenarioExecuter, and
 * ends itself when the executer reports a state. A map scenario must be registered before Execute.
 * A pause requested at execute time delays the start until Resume, and isStarted keeps a resume
 * from starting the run twice. Cancel stops the executer first and then tells the manager the
 * scenario has ended.
 */
using UnityEngine;

public class BaseMapScenario: BaseLocalScenario, MapScenarioExecuter.IStateListener
{
    protected MapScenarioExecuter mapScenarioExecuter;

    protected MapScenario mapScenario;

    private bool isPausing;
    private bool isStarted;

    public BaseMapScenario (LocalScenarioManager manager): base(manager)
    {
        mapScenarioExecuter = MapScenarioExecuter.Instance;
    }

    public void RegisterMapScenario(MapScenario struc)
    {
        if (struc == null)
        {
            Debug.LogWarning("MapScenario is null");
            return;
        }
        Debug.Log("MapScenario is registered");
        mapScenario = struc;
    }

    public override void Execute(bool isPausing)
    {
        // Throws NullReferenceException when no map scenario was registered, so a missing
        // registration fails here.
        mapScenario.ToString();
        if (isPausing)
        {
            this.isPausing = true;
            return;
        }

        StartScenario();
    }

    public override void Next(string userUtterance)
    {

    }

    public override void Cancel()
    {
        mapScenarioExecuter.Cancel();
        Debug.Log("Finished");
        base.Cancel();
    }
    public override void Pause()
    {
        isPausing = true;
        Debug.LogWarning("Unimplemented");
    }

    public override void Resume()
    {
        if (isPausing)
        {
            isPausing = false;
            if (!isStarted)
            {
                StartScenario();
            }
        }
    }

    private void StartScenario()
    {
        isStarted = true;
        // The listener is added before the run starts so that the finish notice is not missed;
        // NotifiedState removes it again.
        mapScenarioExecuter.AddListener(this);
        mapScenarioExecuter.Execute(mapScenario, true, true);
    }

    /// <summary>
    /// Any state notice ends this scenario, since Finished is the only state.
    /// </summary>
    public void NotifiedState(MapScenarioExecuter.State state)
    {
        mapScenarioExecuter.RemoveListener(this);
        Debug.Log("BaseMapScenario ... Finished");
        Finished();
    }
}
