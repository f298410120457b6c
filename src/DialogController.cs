/*
 * Base class for dialogs. Start adds a Canvas and a GraphicRaycaster, then runs AnimateShow. The
 * base show and dismiss raise their start and finish events back to back; subclasses can override
 * them and report their own steps through OnDialogEventImpl. Dismiss only raises events and does
 * not destroy the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogController : MonoBehaviour
{
	public enum EventType
	{
		AnimateShowStart,
		AnimateShowFinish,
		AnimateDismissStart,
		AnimateDismissFinish,
		OnDestroy,
	}

	public delegate void OnDialogEvent(DialogController sender, EventType etype);

	/// <summary>
	/// Raised with the sending dialog for each show, dismiss and destroy step.
	/// </summary>
	public event OnDialogEvent onDialogEvent;

	protected bool _blankCancelable = false;

	/// <summary>
	/// 点击空白关闭
	/// </summary>
	public virtual bool blankCancelable
	{
		set
		{
			_blankCancelable = value;
		}

		get
		{
			return _blankCancelable;
		}
	}

	protected bool _backCancelable = true;

	/// <summary>
	/// 按返回键关闭
	/// </summary>
	public virtual bool backCancelable
	{
		set
		{
			_backCancelable = value;
		}

		get
		{
			return _backCancelable;
		}
	}

    [SerializeField]
    protected bool _isFullScreen = false;

    /// <summary>
    /// Read-only at runtime; it is set through the serialized field.
    /// </summary>
    public virtual bool isFullScreen
    {
        get
        {
            return _isFullScreen;
        }
    }

	protected virtual void Start()
	{
		gameObject.AddComponent<Canvas>();
		gameObject.AddComponent<GraphicRaycaster>();

		AnimateShow();
	}

	public virtual void Dismiss()
	{
		AnimateDismiss();
	}

	protected virtual void OnDestroy()
	{
		onDialogEvent(this, EventType.OnDestroy);
	}

	protected virtual void AnimateShow()
	{
		onDialogEvent(this, EventType.AnimateShowStart);
		onDialogEvent(this, EventType.AnimateShowFinish);
	}

	protected virtual void AnimateDismiss()
	{
		onDialogEvent(this, EventType.AnimateDismissStart);
		onDialogEvent(this, EventType.AnimateDismissFinish);
	}

	public virtual void OnClickClose()
	{
		Dismiss();
	}

	protected void OnDialogEventImpl(EventType etype)
	{
		onDialogEvent(this, etype);
	}
}
