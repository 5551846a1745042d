/*
 * Sets this object's world X to one of two values from the left-hand preference, at Awake and
 * whenever UpdateHandMode is called, keeping Y and Z.
 */
using UnityEngine;

public class FoundationController : MonoBehaviour
{
   
    private const float RIGHT_HAND_X = -5.3f;
    private const float LEFT_HAND_X = -0.8f;

    private void Awake()
    {
        bool isLeftHand = Prefs.Instance.GetBool("left_hand_mode");
        UpdateHandMode(isLeftHand);
    }

    public void UpdateHandMode(bool isLeftHand)
    {
        Vector3 position = transform.position;
        position.x = isLeftHand ? LEFT_HAND_X : RIGHT_HAND_X;
        transform.position = position;
    }
}
