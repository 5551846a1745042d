using UnityEngine;

/// <summary>
/// Moves the target to a world position. With a path set, the target follows the spline from its
/// start to its end instead of the straight line.
/// </summary>
public class ActionRunMoveTo : ActionRunTimed, IActionFiniteTime<Vector3>, IActionComponentTargeted<Transform>
{
    public Interpolator<Vector3> interpolator { get; set; }
    public Transform targetComponent { get; set; }
    public BezierSpline path { get; set; }

    private Vector3 mFrom;
    private Vector3 mTo;

    public ActionRunMoveTo(MonoBehaviour host, Transform target, Vector3 to, float duration) : base(host, duration)
    {
        targetComponent = target;
        mTo = to;
        interpolator = Vector3.Lerp;
    }

    protected override void OnStart()
    {
        base.OnStart();
        mFrom = targetComponent.position;
    }

    protected override void Apply(float progress)
    {
        if (path != null)
        {
            // The interpolator eases the spline parameter as it would ease 0..1.
            float t = interpolator(Vector3.zero, Vector3.one, progress).x;
            targetComponent.position = path.GetPoint(t);
        }
        else
        {
            targetComponent.position = interpolator(mFrom, mTo, progress);
        }
    }
}
