using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads and shows dialogs, keeps the shown ones and relays their events on onDialogEvent.
/// </summary>
public class DialogManager : MonoBehaviour
{

    private const string DIALOG_PREFAB_PATH = "Prefabs/Dialogs/";

    private static DialogManager sInstance;

    public event DialogController.OnDialogEvent onDialogEvent;

    /// <summary>
    /// The dialogs shown and not yet dismissing, in the order they were shown.
    /// </summary>
    public List<DialogController> dialogs = new List<DialogController>();

    public static DialogManager Instance
    {

        get
        {
            if (sInstance == null)
            {

                new GameObject("DialogManager").AddComponent<DialogManager>();
            }
            return sInstance;
        }
    }

    private void Awake()
    {

        sInstance = this;
    }

    /// <summary>
    /// An inactive copy of the dialog prefab, under the "Dialogs" root if the scene has one.
    /// </summary>
    public GameObject LoadDialog(string prefabName)
    {

        GameObject go = Instantiate(Resources.Load<GameObject>(DIALOG_PREFAB_PATH + prefabName));
        go.SetActive(false);

        GameObject root = GameObject.Find("Dialogs");
        if (root != null)
        {

            go.transform.SetParent(root.transform, false);
        }
        return go;
    }

    /// <summary>
    /// Activates the dialog. Its show events come with its Start, on the next frame.
    /// </summary>
    public DialogController ShowDialog(GameObject go)
    {

        DialogController dialog = go.GetComponent<DialogController>();
        dialog.onDialogEvent += OnDialogEvent;
        dialogs.Add(dialog);
        go.SetActive(true);
        return dialog;
    }

    private void OnDialogEvent(DialogController sender, DialogController.EventType etype)
    {

        // Removed before relaying, so listeners of the dismiss start see only the remaining dialogs.
        if (etype == DialogController.EventType.AnimateDismissStart || etype == DialogController.EventType.OnDestroy)
        {

            dialogs.Remove(sender);
        }

        if (onDialogEvent != null)
        {

            onDialogEvent(sender, etype);
        }

        if (etype == DialogController.EventType.AnimateDismissFinish)
        {

            Destroy(sender.gameObject);
        }
    }
}
