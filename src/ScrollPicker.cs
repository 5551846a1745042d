/*
 * A horizontal picker built on ScrollRect that centres one item at a time. AddAllChildren lays the
 * items out in a row, padded so that the first and last can both reach the viewport centre. Every
 * frame, Update marks the item nearest the centre as focused and reports each change through
 * onItemFocused. After a drag, the scroll position is animated toward a neighbouring item or the
 * current one, depending on the drag velocity. All items share one ToggleGroup taken from this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScrollPicker : ScrollRect
{
    private enum ContainerType
    {
        Start,
        Middle,
        End,
    }

    public abstract class ScrollPickItem : MonoBehaviour
    {
        public abstract Toggle toggle { get; }
    }

    float paddingLeft;
    float paddingRight;

    List<ScrollPickItem> childrenContainers = new List<ScrollPickItem>();

    int mFocusedIndex;
    public int focusedIndex
    {
        get
        {
            return mFocusedIndex;
        }
    }
    public Action<int> onItemFocused {get; set;}

    bool scrollingToItem;
    bool dragging;
    public ToggleGroup toggleGroup;

    /// <summary>
    /// Units moved per frame, converted below into a normalized step. The speed depends on frame
    /// rate, not elapsed time.
    /// </summary>
    const float scrollingToItemSpeed = 80.0f;
    float targetPosition;

    void Awake()
    {
        toggleGroup = GetComponent<ToggleGroup>();
    }

    void Update()
    {
        UpdateFocusedItem();
        if (scrollingToItem)
        {
            // For example, a content width of 2000 gives a step of 0.04 per frame.
            float scrollSpeed = scrollingToItemSpeed / content.rect.width;
            if (horizontalNormalizedPosition < targetPosition)
            {
                horizontalNormalizedPosition = Mathf.Min(horizontalNormalizedPosition + scrollSpeed, targetPosition);
                // Min and Max clamp at the target, so the position lands on it exactly and the
                // animation stops.
                if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                {
                    scrollingToItem = false;
                }
            }
            else
            {
                horizontalNormalizedPosition = Mathf.Max(horizontalNormalizedPosition - scrollSpeed, targetPosition);
                if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                {
                    scrollingToItem = false;
                }
            }
        }
    }

    private void UpdateFocusedItem()
    {
        // Stays −1 when the picker has no items, in which case no focus change is reported.
        int focusedIndex = -1;
        float closestDist = Mathf.Infinity;
        for(int i=0;i<childrenContainers.Count;i++)
        {
            float distToCenter = DistFromChildToCenterOfViewPort(i);
            if (distToCenter < closestDist)
            {
                focusedIndex = i;
                closestDist = distToCenter;
            }
        }

        // Reports only changes, so sitting on the same item fires the callback once.
        if (focusedIndex != -1 && focusedIndex != this.focusedIndex)
        {
            mFocusedIndex = focusedIndex;
            OnItemFocused(focusedIndex);
        }
    }

    public void ScrollToItem(int index)
    {
        targetPosition = CalcNormalizedPosition(index);
        // No animation starts when the target already matches the current position.
        if (!Mathf.Approximately(targetPosition, horizontalNormalizedPosition))
        {
            scrollingToItem = true;
        }
    }

    public void AddAllChildren(List<ScrollPickItem> children)
    {
        // New items are appended, and the layout loop below repositions every item, old and new,
        // using the first new item's width for all of them.
        childrenContainers.AddRange(children);
        if (children.Count > 0)
        {
            foreach (var item in children)
            {
                item.toggle.group = toggleGroup;
            }
            float itemWidth = children[0].GetComponent<RectTransform>().rect.width;
            // Padding is half the viewport minus half an item. For example, a viewport of 800 and
            // items of 200 give padding of 300 on each side, and 5 items make the content 1000 +
            // 600 = 1600 wide.
            paddingLeft = paddingRight = viewport.rect.width * 0.5f - itemWidth * 0.5f;
            float contentWidth = itemWidth * children.Count + paddingLeft + paddingRight;
            content.offsetMax = new Vector2(contentWidth, content.offsetMax.y);
            float posX = paddingLeft;
            foreach (var item in childrenContainers)
            {
                var rt = item.GetComponent<RectTransform>();
                // Each anchor is pinned at the item's centre as a fraction of the content width,
                // and the offsets keep its size around that point. For example, the first item's
                // centre at 300 + 100 = 400 gives an anchor x of 0.25 in a 1600-wide content.
                rt.anchorMax = rt.anchorMin = new Vector2((posX + rt.rect.width * 0.5f) / content.rect.width, 0.5f);
                rt.offsetMin = new Vector2(-rt.rect.width * 0.5f, -rt.rect.height * 0.5f);
                rt.offsetMax = new Vector2(rt.rect.width * 0.5f, rt.rect.height * 0.5f);

                posX += rt.rect.width;
            }
        }
    }

    public void RemoveAllChildren()
    {
        childrenContainers.Clear();
        // Unparents the items but does not destroy them. The focused index is not reset here.
        content.DetachChildren();
    }

    public void FocusIndex(int index)
    {
        // Jumps straight to the item without animating and sets the focus directly, so
        // UpdateFocusedItem sees no change and onItemFocused is not raised for this index.
        targetPosition = horizontalNormalizedPosition = CalcNormalizedPosition(index);
        mFocusedIndex = index;
    }

    public void SelectIndex(int index)
    {
        // Because each toggle belongs to the shared group, switching one on is handled by the
        // group's rules for the others.
        childrenContainers[index].toggle.isOn = true;
    }

    public void DeselectIndex(int index)
    {
        childrenContainers[index].toggle.isOn = false;
    }

    public ScrollPickItem GetItem(int index)
    {
        return childrenContainers[index];
    }

    private float CalcNormalizedPosition(int index)
    {
        float viewportWidth = viewport.rect.width;
        float contentWidth = content.rect.width;
        // Converts the item's x position into a distance from the content's left edge. Centring it
        // then needs that distance minus half the viewport, divided by the scrollable range. For
        // example, with a content of 1600 and a viewport of 800, a centre at 400 gives 0 and a
        // centre at 1200 gives 1.
        float itemLocalPos = childrenContainers[index].transform.localPosition.x - (content.rect.center.x - content.rect.width * 0.5f);
        return (itemLocalPos - viewportWidth * 0.5f) / (contentWidth - viewportWidth);
    }

    private float DistFromChildToCenterOfViewPort(int index)
    {
        float center = viewport.rect.center.x;

        var item = childrenContainers[index];
        // Measured in viewport space, so the current scroll offset is already included.
        Vector3 posInViewPort = viewport.InverseTransformPoint(item.transform.position);

        return Mathf.Abs(center - posInViewPort.x);
    }

    private void OnItemFocused(int index)
    {
        if (onItemFocused != null)
        {
            onItemFocused(index);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        // Starting a drag cancels any snap animation in progress, so the user's drag is not
        // overridden.
        scrollingToItem = false;
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        dragging = false;
        // Called after base.OnEndDrag, using the velocity the drag left behind to pick the snap
        // target.
        ScrollToItem(GetNextIndex());
    }

    private int GetNextIndex()
    {
        int nextIndex;
        // A speed of 1 or less snaps back to the focused item. Positive x velocity moves the
        // content right, revealing earlier items, so it selects the previous index. A result
        // outside the item range keeps the current index.
        if (Mathf.Abs(velocity.x) <= 1.0f)
        {
            nextIndex = mFocusedIndex;
        }
        else if(velocity.x > 0)
        {
            nextIndex = mFocusedIndex - 1;
        }
        else
        {
            nextIndex = mFocusedIndex + 1;
        }
        return (nextIndex >= 0 && nextIndex < childrenContainers.Count) ? nextIndex : mFocusedIndex;
    }
}
