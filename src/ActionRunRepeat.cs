using UnityEngine;

/// <summary>
/// Runs the action the given number of times, restarting it each round; -1 repeats until
/// stopped. The next round starts on the frame after a round ends.
/// </summary>
public class ActionRunRepeat : ActionRun
{
    private ActionRun mAction;
    private int mTimes;
    private int mRounds;

    public ActionRunRepeat(MonoBehaviour host, ActionRun action, int times) : base(host)
    {
        mAction = action;
        mTimes = times;
    }

    protected override void OnStart()
    {
        mRounds = 0;
        mAction.Begin();
    }

    protected internal override bool Step(float dt)
    {
        if (!mAction.Step(dt))
        {
            return false;
        }
        mAction.Finish();
        mRounds++;
        if (mTimes >= 0 && mRounds >= mTimes)
        {
            return true;
        }
        mAction.Begin();
        return false;
    }

    public override void Stop()
    {
        base.Stop();
        mAction.Stop();
    }
}
