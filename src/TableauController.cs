using UnityEngine;

/// <summary>
/// The scene lays the column bases out for the right hand; the left-hand layout mirrors them
/// around the tableau's centre, so the columns run the other way.
/// </summary>
public class TableauController : MonoBehaviour
{
    private bool mLeftHand;

    private void Awake()
    {
        UpdateHandMode(Prefs.Instance.GetBool("left_hand_mode"));
    }

    public void UpdateHandMode(bool leftHand)
    {
        if (leftHand == mLeftHand)
        {
            return;
        }
        mLeftHand = leftHand;
        // Only local x changes; y and z keep their scene values.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform cardbase = transform.GetChild(i);
            Vector3 position = cardbase.localPosition;
            position.x = -position.x;
            cardbase.localPosition = position;
        }
    }
}
