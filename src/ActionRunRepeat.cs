/*
 * Runs one target action over and over by hooking its done callback. It counts completions and
 * finishes when the count reaches repeatCount. Stop also stops the target if it is running.
 */
using UnityEngine;
using System.Collections;

///重复某操作。
public class ActionRunRepeat : ActionRun
{
	public const int REPEAT_FOREVER = -1;

	protected int mDoneActionCount;
	protected bool mRunningTarget;

	public ActionRunRepeat(MonoBehaviour runner, ActionRun action, int repeatCount) : base(runner)
	{
		targetAction = action;
		this.repeatCount = repeatCount;
	}

	public ActionRun targetAction{get;set;}
	public int repeatCount{get;set;}
	public int doneCount {get{return mDoneActionCount;}}

	protected void OnOneActionDone(ActionRun action)
	{
		if (mIsStopped)
			return;
		
		mDoneActionCount++;
		// REPEAT_FOREVER (-1) is never matched by a count that rises from zero, so the target
		// keeps restarting.
		if (mDoneActionCount == repeatCount)
			OnActionDone ();
		else if (mRunningTarget)
			// Done inside its own Run: the next run waits a frame, so the stack does not grow.
			coroutine = Runner.StartCoroutine(RunTargetNextFrame());
		else
			RunTarget();
	}

	private void RunTarget()
	{
		mRunningTarget = true;
		targetAction.Run();
		mRunningTarget = false;
	}

	private IEnumerator RunTargetNextFrame()
	{
		yield return null;
		if (!mIsStopped)
			RunTarget();
	}

	public override void Stop()
	{
		if (targetAction.started)
			targetAction.Stop ();
		base.Stop ();
	}
	
	public override void Run()
	{
		if (mIsStopped)
			return;
	
		OnActionStarted ();
		// Replaces any done callback already set on the target.
		targetAction.doneCallback = OnOneActionDone;
		RunTarget ();
	}
}
