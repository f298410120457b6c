/*
 * Slides a bottom menu bar in and out and lifts it above an ad banner. Awake caches the bar's
 * height in world units and its original offsets, and registers for banner state changes.
 * OnBannerStateChanged then moves the offsets by the banner height. Show and Hide store a move
 * sequence in mAnimateAction and clear it at the end, so isRunningAnimate reports a slide in
 * progress. Show also starts a 3-second countdown that hides the bar if it is still visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomMenuBarController : MonoBehaviour
{

    public Button buttonGame;
    public Button buttonTheme;
    public Button buttonHint;
    public Button buttonUndo;
    public RawImage imgDailyChallengePrompt;

    private ActionRun mAnimateAction;
    private ActionRun mCountDown;

    private float mReferencePixelsPerUnit;
    private float mHeight;
    private float mBannerHeight;
    private float mOffsetMin;
    private float mOffsetMax;
    private float mScaleFactor;
    private bool mIsVisible = true;

    public bool isVisible { get { return mIsVisible; } }
    public bool isRunningAnimate { get { return mAnimateAction != null; } }

    void Awake()
    {
        var parent = GetComponentInParent<Canvas>();
        mReferencePixelsPerUnit = parent.referencePixelsPerUnit;
        mScaleFactor = parent.scaleFactor;

        var selfRect = GetComponent<Image>().rectTransform;
        // Rect height in canvas units divided by pixels per unit is the world distance Show and
        // Hide move; e.g. a 200-unit rect at 100 pixels per unit moves by 2.
        mHeight = (selfRect.rect.max.y - selfRect.rect.min.y) / mReferencePixelsPerUnit;
        // UpdatePosition always adds the banner height to these original offsets, not to the
        // current ones, so repeated banner events don't pile up.
        mOffsetMin = this.GetComponent<RectTransform>().offsetMin.y;
        mOffsetMax = this.GetComponent<RectTransform>().offsetMax.y;

        BannerManager.GetInstance().AddBannerListener(OnBannerStateChanged);
    }

    void Start()
    {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartFirstFrame);
    }

    void OnDestroy()
    {
        BannerManager.GetInstance().RemoveBannerListener(OnBannerStateChanged);
    }


    private void OnBannerStateChanged(AdManager.BelverioAdState state, int bannerHeight)
    {
        // Only the Shown and Finished states change the layout; other states are ignored.
        if (state == AdManager.BelverioAdState.Shown) {
            // we need base adjust to support different screensize for banner
            mBannerHeight = bannerHeight / mScaleFactor;
            // The banner height is divided by the canvas scale factor to get canvas units; e.g.
            // 100 at scale 2 lifts the bar by 50.
            UpdatePosition();
        } else if (state == AdManager.BelverioAdState.Finished) {
            mBannerHeight = 0;
            UpdatePosition();
        }
    }

    private void UpdatePosition() {
        var rectTransform = this.GetComponent<RectTransform>();

        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, mOffsetMin + mBannerHeight);
        rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, mOffsetMax + mBannerHeight);
    }

    public void Show(bool withAnimate)
    {
        // The target is relative to the current position, so callers check isRunningAnimate and
        // isVisible first, as the background click handler does. A duration of 0 is used when not
        // animated.
        var animMoveTo = new ActionRunMoveTo(this, transform, transform.position + new Vector3(0, mHeight, 0), withAnimate ? 0.2f : 0f);
        var animCallFunc = new ActionRunCallFunc(this, delegate
        {
            mAnimateAction = null;
            StartCountDown();
        });

        mAnimateAction = new ActionRunSequence(this, new ActionRun[] { animMoveTo, animCallFunc });

        mAnimateAction.Run();
        // The flag flips right away, before the slide ends.
        mIsVisible = true;
    }

    public void Hide(bool withAnimate)
    {
        var animMoveTo = new ActionRunMoveTo(this, transform, transform.position - new Vector3(0, mHeight, 0), withAnimate ? 0.2f : 0f);
        var animCallFunc2 = new ActionRunCallFunc(this, delegate
        {
            // Clears the stored banner height once the bar is down, without calling
            // UpdatePosition, so the current offsets stay until the next banner event.
            mBannerHeight = 0;
        });
        var animCallFunc = new ActionRunCallFunc(this, delegate
        {
            mAnimateAction = null;
        });

        // banner之后再隐藏
        mAnimateAction = new ActionRunSequence(this, new ActionRun[] { animMoveTo, animCallFunc2, animCallFunc });

        mAnimateAction.Run();
        mIsVisible = false;
    }

    public void StopCountDown()
    {
        if (mCountDown != null) {
            mCountDown.Stop();
        }
    }

    public void StartCountDown()
    {
        // Cancels any earlier timer, so only the latest Show's countdown can hide the bar.
        StopCountDown();
        mCountDown = new ActionRunWait(this, 3f);
        mCountDown.doneCallback = delegate {
            // The bar may already have been hidden by a click during the wait.
            if (isVisible) {
                Hide(true);
            }
        };
        mCountDown.Run();
    }
}
