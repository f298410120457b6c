using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointer events on a card or on the stock base into CardDragListenerDelegate calls.
/// The pressed object follows the pointer itself; the delegate moves whatever rides on it.
/// </summary>
public class CardDraggableListener : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{

    public CardDragListenerDelegate listenerDelegate;

    private bool mIsDragEnabled;
    private bool mHasMoved;

    public void OnPointerDown(PointerEventData eventData)
    {

        mHasMoved = false;
        mIsDragEnabled = listenerDelegate.OnCardDragWillBegin(gameObject, eventData);
        if (mIsDragEnabled)
        {

            listenerDelegate.OnCardDragBegan(gameObject, eventData, true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {

        mHasMoved = true;
        if (!mIsDragEnabled)
        {

            return;
        }

        // The screen delta of this event, in world units
        Vector3 offset = Camera.main.ScreenToWorldPoint(eventData.position) - Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
        offset.z = 0;

        transform.position += offset;
        listenerDelegate.OnCardDragMoved(gameObject, eventData, offset);
    }

    /// <summary>
    /// Ends the drag when it was enabled, or when the pointer did not move: a refused press
    /// released in place is still a tap, which is how the stock is tapped.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {

        if (mIsDragEnabled || !mHasMoved)
        {

            listenerDelegate.OnCardDragEnded(gameObject, eventData, mHasMoved);
        }

        mIsDragEnabled = false;
        mHasMoved = false;
    }
}
