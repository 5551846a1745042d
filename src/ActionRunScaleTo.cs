using UnityEngine;

/// <summary>
/// Changes the target's local scale to the given value.
/// </summary>
public class ActionRunScaleTo : ActionRunTimed
{
    private Transform mTarget;
    private Vector3 mFrom;
    private Vector3 mTo;

    public ActionRunScaleTo(MonoBehaviour host, Transform target, Vector3 to, float duration) : base(host, duration)
    {
        mTarget = target;
        mTo = to;
    }

    protected override void OnStart()
    {
        base.OnStart();
        mFrom = mTarget.localScale;
    }

    protected override void Apply(float progress)
    {
        mTarget.localScale = Vector3.Lerp(mFrom, mTo, progress);
    }
}
