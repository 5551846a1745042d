using UnityEngine;

/// <summary>
/// Does nothing for the given seconds.
/// </summary>
public class ActionRunWait : ActionRunTimed
{
    public ActionRunWait(MonoBehaviour host, float seconds) : base(host, seconds)
    {
    }

    protected override void Apply(float progress)
    {
    }
}
