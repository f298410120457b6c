/*
 * Scales a transform's local scale from its value at start to des over duration.
 */
using UnityEngine;

/// <summary>
/// 放大缩小
/// </summary>
public class ActionRunScaleTo : ActionRunPerFrame, IActionFiniteTime<Vector3>, IActionComponentTargeted<Transform>
{
	private static Interpolator<Vector3> sInterpolator = Vector3.Lerp;

	protected Vector3 mStartScale;

	public ActionRunScaleTo(MonoBehaviour runner, Transform targetTrans, Vector3 targetScale, float dt) : base(runner)
	{
		targetComponent = targetTrans;
		this.des = targetScale;
		this.duration = dt;
		this.interpolator = sInterpolator;
	}

	public Vector3 des{get;set;}
	public Transform targetComponent {get; set;}
	public float duration {get;set;}
	public Interpolator<Vector3> interpolator {get;set;}
	
	protected override void OnActionStarted ()
	{
		mStartScale = targetComponent.localScale;
		base.OnActionStarted ();
	}

	protected override bool Update ()
	{
		if (base.Update ())
			return true;

		mElapsedTime += Time.deltaTime;
		// Progress is not clamped here. The default Vector3.Lerp clamps it to 1, so the last frame
		// lands on des, but a custom interpolator receives values above 1.
		targetComponent.localScale = interpolator (mStartScale, des, mElapsedTime / duration);

		return mElapsedTime >= duration;		
	}
}
