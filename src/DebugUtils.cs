using UnityEngine;
using UnityEngine.UI;

public static class DebugUtils
{
    private const string MSG_OBJECT_NAME = "DebugMsg";

    private static GameObject sMsgObject;

    /// <summary>
    /// Shows the message on screen for the given seconds; a new message replaces the shown one.
    /// </summary>
    public static void ShowMsgForAWhile(string msg, float seconds)
    {
        if (sMsgObject != null) {
            Object.Destroy(sMsgObject);
        }
        sMsgObject = new GameObject(MSG_OBJECT_NAME);
        sMsgObject.AddComponent<Canvas>();
        sMsgObject.AddComponent<Text>().text = msg;
        Object.Destroy(sMsgObject, seconds);
    }
}
