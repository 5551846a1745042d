/*
 * Base of the per-frame actions. Run() drives the action as a coroutine on its host, so it dies
 * with the host; composites drive their children frame by frame through Begin/Step/Finish.
 */
using System.Collections;
using UnityEngine;

public abstract class ActionRun
{
    public delegate void DoneCallback(ActionRun action);
    public delegate void StartCallback(ActionRun action);

    /// <summary>Called when the action finishes (not when it is stopped).</summary>
    public DoneCallback doneCallback { get; set; }

    /// <summary>Called when the action starts, before it reads its starting values.</summary>
    public StartCallback startCallback { get; set; }

    protected MonoBehaviour mHost;
    private Coroutine mCoroutine;

    protected ActionRun(MonoBehaviour host)
    {
        mHost = host;
    }

    /// <summary>
    /// Starts on the host's next frame; each frame then advances by Time.deltaTime.
    /// </summary>
    public void Run()
    {
        mCoroutine = mHost.StartCoroutine(RunFrames());
    }

    /// <summary>
    /// Stops the action and its children; no done callback follows.
    /// </summary>
    public virtual void Stop()
    {
        if (mCoroutine != null)
        {
            mHost.StopCoroutine(mCoroutine);
            mCoroutine = null;
        }
    }

    private IEnumerator RunFrames()
    {
        yield return null;
        Begin();
        while (!Step(Time.deltaTime))
        {
            yield return null;
        }
        // A callback during the last step may have stopped this action.
        if (mCoroutine != null)
        {
            mCoroutine = null;
            Finish();
        }
    }

    internal void Begin()
    {
        if (startCallback != null)
        {
            startCallback(this);
        }
        OnStart();
    }

    internal void Finish()
    {
        if (doneCallback != null)
        {
            doneCallback(this);
        }
    }

    /// <summary>Reads the starting values.</summary>
    protected virtual void OnStart()
    {
    }

    /// <summary>Advances one frame of dt seconds; returns true once finished.</summary>
    protected internal abstract bool Step(float dt);
}
