/*
 * Rotates a transform's local rotation by a fixed Euler delta over duration, measured from the
 * rotation it has when the action starts.
 */
using UnityEngine;

public class ActionRunRotateBy : ActionRunPerFrame, IActionFiniteTime<Quaternion>, IActionComponentTargeted<Transform>
{	
	private static Interpolator<Quaternion> sInterpolator = Quaternion.Lerp;
	
	protected Quaternion mStartRotation;
	protected Vector3 mRotationDelta;
	protected Quaternion mDesRotation;
	private bool mIsFirstUpdate;

	public ActionRunRotateBy(MonoBehaviour runner, Transform target, Vector3 rotationDelta, float dt) : base(runner)
	{
		targetComponent = target;
		mRotationDelta = rotationDelta;
		this.duration = dt;
		this.interpolator = sInterpolator;
	}

	public Vector3 rotationDelta{get{return mRotationDelta;}}
	public Transform targetComponent {get;set;}
	public float duration {get;set;}
	public Interpolator<Quaternion> interpolator {get;set;}
	
	protected override void OnActionStarted ()
	{
		base.OnActionStarted ();
		mIsFirstUpdate = true;
		mStartRotation = targetComponent.localRotation;	
		mDesRotation = Quaternion.Euler(mStartRotation.eulerAngles + mRotationDelta);
	}	

	protected override bool Update ()
	{
		if (base.Update ())
			return true;
		
		mElapsedTime += Time.deltaTime;
		targetComponent.localRotation = interpolator(mStartRotation, mDesRotation, Mathf.Min(mElapsedTime, duration) / duration);						
		// The first-update flag stops the action from ending on its first frame. Even when one
		// long first frame already passes duration, the action takes at least two Update calls.
		bool ret = mElapsedTime >= duration && mIsFirstUpdate == false;
		mIsFirstUpdate = false;
		return ret;
	}
}
