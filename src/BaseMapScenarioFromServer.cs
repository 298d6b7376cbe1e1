using UnityEngine;

public class BaseMapScenarioFromServer: BaseMapScenario, IAPIDataProcessor
{
    private bool flagToExecute;

    private string scenarioName;

    private MapScenario struc;

    private bool isPausing;

    /// <summary>
    /// The fetch starts at construction, so the reply may arrive before or after Execute is called.
    /// </summary>
    public BaseMapScenarioFromServer(LocalScenarioManager manager, string scenarioName): base(manager)
    {
        this.scenarioName = scenarioName;
        APIGateway.Instance.GetMapScenario(this, this.scenarioName);
    }

    public void ProcessAPIData(string data, APIGateway.DataType datatype)
    {
        Debug.Log(data);
        if (datatype == APIGateway.DataType.MapScenario)
        {
            MapScenarioModel model = MapScenarioModel.ParseDataFromServer(data);
            if (model == null)
            {
                Debug.LogWarning("Failed to parse MapScenario");
                base.Cancel();
                return;
            }

            struc = new MapScenario(model);

            RegisterMapScenario(struc);

            // Execute was already requested, so the run starts now with the pause state it
            // recorded.
            if (flagToExecute)
            {
                base.Execute(isPausing);
            }
            else
            {
                Debug.LogWarning("completed to prepare executing scenairo ");
            }
            
            
        }
        else
        {
            Debug.LogWarning("Unexpected APIGateway.DataType " + datatype);
        }
    }

    /// <summary>
    /// Before the data arrives, only the request is recorded and ProcessAPIData starts the run.
    /// Once the data has arrived, calls go straight to the base class.
    /// </summary>
    public override void Execute(bool isPausing)
    {
        if (struc != null)
        {
            base.Execute(isPausing);
        }
        else
        {
            this.isPausing = isPausing;
            flagToExecute = true;
        }
    }

    /// <summary>
    /// A resume before the data arrives clears the recorded pause, so the run starts unpaused.
    /// </summary>
    public override void Resume()
    {
        isPausing = false;
        base.Resume();
    }

    /// <summary>
    /// A failed load ends the scenario through the manager.
    /// </summary>
    public void APIDataErrorOccured(string errorText, APIGateway.DataType datatype)
    {
        Debug.LogWarning("Failed to load Scenario["+ scenarioName + "]");
        base.Cancel();
    }
}
