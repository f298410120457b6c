/*
 * Turns a transform by twice halfRotationEuler over duration, in two equal legs. During the first
 * half of the time it interpolates to the start rotation plus halfRotationEuler. The second leg
 * then starts from that rotation and adds halfRotationEuler again.
 */
using UnityEngine;

public class ActionRunFlip : ActionRunPerFrame, IActionFiniteTime<Quaternion>, IActionComponentTargeted<Transform>
{	
	protected Quaternion mStartRotation;
	protected Quaternion mDesRotation;
	protected bool halfDone;
	private static Interpolator<Quaternion> sInterpolator = Quaternion.Lerp;

	public ActionRunFlip(MonoBehaviour runner, Transform target, Vector3 halfRotationEuler, float dt) : base(runner)
	{
		targetComponent = target;
		this.halfRotationEuler = halfRotationEuler;
		this.duration = dt;
		this.interpolator = sInterpolator;
	}

	public Vector3 halfRotationEuler{get;set;}
	public Transform targetComponent {get; set;}
	public float duration {get;set;}
	public Interpolator<Quaternion> interpolator {get;set;}

	protected override void OnActionStarted ()
	{
		base.OnActionStarted ();
		mStartRotation = targetComponent.rotation;
		mDesRotation = Quaternion.Euler(mStartRotation.eulerAngles + halfRotationEuler);
		halfDone = false;
	}

	protected override bool Update ()
	{
		if (base.Update ())
			return true;

		mElapsedTime += Time.deltaTime;

		if (!halfDone)
		{
			targetComponent.rotation = interpolator(mStartRotation, mDesRotation, Mathf.Min(mElapsedTime, duration * 0.5f) / (duration * 0.5f));				
			halfDone = mElapsedTime >= duration * 0.5f;
			if (halfDone)
			{
				mStartRotation = targetComponent.rotation;
				// Example: halfRotationEuler (0, 90, 0) with duration 1 turns from 0 to 90 degrees
				// in the first 0.5 seconds and from 90 to 180 in the next 0.5.
				mDesRotation = Quaternion.Euler(targetComponent.rotation.eulerAngles + halfRotationEuler);
			}
			// The frame that finishes the first leg returns false, so the second leg begins on the
			// following frame.
			return false;
		}

		targetComponent.rotation = interpolator(mStartRotation, mDesRotation, (Mathf.Min(mElapsedTime, duration) - duration * 0.5f )/ (duration * 0.5f));					
		return mElapsedTime >= duration;
	}
}
