using UnityEngine;

/// <summary>
/// The four foundation bases ("cardbase0".."cardbase3").
/// </summary>
public class FoundationController : MonoBehaviour
{

    private Vector3[] mRightHandPositions;

    private void Awake()
    {

        // The scene lays the bases out for the right hand
        mRightHandPositions = new Vector3[transform.childCount];
        for (int i = 0; i < mRightHandPositions.Length; i++)
        {

            mRightHandPositions[i] = transform.GetChild(i).localPosition;
        }

        UpdateHandMode(Prefs.Instance.GetBool("left_hand_mode"));
    }

    /// <summary>
    /// Left hand: the foundations take the side the deck left (x mirrored).
    /// </summary>
    public void UpdateHandMode(bool leftHand)
    {

        for (int i = 0; i < mRightHandPositions.Length; i++)
        {

            Vector3 pos = mRightHandPositions[i];
            transform.GetChild(i).localPosition = leftHand ? new Vector3(-pos.x, pos.y, pos.z) : pos;
        }
    }
}
