/*
 * Toggles the bottom menu bar when the background is clicked, hiding it if visible and showing it
 * otherwise, and ignores clicks while its slide animation is still running.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackgroundController : MonoBehaviour, IPointerClickHandler
{

    public BottomMenuBarController bottomMenuBar;

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        if (bottomMenuBar.isRunningAnimate) {
            return;
        }
        if (bottomMenuBar.isVisible) {
            bottomMenuBar.Hide(true);
        } else {
            bottomMenuBar.Show(true);
        }
    }

    #endregion
}
