/*
 * Moves a transform along a ballistic path from its position at start, using an initial velocity
 * and constant gravity.
 */
using UnityEngine;

public class ActionRunThrow : ActionRunPerFrame, IActionFiniteTime<float>, IActionComponentTargeted<Transform>
{
	private static Interpolator<float> s_interpolator = Mathf.Lerp;

	protected Vector3 mStartPos;
	protected Vector3 mVelocity;
	protected Vector3 mGravity;

	public ActionRunThrow(MonoBehaviour runner, Transform target, Vector3 initVelocity, Vector3 gravity, float dt) : base(runner)
	{
		targetComponent = target;
		this.duration = dt;
		this.mVelocity = initVelocity;
		this.mGravity = gravity;
		this.interpolator = s_interpolator;
	}

	public Transform targetComponent { get; set;}
	public float duration { get; set;}
	public Interpolator<float> interpolator { get; set; }
	
	protected override void OnActionStarted ()
	{
		base.OnActionStarted ();
		mStartPos = targetComponent.position;		
	}

	protected override bool Update ()
	{
		if (base.Update ())
			return true;
		
		mElapsedTime += Time.deltaTime;

		// With the default Lerp from 0 to duration, tt is just the elapsed time capped at
		// duration.
		float tt = interpolator(0, duration, Mathf.Min(mElapsedTime, duration) / duration);
		// Example: velocity (0, 10, 0), gravity (0, -10, 0) and duration 2 give a height of 5 at
		// one second and 0 again at two seconds.
		targetComponent.position = mStartPos + tt * mVelocity + 0.5f * mGravity * tt * tt;

		return mElapsedTime >= duration;		
	}
}
