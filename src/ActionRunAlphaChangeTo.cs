/*
 * Fades a component's alpha toward a target at a constant rate. Small accessor classes put
 * CanvasGroup, SpriteRenderer and the UI Text, RawImage and Image components behind one alpha
 * property. The fade reads the start alpha when it begins and works out a per-second speed. Each
 * frame it steps the current alpha and clamps it at the target. The file also holds an action that
 * calls one function and finishes within the same call.
 */
using UnityEngine;

public interface IAlphaPropertyAccessor
{
	Component alphaComponent { get; }
	float alpha { get; set; }
}

public class CanvasGroupAlphaAccessor : IAlphaPropertyAccessor
{
	CanvasGroup mCanvasGroup;

	public CanvasGroupAlphaAccessor(CanvasGroup canvasGroup)
	{
		mCanvasGroup = canvasGroup;
	}
	
	public Component alphaComponent {get{return mCanvasGroup;}}
	public float alpha{set{mCanvasGroup.alpha = value;} get{return mCanvasGroup.alpha;}}
}

public class SpriteRendererAlphaAccessor : IAlphaPropertyAccessor
{
	SpriteRenderer mSpriteRenderer;

	public SpriteRendererAlphaAccessor(SpriteRenderer spriteRenderer)
	{
		mSpriteRenderer = spriteRenderer;
	}
	
	public Component alphaComponent {get{return mSpriteRenderer;}}
	/// <summary>
	/// Color is a struct, so its alpha can't be set through the color property; a new Color that
	/// keeps r, g and b is built and assigned back. The three UI accessors below do the same.
	/// </summary>
	public float alpha{set{mSpriteRenderer.color = new Color (mSpriteRenderer.color.r, mSpriteRenderer.color.g, mSpriteRenderer.color.b, value);} get{return mSpriteRenderer.color.a;}}
}


public class UITextAlphaAccessor : IAlphaPropertyAccessor
{
	UnityEngine.UI.Text mText;
	
	public UITextAlphaAccessor(UnityEngine.UI.Text text)
	{
		mText = text;
	}
	
	public Component alphaComponent {get{return mText;}}
	public float alpha{set{mText.color = new Color (mText.color.r, mText.color.g, mText.color.b, value);} get{return mText.color.a;}}
}


public class UIRawImageAlphaAccessor : IAlphaPropertyAccessor
{
	UnityEngine.UI.RawImage mRawImage;
	
	public UIRawImageAlphaAccessor(UnityEngine.UI.RawImage rawImage)
	{
		mRawImage = rawImage;
	}
	
	public Component alphaComponent {get{return mRawImage;}}
	public float alpha{set{mRawImage.color = new Color (mRawImage.color.r, mRawImage.color.g, mRawImage.color.b, value);} get{return mRawImage.color.a;}}
}

public class UIImageAlphaAccessor : IAlphaPropertyAccessor
{
	UnityEngine.UI.Image image;

	public UIImageAlphaAccessor(UnityEngine.UI.Image img)
	{
		image = img;
	}
	
	public Component alphaComponent {get{return image;}}
	public float alpha{set{image.color = new Color (image.color.r, image.color.g, image.color.b, value);} get{return image.color.a;}}
}

///改变物体的透明度
public class ActionRunAlphaChangeTo : ActionRunPerFrame, IActionFiniteTime<float>, IActionComponentTargeted<Component>
{	
	private static Interpolator<float> s_alphaInterpolator = Mathf.Lerp;
	
	private IAlphaPropertyAccessor mAlphaAccessor;
	protected float mInitAlpha;
	protected float mSpeed;

	//支持多种对象，包括CanvasGroup， SpriteRenderer，UI.Image，UI.Text，UI.RawImage
	public ActionRunAlphaChangeTo(MonoBehaviour runner, IAlphaPropertyAccessor accessor, float targetAlpha, float dt) : base(runner)
	{
		targetComponent = accessor.alphaComponent;
		mAlphaAccessor = accessor;
		this.targetAlpha = targetAlpha;
		this.duration = dt;
		this.interpolator = s_alphaInterpolator;
	}

	public Component targetComponent {get; set;}
	public IAlphaPropertyAccessor alphaAccessor{ get{ return mAlphaAccessor;}}
	public float duration {get;set;}
	public Interpolator<float> interpolator {get;set;}
	public float targetAlpha{get;set;}

	protected override void OnActionStarted ()
	{
		base.OnActionStarted ();
		mInitAlpha = alphaAccessor.alpha;
		// Example: fading from alpha 1 to 0 over 0.5 seconds gives a speed of -2 per second, so a
		// 0.1 second frame lowers alpha by 0.2.
		mSpeed = (targetAlpha - mInitAlpha) / duration;
	}

	protected override bool Update ()
	{
		if (base.Update ())
			return true;

		// Each step starts from the current alpha rather than mInitAlpha, so any change other code
		// makes to the alpha during the fade is carried forward.
		float alpha = mSpeed * Time.deltaTime + mAlphaAccessor.alpha;
		// The sign of the speed picks the clamp: a rising fade is capped by Min and a falling one
		// by Max. The final step therefore lands exactly on the target, and the check below ends
		// the action.
		if (mSpeed > 0)
			mAlphaAccessor.alpha = Mathf.Min (targetAlpha, alpha);
		else
			mAlphaAccessor.alpha = Mathf.Max (targetAlpha, alpha);
	
		return Mathf.Approximately(targetAlpha, mAlphaAccessor.alpha);	
	}

}

public class ActionRunCallFunc : ActionRun
{
	public delegate void CallFunc();

	protected CallFunc mCallFunc;
	
	public ActionRunCallFunc(MonoBehaviour runner, CallFunc func) : base(runner)
	{
		mCallFunc = func;
	}

	/// <summary>
	/// Runs synchronously with no coroutine: the start callback, the function and the done callback
	/// all happen inside this call.
	/// </summary>
	public override void Run()
	{
		if (mIsStopped) 
			return;

		OnActionStarted();
		mCallFunc();
		OnActionDone();
	}

	public override void Stop ()
	{		
		mIsStopped = true;		
	}
}
