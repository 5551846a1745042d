using UnityEngine;

/// <summary>
/// Runs the actions one after another. The next one starts in the frame the previous one
/// finishes, so calls after a finished action happen at once.
/// </summary>
public class ActionRunSequence : ActionRun
{
    private ActionRun[] mActions;
    private int mIndex;

    public ActionRunSequence(MonoBehaviour host, params ActionRun[] actions) : base(host)
    {
        mActions = actions;
    }

    protected override void OnStart()
    {
        mIndex = 0;
        if (mActions.Length > 0)
        {
            mActions[0].Begin();
        }
    }

    protected internal override bool Step(float dt)
    {
        while (mIndex < mActions.Length)
        {
            if (!mActions[mIndex].Step(dt))
            {
                return false;
            }
            mActions[mIndex].Finish();
            mIndex++;
            // The frame's time went to the finished action.
            dt = 0;
            if (mIndex < mActions.Length)
            {
                mActions[mIndex].Begin();
            }
        }
        return true;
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
