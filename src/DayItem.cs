using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日金币领取界面的item
/// </summary>
public class DayItem : MonoBehaviour
{
	/// <summary>
	/// 当天领取的状态
	/// </summary>
	public enum State
	{
		/// <summary>
		/// 还不能领取
		/// </summary>
		UNAVAILABLE,
		/// <summary>
		/// 可以领取
		/// </summary>
		AVAILABLE,
		/// <summary>
		/// 已经领取了
		/// </summary>
		ACHIEVED,
	};

	/// <summary>
	/// 按钮
	/// </summary>
	[SerializeField]
	private Button button;

	/// <summary>
	/// 显示天数的文本
	/// </summary>
	[SerializeField]
	private Text text;

	/// <summary>
	/// 表示已经领取的图标
	/// </summary>
	[SerializeField]
	private Image token;

	/// <summary>
	/// 周围的光
	/// </summary>
	[SerializeField]
	private Graphic selectedImg;

	/// <summary>
	/// 用来播放动画的脚本
	/// </summary>
	private Animator animator;

	private State mState;
	/// <summary>
	/// 10天之内的状态, 除了是UNAVAILABLE, 还有AVAILABLE和ACHIEVED
	/// </summary>
	public State state
	{
		get { return mState; }
		set
		{
			mState = value;
			// Reads the property, which already holds the new value, so this matches using value.
			button.interactable = State.UNAVAILABLE != state;
			text.gameObject.SetActive(State.ACHIEVED != value);
			token.gameObject.SetActive(State.ACHIEVED == value);
		}
	}

	/// <summary>
	/// 当前是几
	/// </summary>
	public int day
	{
		get
		{
			// Throws while the tile shows a non-numeric label.
			return int.Parse(text.text);
		}
		set
		{
			text.text = value + string.Empty;
		}
	}

	/// <summary>
	/// 是否选中
	/// </summary>
	public bool selected
	{
		// While selected, the button stays disabled even when the tile is AVAILABLE. The glow
		// shows only when the tile is selected and AVAILABLE.
		set
		{
			animator.Play(value ? "WaveOut" : "NoWave", 0, 0.0f); // 显示周围的光的动画
			selectedImg.gameObject.SetActive(value && State.AVAILABLE == state);
			if (value)
			{
				button.interactable = false;
			}
			else
			{
				button.interactable = State.UNAVAILABLE != state;
			}
		}
	}

	/// <summary>
	/// 翻转到领取状态的最后一帧的回调
	/// </summary>
	public Action<DayItem> onLastFrameOfTurnToAchievedAnim
	{
		get;
		set;
	}

	private void Awake()
	{
		animator = GetComponent<Animator>();
		selectedImg.gameObject.SetActive(false);
	}

	/// <summary>
	/// 翻转到领取状态的动画
	/// </summary>
	public void TurnToAchieved()
	{
		animator.Play("TurnToAchieved", 0, 0f);
	}

	/// <summary>
	/// 动画的最后一帧调用该方法
	/// </summary>
	public void OnLastFrameOfAnim()
	{
		if (onLastFrameOfTurnToAchievedAnim != null)
		{
			onLastFrameOfTurnToAchievedAnim(this);
		}
	}
}
