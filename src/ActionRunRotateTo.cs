/*
 * Turns a transform's local rotation from whatever it is at start to a fixed target over duration,
 * with progress clamped to 1.
 */
using UnityEngine;

public class ActionRunRotateTo : ActionRunPerFrame, IActionFiniteTime<Quaternion>, IActionComponentTargeted<Transform>
{	
	private static Interpolator<Quaternion> sInterpolator = Quaternion.Lerp;

	protected Quaternion mStartRotation;
	protected Quaternion mDesRotation;

	public ActionRunRotateTo(MonoBehaviour runner, Transform target, Vector3 desRotationEuler, float dt) : base(runner)
	{
		targetComponent = target;
		mDesRotation = Quaternion.Euler(desRotationEuler);
		this.duration = dt;
		this.interpolator = sInterpolator;
	}

	/// <summary>
	/// Reading this back returns the quaternion's Euler angles, which can differ from what was set;
	/// for example, an angle of -90 reads as 270.
	/// </summary>
	public Vector3 desRotationEuler{get {return mDesRotation.eulerAngles;} set{mDesRotation = Quaternion.Euler(value);}}
	public Transform targetComponent {get;set;}
	public float duration {get;set;}
	public Interpolator<Quaternion> interpolator {get;set;}
	
	protected override void OnActionStarted ()
	{
		base.OnActionStarted ();
		// The start rotation is taken when the action starts, not when it is built, so the action
		// can be created ahead of time.
		mStartRotation = targetComponent.localRotation;	
	}	

	protected override bool Update ()
	{
		if (base.Update ())
			return true;
		
		mElapsedTime += Time.deltaTime;
		targetComponent.localRotation = interpolator(mStartRotation, mDesRotation, Mathf.Min(mElapsedTime, duration) / duration);						
			
		return mElapsedTime >= duration;
	}
}
