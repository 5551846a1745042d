/*
 * Runs its child actions in parallel. OnStart begins every child, and each Step advances only the
 * children still running, calling Finish on each child in the step where it reports completion.
 * The spawn reports done once no child is left running, so with no children it finishes on its
 * first step. Stop stops the spawn and then every child.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the actions all at once; finishes when the last of them does.
/// </summary>
public class ActionRunSpawn : ActionRun
{
    private List<ActionRun> mActions;
    /// <summary>
    /// One flag per child, sized in OnStart, so a finished child is neither stepped nor finished
    /// again.
    /// </summary>
    private bool[] mDone;

    public ActionRunSpawn(MonoBehaviour host, params ActionRun[] actions) : this(host, new List<ActionRun>(actions))
    {
    }

    public ActionRunSpawn(MonoBehaviour host, List<ActionRun> actions) : base(host)
    {
        mActions = new List<ActionRun>(actions);
    }

    protected override void OnStart()
    {
        mDone = new bool[mActions.Count];
        foreach (ActionRun action in mActions)
        {
            action.Begin();
        }
    }

    protected internal override bool Step(float dt)
    {
        bool allDone = true;
        for (int i = 0; i < mActions.Count; i++)
        {
            if (mDone[i])
            {
                continue;
            }
            if (mActions[i].Step(dt))
            {
                mDone[i] = true;
                mActions[i].Finish();
            }
            else
            {
                allDone = false;
            }
        }
        return allDone;
    }

    public override void Stop()
    {
        base.Stop();
        foreach (ActionRun action in mActions)
        {
            action.Stop();
        }
    }
}
