using UnityEngine;

/// <summary>
/// Calls a function once and finishes in the same frame.
/// </summary>
public class ActionRunCallFunc : ActionRun
{
    public delegate void CallFunc();

    private CallFunc mFunc;

    public ActionRunCallFunc(MonoBehaviour host, CallFunc func) : base(host)
    {
        mFunc = func;
    }

    protected internal override bool Step(float dt)
    {
        mFunc();
        return true;
    }
}
