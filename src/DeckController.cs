using UnityEngine;

/// <summary>
/// The stock ("cardbase0") and waste ("cardbase1") bases. The stock base shows whether an empty
/// stock may still be recycled.
/// </summary>
public class DeckController : MonoBehaviour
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
    private Vector3[] mRightHandPositions;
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

    private void Awake()
    {

        mBaseRenderer = transform.Find("cardbase0").GetComponent<SpriteRenderer>();
        state = State.Recycle;

        // The scene lays the bases out for the right hand
        mRightHandPositions = new Vector3[transform.childCount];
        for (int i = 0; i < mRightHandPositions.Length; i++)
        {

            mRightHandPositions[i] = transform.GetChild(i).localPosition;
        }

        UpdateHandMode(Prefs.Instance.GetBool("left_hand_mode"));
    }

    /// <summary>
    /// Left hand: the stock and the waste move to the other side of the board (x mirrored). The
    /// waste fans out to the right in both modes (GameView keeps its top card at the fan's right
    /// end in left-hand mode), so its base also moves left by the fan's width to mirror the fan.
    /// </summary>
    public void UpdateHandMode(bool leftHand)
    {

        for (int i = 0; i < mRightHandPositions.Length; i++)
        {

            Vector3 pos = mRightHandPositions[i];
            float fanWidth = leftHand && i == (int)Position.RESPOUNSE ? 2 * GetComponentInParent<GameView>(true).deckHorzPadding : 0;
            transform.GetChild(i).localPosition = leftHand ? new Vector3(-pos.x - fanWidth, pos.y, pos.z) : pos;
        }
    }
}
