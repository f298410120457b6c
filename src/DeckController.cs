using UnityEngine;

/// <summary>
/// The stock ("cardbase0") and waste ("cardbase1") bases. The stock base shows whether an empty
/// stock may still be recycled.
/// </summary>
public class DeckController : MirroredBasesController
{

    public enum Position
    {

        BASE,
        RESPOUNSE
    }

    public enum State
    {

        Recycle,
        Banned
    }

    [SerializeField]
    private Sprite recycleSprite;
    [SerializeField]
    private Sprite bannedSprite;

    private SpriteRenderer mBaseRenderer;
    private State mState;

    public State state
    {

        get { return mState; }
        set
        {
            mState = value;
            mBaseRenderer.sprite = value == State.Banned ? bannedSprite : recycleSprite;
        }
    }

    protected override void Awake()
    {

        mBaseRenderer = transform.Find("cardbase0").GetComponent<SpriteRenderer>();
        state = State.Recycle;
        base.Awake();
    }

    /// <summary>
    /// Left hand: the stock and the waste move to the other side of the board. The waste fans out
    /// to the right in both modes (GameView keeps its top card at the fan's right end in left-hand
    /// mode), so its base also moves left by the fan's width to mirror the fan.
    /// </summary>
    protected override float GetLeftHandShift(int baseIndex)
    {

        return baseIndex == (int)Position.RESPOUNSE ? 2 * GetComponentInParent<GameView>(true).deckHorzPadding : 0;
    }
}
