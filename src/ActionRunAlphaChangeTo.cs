using UnityEngine;

/// <summary>
/// Fades an alpha to the given value.
/// </summary>
public class ActionRunAlphaChangeTo : ActionRunTimed
{
    private IAlphaPropertyAccessor mAccessor;
    private float mFrom;
    private float mTo;

    public ActionRunAlphaChangeTo(MonoBehaviour host, IAlphaPropertyAccessor accessor, float to, float duration) : base(host, duration)
    {
        mAccessor = accessor;
        mTo = to;
    }

    protected override void OnStart()
    {
        base.OnStart();
        mFrom = mAccessor.alpha;
    }

    protected override void Apply(float progress)
    {
        mAccessor.alpha = Mathf.Lerp(mFrom, mTo, progress);
    }
}
