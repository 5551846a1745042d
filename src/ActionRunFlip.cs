using UnityEngine;

/// <summary>
/// Flips a card: turns the target through the angle to edge-on and on by the same angle, so
/// (0, 90, 0) turns it half round and the other face meets the camera. CardController and
/// RewardCardController pick the face from the forward vector.
/// </summary>
public class ActionRunFlip : ActionRunRotateBy
{
    public ActionRunFlip(MonoBehaviour host, Transform target, Vector3 angle, float duration)
        : base(host, target, angle * 2f, duration)
    {
    }
}
