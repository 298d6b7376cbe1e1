using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles one scenario branch at a time, from either a choice list or text input, and reports
/// running until its choice is handled and every waited-on step has finished.
/// </summary>
public class BranchProcessor : ISkillChoicesReceiver, IToWaitFor, ITextInputReceiver
{
	#region IToWaitFor implementation

	private Waiter waiter = new Waiter();
	#endregion
	
	private enum ProcessType{
		Initial,
		Finished,
		BranchChoices,
		BranchInput,
		RegisterChoices,
		Nothing
	}
	
	/// <summary>
	/// The values.
	/// </summary>
	private IList<string> values;
	
	/// <summary>
	/// The nexts.
	/// </summary>
	private IList<string> nexts;
	
	/// <summary>
	/// The map scenario executer.
	/// </summary>
	private MapScenarioExecuter mapScenarioExecuter;
	private Dictionary<string,string> dcRegister;
	private string keyRegister;
	
	/// <summary>
	/// The is running.
	/// </summary>
	private bool isRunning;
	
	/// <summary>
	/// The type.
	/// </summary>
	private ProcessType type;
	
	public BranchProcessor ()
	{
		this.type = ProcessType.Initial;
	}
	
	/// <summary>
	/// Stays true after Finished while any Next it waited for is still pending.
	/// </summary>
	public bool IsRunning ()
	{
		return this.isRunning || this.waiter.GetNumWaiting() != 0;
	}
	
	public void Cancel()
	{
		this.isRunning = false;
		this.waiter.Cancel();
	}
	
	public void processNothing(IList<string> choices)
	{
		this.type = ProcessType.Nothing;
		this.isRunning = true;
		SkillChoicesManager.Instance.SetChoices(this,choices);
	}
	
	/// <summary>
	/// Unregisters first, so input is received only once. If no value matches the text, no branch
	/// is followed, but the processor still finishes.
	/// </summary>
	public void TextInput(string text)
	{
		Debug.Log("TextInput : [" + text + "]");
		LocalScenarioManager.GetInstance().RemoveNextReceiver(this);
		if(type != ProcessType.BranchInput)
		{
			Debug.LogError("Illegal ProcessType ... [" + this.type.ToString() + "]");
			return;
		}
		for(int i=0; i < values.Count; ++i)
		{
			if(values[i] == text)
			{
				waiter.WaitFor(MapScenarioExecuter.Instance.Next(nexts[i]));
				break;
			}
		}
		Finished();
	}
	
	/// <summary>
	/// Run comes first so the processor is in BranchInput state before any input can arrive.
	/// </summary>
	public void ProcessBranchTextInput(IList<string> inputs, IList<string> nexts)
	{
		Run (ProcessType.BranchInput);
		LocalScenarioManager.GetInstance().AddNextReceiver(this);
		this.values = inputs;
		this.nexts = nexts;
	}
	
	/// <summary>
	/// Processes the branch.
	/// </summary>
	/// <param name='choices'>
	/// Choices.
	/// </param>
	/// <param name='nexts'>
	/// Nexts.
	/// </param>
	public void ProcessBranchChoices (IList<string> choices, IList<string> nexts, MapScenarioExecuter mapScenarioExecuter)
	{
		this.nexts = nexts;
		this.mapScenarioExecuter = mapScenarioExecuter;
		Run (ProcessType.BranchChoices);
		SkillChoicesManager.Instance.SetChoices (this, choices);
	}
	
	public void ProcessRegisterChoices(IList<string> choices, IList<string> values, Dictionary<string,string> dcRegister, string keyRegister)
	{
		// The ToString calls throw on a null argument before any state changes.
		choices.ToString();
		values.ToString();
		dcRegister.ToString();
		keyRegister.ToString();
		if(choices.Count != values.Count)
		{	
			Debug.LogWarning("choices.Count: " + choices.Count.ToString()
				+ ", valiues.Count:" + values.Count.ToString()+ " ;");
		}
		this.dcRegister = dcRegister;
		this.values = values;
		this.keyRegister = keyRegister;
		Run (ProcessType.RegisterChoices);
		SkillChoicesManager.Instance.SetChoices (this, choices);
	}
	
	/// <summary>
	/// Choosed the specified man and choiceId.
	/// </summary>
	/// <param name='man'>
	/// Man.
	/// </param>
	/// <param name='choiceId'>
	/// Choice identifier.
	/// </param>
	public void Choosed (SkillChoicesManager man, int choiceId)
	{
		switch (this.type)
		{
		case ProcessType.BranchChoices:
			// Sends a warning only for choiceId above the count; equal to the count still fails
			// the check below.
			if(this.nexts.Count < choiceId)
			{	
				Debug.LogWarning("Warning: nexts.Count: " + this.nexts.Count.ToString()
					+ ", choiceId: " + choiceId.ToString()+ " ;");
			}
			if(this.nexts.Count > choiceId)
			{
				this.waiter.WaitFor(this.mapScenarioExecuter.Next(this.nexts [choiceId]));

			} else
			{
				Debug.LogWarning("Failed ... too many value(choiceId:)" + choiceId.ToString());
			}
			break;
		case ProcessType.RegisterChoices:
			// A choiceId past the values registers nothing, and the processor still finishes.
			if(this.values.Count > choiceId)
			{
				this.dcRegister[this.keyRegister] = this.values [choiceId];
			} else
			{
				Debug.LogWarning("Failed ... too many value(choiceId:)" + choiceId.ToString());
			}
			break;
		case ProcessType.Nothing:
			break;
		default:
			Debug.LogWarning ("Invalid BranchProcessor State[" + this.type.ToString());
			break;
		}
		this.Finished ();
	}
	
	/// <summary>
	/// Canceled the specified man.
	/// </summary>
	/// <param name='man'>
	/// Man.
	/// </param>
	public void Canceled (SkillChoicesManager man)
	{
		this.Finished ();
	}
	
	/// <summary>
	/// Determines whether this instance is canceling.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is canceling; otherwise, <c>false</c>.
	/// </returns>
	public bool IsCanceling ()
	{
		// Canceling means no longer running, so a finished processor reads as canceling.
		return !this.IsRunning ();
	}
	
	/// <summary>
	/// Run the specified _type.
	/// </summary>
	/// <param name='_type'>
	/// _type.
	/// </param>
	private void Run(ProcessType _type)
	{
		this.type = _type;
		this.isRunning = true;
	}
	
	/// <summary>
	/// Finished this instance.
	/// </summary>
	private void Finished ()
	{
		Debug.Log("BranchProcessor.Finished");
		this.type = ProcessType.Finished;
		this.isRunning = false;
	}
}
