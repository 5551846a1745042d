using UnityEngine;

/// <summary>
/// Throws the target: from its position with the start velocity under a constant acceleration,
/// for the given time.
/// </summary>
public class ActionRunThrow : ActionRunTimed
{
    private Transform mTarget;
    private Vector3 mVelocity;
    private Vector3 mAccel;
    private Vector3 mFrom;

    public ActionRunThrow(MonoBehaviour host, Transform target, Vector3 velocity, Vector3 accel, float duration) : base(host, duration)
    {
        mTarget = target;
        mVelocity = velocity;
        mAccel = accel;
    }

    protected override void OnStart()
    {
        base.OnStart();
        mFrom = mTarget.position;
    }

    protected override void Apply(float progress)
    {
        float t = progress * duration;
        mTarget.position = mFrom + mVelocity * t + mAccel * (0.5f * t * t);
    }
}
