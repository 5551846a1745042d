/*
 * An action that runs for a set time and applies its progress (0 to 1) each frame. Duration 0
 * finishes on the first frame.
 */
using UnityEngine;

public abstract class ActionRunTimed : ActionRun
{
    public float duration { get; set; }

    private float mElapsed;

    protected ActionRunTimed(MonoBehaviour host, float duration) : base(host)
    {
        this.duration = duration;
    }

    protected override void OnStart()
    {
        mElapsed = 0;
    }

    protected internal override bool Step(float dt)
    {
        mElapsed += dt;
        float progress = duration > 0 ? Mathf.Clamp01(mElapsed / duration) : 1f;
        Apply(progress);
        return progress >= 1f;
    }

    /// <summary>Sets the target to the state at this progress.</summary>
    protected abstract void Apply(float progress);
}
