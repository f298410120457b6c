using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receives the pointer events of a CardDraggableListener (a card or the stock base).
/// </summary>
public interface CardDragListenerDelegate
{
    /// <summary>
    /// Asked on pointer down. Returning false refuses the drag, but the pointer up still ends it.
    /// </summary>
    bool OnCardDragWillBegin(GameObject obj, PointerEventData data);

    void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable);

    /// <summary>
    /// The pressed object has already been moved by offset (world units, z = 0).
    /// </summary>
    void OnCardDragMoved(GameObject obj, PointerEventData data, Vector3 offset);

    /// <summary>
    /// hasMoved is false for a tap.
    /// </summary>
    void OnCardDragEnded(GameObject obj, PointerEventData data, bool hasMoved);
}
