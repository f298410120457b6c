/*
 * Waits a set number of seconds in its coroutine, then reports done. Stop halts that coroutine, so
 * no done callback follows.
 */
using UnityEngine;
using System.Collections;

///延后一定时间执行
public class ActionRunWait : ActionRun
{
	protected float mSecs;

	public ActionRunWait(MonoBehaviour runner, float secs) : base(runner)
	{
		mSecs = secs;
	}

	public float Secs {
		get {
			return mSecs;
		}
		set {
			mSecs = value;
		}
	}

	protected override IEnumerator Proceed ()
	{
		OnActionStarted ();
		// mSecs is read once here, so changing Secs after the action starts does not change the
		// current wait.
		yield return new WaitForSeconds(mSecs);
		if (mIsStopped == false)
			OnActionDone ();
	}

	public override void Stop ()
	{
		base.Stop ();
		if (coroutine != null)
			Runner.StopCoroutine (coroutine);		
	}
}
