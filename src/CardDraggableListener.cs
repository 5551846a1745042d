using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns pointer input on a card, or on the stock base, into calls to listenerDelegate. A press
/// asks whether a drag may start, a drag moves this object under the pointer, and the release
/// reports whether it moved, so a tap ends with hasMoved false.
/// </summary>
public class CardDraggableListener : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public CardDragListenerDelegate listenerDelegate { get; set; }

    private bool mPressed;
    private bool mDragEnabled;
    private bool mHasMoved;
    /// <summary>
    /// From the pointer to the object, so the card keeps the spot where it was grabbed.
    /// </summary>
    private Vector3 mGrabOffset;

    public void OnPointerDown(PointerEventData data)
    {
        if (listenerDelegate == null)
        {
            return;
        }
        mPressed = true;
        mHasMoved = false;
        mGrabOffset = transform.position - PointerWorldPosition(data);
        mDragEnabled = listenerDelegate.OnCardDragWillBegin(gameObject, data);
        // Began is reported only for a drag that may go ahead; the stock base never gets it.
        if (mDragEnabled)
        {
            listenerDelegate.OnCardDragBegan(gameObject, data, mDragEnabled);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (!mPressed || !mDragEnabled)
        {
            return;
        }
        Vector3 target = PointerWorldPosition(data) + mGrabOffset;
        target.z = transform.position.z;
        Vector3 offset = target - transform.position;
        transform.position = target;
        mHasMoved = true;
        listenerDelegate.OnCardDragMoved(gameObject, data, offset);
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (!mPressed)
        {
            return;
        }
        mPressed = false;
        listenerDelegate.OnCardDragEnded(gameObject, data, mHasMoved);
    }

    private static Vector3 PointerWorldPosition(PointerEventData data)
    {
        return Camera.main.ScreenToWorldPoint(data.position);
    }
}
