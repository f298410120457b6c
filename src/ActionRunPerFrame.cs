/*
 * Proceed calls Update every frame until it returns true. The base Update reports Stop, so
 * subclasses check it first, and a stopped action skips the done callback.
 */
using UnityEngine;
using System.Collections;

///用在那些必须每帧操作的小部件，减少代码量
public abstract class ActionRunPerFrame : ActionRun
{
	protected float mElapsedTime;
	
	public ActionRunPerFrame(MonoBehaviour runner) : base(runner){}
	
	protected override void OnActionStarted()
	{
		base.OnActionStarted ();
		mElapsedTime = 0;
	}
	
	protected override IEnumerator Proceed()
	{
		OnActionStarted();
		while (!Update())
		{
			yield return null;
		}
		if (!mIsStopped)
			OnActionDone();
	}
	
	protected virtual bool Update()
	{
		return mIsStopped;
	}
}
