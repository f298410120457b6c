/*
 * Runs its actions one after another. Each child's done callback is wrapped so that it also starts
 * the next child through a shared enumerator. When the enumerator runs out, the sequence itself is
 * done, at once if the list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///逐个运行一系列动画（当前动画结束后，再执行下一个动画）
public class ActionRunSequence : ActionRun
{
	protected List<ActionRun> mList;
	protected IEnumerator<ActionRun> mActionEnumerator;

	public ActionRunSequence(MonoBehaviour runner, params ActionRun[] actions) : base(runner)
	{
		mList = new List<ActionRun> (actions);
		foreach (var a in mList) SetDoneAction (a);
	}

	public override void Stop ()
	{		
		if (mActionEnumerator != null && mActionEnumerator.Current != null)
			mActionEnumerator.Current.Stop ();
		base.Stop ();
	}

	public void PushActionRun(ActionRun action)
	{
		mList.Add (action);
		SetDoneAction (action);
	}

	private void SetDoneAction(ActionRun action)
	{
		var callback = action.doneCallback;
		// The child's existing callback is captured now and called first. A callback assigned to
		// the child later replaces this wrapper.
		action.doneCallback = delegate(ActionRun doneAction) {
			if (callback != null)
				callback(doneAction);
			RunNextAction ();
		};
	}

	private void RunNextAction()
	{
		if (mActionEnumerator.MoveNext())
			mActionEnumerator.Current.Run ();
		else
			OnActionDone ();
	}
	
	public override void Run() //运行所有动作
	{
		if (mIsStopped)
			return;
	
		mActionEnumerator = mList.GetEnumerator();
		OnActionStarted ();
		RunNextAction ();
	}
}
