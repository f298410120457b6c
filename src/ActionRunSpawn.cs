using UnityEngine;
using System.Collections.Generic;

///同时运行一系列动画（所有的动画同时开始运行）
public class ActionRunSpawn : ActionRun
{
	protected List<ActionRun> mList;
	protected int mDoneActionCount;

	public ActionRunSpawn(MonoBehaviour runner, params ActionRun[] actions) : base(runner)
	{
		mList = new List<ActionRun> (actions);
		mDoneActionCount = 0;
	}

	public ActionRunSpawn(MonoBehaviour runner, List<ActionRun> actions) : base(runner)
	{
		mList = actions;
		mDoneActionCount = 0;
	}

	protected void OnOneActionDone(ActionRun action)
	{
		mDoneActionCount++;
		if (mDoneActionCount == mList.Count)
			OnActionDone ();
	}
	
	public override void Run() //运行所有动作
	{
		if (mIsStopped)
			return;
	
		OnActionStarted ();	
		int count = mList.Count;
		for (int i = 0; i < count; i++)
		{
			// Keeps each child's own done callback, called before the spawn counts the child.
			DoneCallback callback = mList[i].doneCallback;
			mList[i].doneCallback = delegate(ActionRun doneAction) {
				if (callback != null)
					callback(doneAction);
				OnOneActionDone(doneAction);
			};
			mList[i].Run ();
		}
		// An empty list finishes at once, as a sequence does.
		if (count == 0)
			OnActionDone ();
	}
	
	public override void Stop ()
	{		
		mIsStopped = true;
		if (mIsStarted)
		{
			int count = mList.Count;
			for (int i = 0; i < count; i++)
				mList[i].Stop ();
		}
	}
}
