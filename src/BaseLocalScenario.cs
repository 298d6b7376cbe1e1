/*
 * Abstract base for local scenarios driven by a LocalScenarioManager. Subclasses implement
 * execute, next, pause and resume. Cancelling, the end-of-scenario notice and speech all go
 * through the shared manager.
 */
using UnityEngine;

public abstract class BaseLocalScenario: ILocalScenario
{
    protected LocalScenarioManager manager;
    public BaseLocalScenario (LocalScenarioManager _manager)
    {
        manager = _manager;
    }

    public abstract void Execute(bool isPausing);
    public abstract void Next(string userUtterance);

    public abstract void Resume();

    public abstract void Pause();

    public virtual void Cancel ()
    {
        Finished();
    }

    protected void Finished ()
    {
        manager.NotifyEndOfScenario();
    }

    protected void Say(string txt, float pitch = -1f, float range = -1f, float rate = -1f, float volume = -1f)
    {
        manager.Say(txt, pitch, range, rate, volume);
    }
}
