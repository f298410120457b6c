using UnityEngine;

/// <summary>
/// The seven tableau column bases ("cardbase0".."cardbase6").
/// </summary>
public class TableauController : MonoBehaviour
{

    public void UpdateHandMode(bool leftHand)
    {

        // The tableau spans the board, so both hands keep the scene's columns.
    }
}
