/*
 * When the cross-screen move ends, hides this object and uploads SHOW_WING_BOX.
 */
using UnityEngine;

public class ButtonWingBoxController : MonoBehaviour
{
	public void OnMoveAcrossScreenEnd()
	{
		gameObject.SetActive(false);
		AppUtils.Upload101WithEntrance(StatCode.SHOW_WING_BOX, string.Empty, string.Empty);
	}
}
