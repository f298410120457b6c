using UnityEngine;

///重复某操作。
public class ActionRunRepeat : ActionRun
{
	/// <summary>
	/// Any negative count never equals doneCount, so it repeats forever.
	/// </summary>
	public const int REPEAT_FOREVER = -1;

	protected int mDoneActionCount;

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
		
		// The count is never reset, so running this again would not repeat repeatCount times.
		mDoneActionCount++;
		if (mDoneActionCount == repeatCount)
			OnActionDone ();
		else
			targetAction.Run();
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
		// Replaces any done callback already set on the target action.
		targetAction.doneCallback = OnOneActionDone;
		targetAction.Run ();
	}
}
