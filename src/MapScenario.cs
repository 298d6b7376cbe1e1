/*
 * Wraps a parsed MapScenarioModel with the run state that MapScenarioExecuter uses: a Waiter
 * holding the list scenarios still in progress, the list of started list scenarios, and running
 * and cancel flags. Name, initial scenario and scenario table are read straight from the model.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapScenario
{

    public MapScenario (MapScenarioModel model)
    {
        if (model == null)
        {
            Debug.LogWarning("MapScenarioModel == null");
            Model = new MapScenarioModel("Error", "Error", null);
        }
        else
        {
            Model = model;
        }
        Waiter = new Waiter();
        runningScenarios = new List<ListScenarioStruct>();
    }

    public MapScenarioModel Model{
        private set;get;
    }

    public string Name{
        get {
            return Model.Name;
        }
    }

    public string InitialScenarioName{
        get {
            return Model.InitialScenarioName;
        }
    }

    public Dictionary<string, ListScenarioModel> Scenario{
        get {
            return Model.Scenario;
        }
    }

    public List<ListScenarioStruct> runningScenarios{
        get;
        private set;
    }

    public bool IsRunning {
        get;
        set;
    }

    public bool IsCanceling{get;set;}

    public Waiter Waiter {get;set;}

    public void Cancel()
    {
        IsCanceling = true;
        // Marks the run as cancelling and cancels every list scenario reported through onExecuted.
        foreach (ListScenarioStruct lss in runningScenarios)
        {
            lss.Cancel();
        }
    }

    public void onExecuted (ListScenarioStruct lss)
    {
        runningScenarios.Add(lss);
    }

    public string ToText ()
    {
        string txt = "{mapName: " + Model.Name + ", initialScenarioName: " + Model.InitialScenarioName + "}";
        return txt;
    }

}
