using UnityEngine;

/// <summary>
/// The seven tableau column bases ("cardbase0".."cardbase6").
/// </summary>
public class TableauController : MonoBehaviour
{

    private Vector3[] mPositions;

    private void Awake()
    {

        mPositions = new Vector3[transform.childCount];
        for (int i = 0; i < mPositions.Length; i++)
        {

            mPositions[i] = transform.GetChild(i).localPosition;
        }
    }

    public void UpdateHandMode(bool leftHand)
    {

        // The tableau spans the board, so both hands keep the scene's columns.
        for (int i = 0; i < mPositions.Length; i++)
        {

            transform.GetChild(i).localPosition = mPositions[i];
        }
    }
}
