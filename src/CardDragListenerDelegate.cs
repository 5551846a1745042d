/*
 * Receiver contract for a card drag: a bool query before it starts, then callbacks for begin, move
 * with offset, and end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface CardDragListenerDelegate {
	bool OnCardDragWillBegin(GameObject card, PointerEventData data);
	void OnCardDragBegan(GameObject card, PointerEventData data, bool isDragEnable);
	void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset);
	void OnCardDragEnded(GameObject card, PointerEventData data, bool hasMoved);
}
