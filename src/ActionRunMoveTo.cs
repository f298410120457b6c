/*
 * Moves a transform's world position from where it stands at start to des over duration. The path
 * is a straight line, or a spline when path is set.
 */
using UnityEngine;

///把物体移动到特定位置
public class ActionRunMoveTo : ActionRunPerFrame, IActionFiniteTime<Vector3>, IActionComponentTargeted<Transform>
{
	private static Interpolator<Vector3> sInterpolator = Vector3.Lerp;

	protected Vector3 mStartPos;

	public ActionRunMoveTo(MonoBehaviour runner, Transform target, Vector3 des, float dt) : base(runner)
	{
		targetComponent = target;
		this.des = des;
		this.duration = dt;
		this.interpolator = sInterpolator;
	}

	public Vector3 des{get;set;}
	public Transform targetComponent {get; set;}
	public float duration {get;set;}
	public Interpolator<Vector3> interpolator {get;set;}
	public BezierSpline path{get;set;}

	protected override void OnActionStarted ()
	{
		mStartPos = targetComponent.position;		
		base.OnActionStarted ();
	}

	protected override bool Update ()
	{
		if (base.Update ())
			return true;

		mElapsedTime += Time.deltaTime;
		if (path == null)
			targetComponent.position = interpolator (mStartPos, des, mElapsedTime / duration);
		else
		{
			float dis = Vector3.Distance(interpolator (mStartPos, des, mElapsedTime / duration), mStartPos);
			float total = Vector3.Distance(mStartPos, des);
			// Straight-line progress becomes a fraction of the start-to-des distance and is used
			// as the spline parameter. So des only sets the timing, and the spline decides the
			// route.
			float t = dis / total;
			targetComponent.position = path.GetPoint (t);
		}

		return mElapsedTime >= duration;		
	}
}
