/*
 * Base of the action system: Run starts the Proceed coroutine on the runner, and Proceed fires the
 * start callback and then the done callback. Subclasses override Proceed, Run or Stop to put work
 * between the two. The started and stopped flags are state that every subclass reads. Stop only
 * sets those flags, so a running coroutine must check mIsStopped itself to skip the done callback.
 */
using UnityEngine;
using System.Collections;

//所有行为的基类，可以开始、暂停或者结束行为
public class ActionRun
{
	private MonoBehaviour mRunner;	
	protected bool mIsStarted = false;//开始后，mIsStarted会一直为true。除非结束，或者手动调用Stop
	protected bool mIsStopped = false;
	protected Coroutine coroutine; //开始后的Coroutine（注意，可能本身行为的启动就是一个Coroutine，因此，会有两个Coroutine）

	//开始和结束回调
	private StartCallback mStartCallback;
	private DoneCallback mDoneCallback;
	
	public delegate void StartCallback(ActionRun action);
	public delegate void DoneCallback(ActionRun action);
	
	public ActionRun(MonoBehaviour runner)
	{
		mRunner = runner;
	}
	
	public MonoBehaviour Runner {get{return mRunner;}}
	public StartCallback startCallback{get{return mStartCallback;} set{mStartCallback = value;}}
	public DoneCallback doneCallback{get{return mDoneCallback;} set{mDoneCallback = value;}}

	public bool stopped { get { return mIsStopped; }} // 是否结束
	public bool started { get { return mIsStarted; }} //是否开始

	public virtual void Run()//运行
	{
		// A stopped action can't be run again, because nothing here or in the subclasses clears
		// mIsStopped.
		if (!mIsStopped) coroutine = mRunner.StartCoroutine(Proceed());
	}
	
	public virtual void Stop() //手动结束行为，这是不会调用doneCallback的
	{
		mIsStopped = true;
		mIsStarted = false;
	}
	
	protected virtual IEnumerator Proceed()
	{
		OnActionStarted();
		if (!mIsStopped)
			OnActionDone();
		yield return null;
	}
	
	protected virtual void OnActionStarted()
	{
		mIsStarted = true;
		
		if (mStartCallback != null)
			mStartCallback (this);
	}
	
	protected virtual void OnActionDone()
	{
		mIsStarted = false;
		
		if (mDoneCallback != null)
			mDoneCallback (this);
	}	
}
