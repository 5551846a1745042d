/*
 * A UI click target that keeps a reference to the bottom menu bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackgroundController : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public BottomMenuBarController bottomMenuBar;
}
