/*
 * Drives a card's on-screen look: which sprite the child "Renderer" shows, whether it is face up,
 * plus its flip and shake animations. Init binds a CardModel, and that model's frontIsShown flag
 * alone decides which side is shown. Every side change ends in UpdateRenderer. Init must run
 * before frontShown is read, since the getter goes through data.
 */
using System;
using UnityEngine;

public class CardController : MonoBehaviour
{
    private Sprite mFrontSprite;
    private Sprite mBackSprite;
    private GameObject mRenderObject;
    private SpriteRenderer mSpriteRenderer;
    private Animator mAnimator;
    private Action mOnShakeEnd;
    /// <summary>
    /// Compared with the current state's short name hash on layer 0 to tell whether Shake is
    /// playing.
    /// </summary>
    private readonly int hashShake = Animator.StringToHash("Shake");

    public SpriteRenderer spriteRenderer {
        get { return mSpriteRenderer; }
    }

    public Sprite frontSprite {
        get { return mFrontSprite; }
        set {
            mFrontSprite = value;
            // Refresh only when the changed sprite is the side currently visible.
            if (frontShown) {
                UpdateRenderer();
            }
        }
    }

    public Sprite backSprite {
        get { return mBackSprite; }
        set {
            mBackSprite = value;
            if (!frontShown) {
                UpdateRenderer();
            }
        }
    }

    public CardModel data { get; private set; }

    void Awake()
    {
        mRenderObject = transform.Find("Renderer").gameObject;
        mSpriteRenderer = mRenderObject.GetComponent<SpriteRenderer>();
        mAnimator = GetComponent<Animator>();
    }

    public void Init(CardModel data)
    {
        this.data = data;
        GetComponent<CardFace>().ApplyConfig();
        GetComponent<CardBack>().ApplyConfig();
        // Assigning through the property rather than the model also sets the child's rotation and
        // sprite to match the stored side.
        frontShown = data.frontIsShown;
        name = data.GetName();
        UpdateRenderer();
    }

    public bool frontShown {
        get { return data.frontIsShown; }
        set {
            // The back is shown by turning the child 180 degrees around Y; UpdateRenderer sets
            // flipX for that side to undo the mirroring.
            mRenderObject.transform.localRotation = Quaternion.Euler(value ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0));
            data.frontIsShown = value;
            UpdateRenderer();
        }
    }

    public ActionRun CreateFlipAction(bool isReversed = false, float dt = 0.25f)
    {
        // Two 90-degree turns each take dt/2, and the side swaps at the midpoint while the card is
        // edge-on; e.g. the default 0.25 s gives two 0.125 s turns. The 180-degree total matches
        // the rotation the frontShown setter would apply.
        var eulerRotation = isReversed ? new Vector3(0, -90, 0) : new Vector3(0, 90, 0);
        var seq = new ActionRunSequence(this, new ActionRun[] {
            new ActionRunRotateBy(this, spriteRenderer.transform, eulerRotation, dt * 0.5f),
            new ActionRunCallFunc(this, () => {
                data.frontIsShown = !data.frontIsShown;
                UpdateRenderer();
            }),
            new ActionRunRotateBy(this, spriteRenderer.transform, eulerRotation, dt * 0.5f)
        });
        // Returned without being started; the caller runs it.
        return seq;
    }

    public bool isShaking {
        get { return mAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == hashShake; }
    }

    public void Shake(Action onShakeEnd)
    {
        mOnShakeEnd = onShakeEnd;
        // Restarts the Shake state from normalized time 0.
        mAnimator.Play("Shake", -1, 0);
    }

    public void OnShakeEnd()
    {
        // Calls the callback stored by the latest Shake; it is not cleared, so a second call runs
        // it again.
        if (mOnShakeEnd != null) {
            mOnShakeEnd();
        }
    }

    private void UpdateRenderer()
    {
        if (!frontShown) {
            // A null sprite leaves the current sprite in place, but flipX is still updated.
            if (backSprite != null) {
                mSpriteRenderer.sprite = backSprite;
            }
            mSpriteRenderer.flipX = true;
        } else {
            if (frontSprite != null) {
                mSpriteRenderer.sprite = frontSprite;
            }
            mSpriteRenderer.flipX = false;
        }
    }
}
