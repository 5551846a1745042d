using UnityEngine;

/// <summary>
/// Turns the target by the given euler angles (degrees) about its own axes.
/// </summary>
public class ActionRunRotateBy : ActionRunTimed
{
    protected Transform mTarget;
    protected Vector3 mBy;
    private Quaternion mFrom;

    public ActionRunRotateBy(MonoBehaviour host, Transform target, Vector3 by, float duration) : base(host, duration)
    {
        mTarget = target;
        mBy = by;
    }

    protected override void OnStart()
    {
        base.OnStart();
        mFrom = mTarget.rotation;
    }

    protected override void Apply(float progress)
    {
        mTarget.rotation = mFrom * Quaternion.Euler(mBy * progress);
    }
}
