using UnityEngine;

/// <summary>
/// Column bases that the scene lays out for the right hand. In left-hand mode each base's x is
/// mirrored about the board centre (x' = -x, in the parent's local space).
/// </summary>
public abstract class MirroredBasesController : MonoBehaviour
{

    private Vector3[] mRightHandPositions;

    protected virtual void Awake()
    {

        mRightHandPositions = new Vector3[transform.childCount];
        for (int i = 0; i < mRightHandPositions.Length; i++)
        {

            mRightHandPositions[i] = transform.GetChild(i).localPosition;
        }

        UpdateHandMode(Prefs.Instance.GetBool("left_hand_mode"));
    }

    public void UpdateHandMode(bool leftHand)
    {

        for (int i = 0; i < mRightHandPositions.Length; i++)
        {

            Vector3 pos = mRightHandPositions[i];
            transform.GetChild(i).localPosition = leftHand ? new Vector3(-pos.x - GetLeftHandShift(i), pos.y, pos.z) : pos;
        }
    }

    /// <summary>
    /// How much further left the base at this child index goes in left-hand mode.
    /// </summary>
    protected virtual float GetLeftHandShift(int baseIndex)
    {

        return 0;
    }
}
