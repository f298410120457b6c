/*
 * Runs one solitaire table: it holds every card's model in a three-level array of piles and keeps
 * one pooled card object per card id. It turns drags and clicks into moves, draws and undos, and
 * also produces hints, auto-collect, the magic-stick move and the win celebration. Each action
 * changes the model at once and then animates the card objects with ActionRun chains. The
 * completion callback then clears mIsRunningAnimate, pushes an Operation onto the undo stack and
 * raises an event on handleEventDelegate. Call LoadGameData (and LoadGameExtraData if needed)
 * before StartGame; Clear returns the table to Empty and sends every object back to its pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DragonBones;
using UnityEngine.EventSystems;


/// <summary>
/// Receives drag callbacks from every card object and from the deck's base slot, because SpawnCards
/// and Awake both register this instance as their listener delegate.
/// </summary>
public class GameView : MonoBehaviour, CardDragListenerDelegate {

    /// <summary>
    /// Observers get an event type plus a payload whose type depends on the event. It can be
    /// MoveData, DrawData, a CardPosition or null. During auto collect, ConcatCardBegin carries the
    /// whole Operation instead of MoveData.
    /// </summary>
    public delegate void HandleGameViewEvent(EventType eventType, object data);

    /// <summary>
    /// Most actions raise a Begin event before their animation starts and the matching End event
    /// from the animation's completion callback, so observers can bracket the busy period.
    /// </summary>
    public enum EventType {

        DragCardWillBegin,
        DragCardBegan,
        DragCardEnded,

        ConcatCardBegin,
        ConcatCardEnd,
        ConcatCardAndRevealBegin,
        ConcatCardAndRevealStartReveal,
        ConcatCardAndRevealEnd,
        ConcatCardUsingMagicStickBegin,
        ConcatCardUsingMagicStickEnd,

        DrawCardBegin,
        DrawCardEnd,
        UndoConcatCard,
        UndoDrawCard,

        DealCardBegin,
        DealCardEnd,

        CelebrateBegin,
        CelebrateEnd
    }

    /// <summary>
    /// Empty after Awake and Clear, DealingCards while the deal animation runs, Running once all
    /// tableau cards have landed, and AutoCollecting once AutoCollect starts. Drags are refused in
    /// every state but Running.
    /// </summary>
    public enum State {

        Empty,
        DealingCards,
        Running,
        AutoCollecting
    }

    /// <summary>
    /// Selects which horizontal offset formula GetCardTargetWorldPosition uses for the fanned
    /// response pile.
    /// </summary>
    public enum DeckExpandType : int {

        LeftOpen = 0,
        RightOpen = 1
    }

    /// <summary>
    /// TestMove's result. Only OkMove and OkMoveAndReveal let a move go ahead; each other value
    /// names the rule that blocked it.
    /// </summary>
    public enum MoveResultCode {

        OkMove,
        OkMoveAndReveal,

        ErrorSameColor,
        ErrorValueUnordered,
        ErrorNonKingToFree,
        ErrorNonAceToFoundation,
        ErrorDiffSuitToFoundation,
        ErrorTooManyCardToFoundation,
        ErrorUnorderedToFoundation,
        ErrorCardToDeck
    }

    /// <summary>
    /// LoadGameExtraData copies only deckTraverseCount and deckTraverseLimit from this struct.
    /// </summary>
    public struct ExtraData
    {
        public List<Operation> historyOps;
        public List<int> cardConcatTimes;
        public int deckTraverseCount;
        public int deckTraverseLimit;
    }

    /// <summary>
    /// Resource paths that double as ObjectPool keys. An object must be recycled under the same
    /// path it was fetched with.
    /// </summary>
    private const string CARD_PREFAB_PATH = "Prefabs/GameCore/PokerCard";
    private const string CARD_GLOW_PREFAB_PATH = "Prefabs/Effects/CardGlow";
    private const string CELEBRATE_FIREWORK_PREFAB_PATH = "Prefabs/Effects/Fireworks";
    private const string MS_IN_PREFAB_PATH = "Prefabs/Effects/msineffect";
    private const string MS_OUT_PREFAB_PATH = "Prefabs/Effects/msouteffect";
    private const string MS_PREFAB_PATH = "Prefabs/Effects/mseffect";

    public DeckExpandType deckExpandType;

    public DeckController deckController;
    public TableauController tableauController;
    public FoundationController foundationController;

    public GameObject magicStickRight;
    public GameObject magicStickLeft;

    /// <summary>
    /// Z depth for cards that are lifted by a drag or an animation. TakeUpCards places the first
    /// card here and each following card one card thickness nearer, so a lifted run draws above the
    /// resting piles.
    /// </summary>
    public float takenUpCardPositionZ;
    public float deckHorzPadding;
    public float tableauVertPaddingFront;
    public float tableauVertPaddingBack;

    /// <summary>
    /// Indexed as [(int)ContainerType][column][row]. Row 0 is the bottom of a pile and the last row
    /// is its top. LoadGameData builds it from cloned models and ClearCards sets it to null, after
    /// which every accessor that reads it fails until data is loaded again.
    /// </summary>
    private List<CardModel>[][] mCards;
    /// <summary>
    /// Sorted by card id in SpawnCards, so GetGameObjectWithCardId can index it directly. That
    /// lookup relies on the ids running from 0 to count-1.
    /// </summary>
    private List<GameObject> mCardObjects;
    /// <summary>
    /// One counter per card id: a forward Move increments the moved bottom card and an undo
    /// decrements it. GenerateHints skips tableau cards whose count is not zero.
    /// </summary>
    private List<int> mCardConcatTimes;
    /// <summary>
    /// Magic-stick object taken from the pool while UseMagicStick animates; it is recycled when
    /// that animation ends or by ExecuteSchedules.
    /// </summary>
    private GameObject usingMagicStick;
    /// <summary>
    /// Temporary object that carries the Bezier path for the stick's flight; it is destroyed once
    /// the stick arrives.
    /// </summary>
    private GameObject usingStickMovePath;

    /// <summary>
    /// Card objects picked up by the current gesture, with the grabbed card at index 0 and the
    /// cards resting on it after it. While the list is non-empty, isRunningAnimate reports true.
    /// </summary>
    private List<GameObject> mTouchingCards = new List<GameObject>();
    /// <summary>
    /// Set by the first OnCardDragMoved so the cards are raised only once per drag.
    /// </summary>
    private bool mTouchingCardsHaveMoved;
    /// <summary>
    /// Glow objects fetched during the celebration. ThrowCard removes its own glow when it
    /// finishes, and CleanCelebrate recycles whatever remains.
    /// </summary>
    private List<GameObject> mUsingCardGlow = new List<GameObject>();

    /// <summary>
    /// Pooled objects waiting in a ScheduleRecycle coroutine, mapped to their pool path, so
    /// ExecuteSchedules can recycle them at once if the table is cleared first.
    /// </summary>
    private Dictionary<GameObject, string> schedulingRecycle = new Dictionary<GameObject, string>();

    /// <summary>
    /// Undo stack. Entries are pushed only from animation completion callbacks, and UseMagicStick
    /// empties it.
    /// </summary>
    private Stack<Operation> mHistoryOperations = new Stack<Operation>();

    /// <summary>
    /// Sprite copies and frames created for a hint animation. They are destroyed, not pooled, when
    /// the hint ends or is stopped.
    /// </summary>
    private List<GameObject> mHintObjects = new List<GameObject>();

    /// <summary>
    /// Cards taken from the base pile per draw, read from the loaded game data.
    /// </summary>
    private int mMaxDrawCount;
    /// <summary>
    /// Number of times the response pile has been turned back into the base pile. Draw changes it
    /// only for a draw count of 0, adding one forward and subtracting one on undo.
    /// </summary>
    private int mDeckTraverseCount;
    /// <summary>
    /// A negative value means the deck can be recycled without limit; see
    /// HasReachedDeckTraverseLimit.
    /// </summary>
    private int mDeckTraverseLimit;

    // Things related to draw card Action
    private readonly float kMoveCardsBackSpeed = 30f;
    /// <summary>
    /// Every speed below divides the distance to the target to give the move duration. For example,
    /// a 3 unit move at 15 gives 0.2 seconds.
    /// </summary>
    private readonly float kMoveHintCardsSpeed = 15f;
    private readonly float kMoveMagicStickCardsSpeed = 20f;
    private readonly float kFixColSpeed = 10f;
    private readonly float kDrawCardsSpeed = 15f;
    private readonly float kMoveCardsSpeed = 30f;

    // Things related to auto collect
    private bool mIsRunningAnimate = false;

    // Things related to user setting
    private bool mLeftHand;

    // Things related to hint
    private ActionRun mCountDownToAutoHint;
    /// <summary>
    /// Holds the follow-up hint that CountDownAutoHint plays 0.5 seconds after the first one; it is
    /// kept so CancelAutoHint can stop it too.
    /// </summary>
    private ActionRun mCountDownToAutoHintVice;
    /// <summary>
    /// How many top cards of the response pile are fanned out sideways. The layout, hit-point and
    /// FixCol arithmetic all use this count.
    /// </summary>
    private readonly int mFrontFacingCardAtDeckCount = 3;
    /// <summary>
    /// The deck's empty base slot, named cardbase0. Clicking it is routed through OnCardDragEnded
    /// as a deck click.
    /// </summary>
    private GameObject mDeck0Base;
    /// <summary>
    /// Non-null exactly while a hint animation plays; its completion callback and
    /// StopHintingAnimate both reset it to null.
    /// </summary>
    private ActionRun mRunningHintAnimate;

    // Things related to dead end
    private ActionRun[] mFadeInAndOut = new ActionRun[4];

    // Things related to Celebrate animation
    private readonly float mCardThickness = 0.02f;
    /// <summary>
    /// Per-card z step: a card at row r rests at z = -(r + 1) * 0.02, so each higher row sits
    /// nearer the camera.
    /// </summary>
    private State mCurrentState;
    /// <summary>
    /// Set by SkipCelebrate; ScheduleThrowCard checks it before throwing each further card.
    /// </summary>
    private bool mIsCelebrateSkipped;
    /// <summary>
    /// Counts exploded cards; CelebrateEnd is raised when it reaches 52.
    /// </summary>
    private int mExplodedCardCount;

    // Accessors

    public State currentState
    {

        // Only DealCardsAnimate, AutoCollect, Clear and Awake write this state.
        get { return mCurrentState; }
    }

    public HandleGameViewEvent handleEventDelegate
    {
        get;
        set;
    }
    /// <summary>
    /// Needed by the hint and collect logic to work out which deck cards a series of draws can
    /// reach.
    /// </summary>
    public int maxDrawCount
    {
        get { return mMaxDrawCount; }
    }

    public bool isFinished
    {

        // Every foundation column must hold 13 cards; one short column makes the table unfinished.
        get
        {
            // Finished when the foundation 13 * 4 those are full.
            for (int i = 0; i < mCards[(int)ContainerType.FOUNDATION].Length; i++)
            {
                if (mCards[(int)ContainerType.FOUNDATION][i].Count < 13)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool isAutoCollectable
    {
        get
        {
            // With no traverse limit and one card per draw, every deck card can eventually be
            // drawn, so only face-down tableau cards block collecting. Otherwise the base pile
            // must also be empty and at most one card may remain in the response pile.
            if (mDeckTraverseLimit < 0 && maxDrawCount == 1)
            {
                // In case this is a one card drawn without backwards, the situation is a little different
                return unrevealedCount == 0;
            }
            
            List<CardModel>[] deck = this[ContainerType.DECK];
            return unrevealedCount == 0 && deck[(int)DeckController.Position.BASE].Count == 0 && deck[(int)DeckController.Position.RESPOUNSE].Count <= 1;
        }
    }

    public bool isDeadEnd
    {
        get
        {
            // GenerateHints is lazy, so this asks only for the first hint and stops; the table is
            // a dead end when no hint exists at all.
            IEnumerator<Operation> it = GenerateHints().GetEnumerator();
            return !it.MoveNext();
        }
    }

    public int unrevealedCount
    {
        get
        {
            // Counts face-down cards in all tableau columns; zero is the condition
            // isAutoCollectable uses.
            List<CardModel>[] tableau = this[ContainerType.TABLEAU];
            int count = 0;

            for (int i = 0; i < tableau.Length; ++i)
            {

                for (int j = 0; j < tableau[i].Count; ++j)
                {

                    count += tableau[i][j].frontIsShown ? 0 : 1;
                }
            }

            return count;
        }
    }

    // Indexers

    public CardModel this[CardPosition position]
    {

        get
        {
            // No range checks: a bad column or row throws from the list or array indexer.
            return mCards[(int)position.containerType][position.col][position.row];
        }
    }

    public List<CardModel> this[ColumnPosition position]
    {

        get
        {

            return mCards[(int)position.containerType][position.col];
        }
    }

    public List<CardModel>[] this[ContainerType containerType]
    {

        get
        {
            return mCards[(int)containerType];

        }
    }

    private void FireEvent(EventType eventType, object data = null)
    {

        // Events raised while no handler is assigned are dropped.
        if (handleEventDelegate != null)
        {

            handleEventDelegate(eventType, data);

        }

    }


    public bool isRunningAnimate
    {
        get
        {
            // Counts a drag in progress as animating, so undo, hints and other drags can check
            // this one flag.
            return mIsRunningAnimate || mTouchingCards.Count > 0;
        }
    }

    public bool isRunningHintAnimate
    {
        get
        {
            return mRunningHintAnimate != null;
        }
    }

    // Use this for initialization
    private void Awake()
    {

        // Grab control
        this.mDeck0Base = this.deckController.transform.Find("cardbase0").gameObject;
        // The empty deck slot has no CardController, so OnCardDragEnded treats a gesture that ends
        // on it as a deck click.
        this.mDeck0Base.GetComponent<CardDraggableListener>().listenerDelegate = this;

        this.mCurrentState = State.Empty;

        // Handle the hand mode
        this.mLeftHand = Prefs.Instance.GetBool("left_hand_mode");
        // Only one of the two magic-stick buttons is shown, matching the saved hand mode;
        // OnHandModeChange keeps this in step later.
        this.magicStickLeft.SetActive(this.mLeftHand);
        this.magicStickRight.SetActive(!this.mLeftHand);
        Prefs.Instance.AddOnValueChangeListener("left_hand_mode", OnHandModeChange);

        // Register UI Event
        DialogManager.Instance.onDialogEvent += OnDialogEvent;

        ObjectPool poolInstance = ObjectPool.Instance;
        // Preloads 52 card objects, one per card SpawnCards will ask for, plus one of each
        // magic-stick effect.
        poolInstance.PreloadObjects(CARD_PREFAB_PATH, 52);
        poolInstance.PreloadObjects(MS_IN_PREFAB_PATH, 1);
        poolInstance.PreloadObjects(MS_OUT_PREFAB_PATH, 1);

        // Preload magic stick slot
        GameObject stick = poolInstance.GetObject(MS_PREFAB_PATH);
        stick.SetActive(true);
        stick.SetActive(false);
        poolInstance.RecycleObject(MS_PREFAB_PATH, stick);
    }

    private void OnDialogEvent(DialogController dialog, DialogController.EventType etype)
    {
        // Only full-screen dialogs change visibility. The table is hidden when one finishes
        // showing, and on a dismiss it stays hidden only if another full-screen dialog is still
        // listed.
        if (dialog.isFullScreen)
        {
            // fullscreen dialog is about to show or hide, so the game view's layer can no more be visible
            if (etype == DialogController.EventType.AnimateDismissStart || etype == DialogController.EventType.AnimateShowFinish)
            {

                // Find returns the first full-screen dialog or null, and the result is converted
                // to bool for the test.
                bool hasFullScreenDialog = DialogManager.Instance.dialogs.Find(d => d.isFullScreen);
                int layer = hasFullScreenDialog ? LayerMask.NameToLayer("Invisible") : LayerMask.NameToLayer("Default");
                // Skips the recursive walk when the layer is already right.
                if (layer != gameObject.layer)
                {

                    SetLayerRecursively(gameObject, layer);
                }

            }

        }
    }

    /// <summary>
    /// Depth-first: sets the layer on gobj and then on every child, all the way down.
    /// </summary>
    private void SetLayerRecursively(GameObject gobj, int layer)
    {

        gobj.layer = layer;
        for (int i = 0; i < gobj.transform.childCount; ++i)
        {

            GameObject child = gobj.transform.GetChild(i).gameObject;
            SetLayerRecursively(child, layer);
        }
    }

    public CardPosition GetCardPositionById(int cardId)
    {

        // Linear scan over every container, column and row, returning the first match. If no card
        // has the id, a default CardPosition is returned.
        for (int i = 0; i < mCards.Length; ++i)
        {
            List<CardModel>[] cols = mCards[i];
            for (int j = 0; j < cols.Length; ++j)
            {

                List<CardModel> col = cols[j];
                for (int k = 0; k < col.Count; ++k)
                {
                    if (cardId == col[k].id)
                    {
                        return new CardPosition((ContainerType)i, j, k);
                    }

                }
            }
        }

        return new CardPosition();

    }

    /// <summary>
    /// Return a card list in the pile
    /// </summary>
    /// <param name="position"> the beginning card position to get </param>
    /// <param name="maxCardCount"> the maximum card count in the list </param>
    /// <returns></returns>
    private List<CardModel> RetrieveCardList(CardPosition position, int maxCardCount = 65535)
    {
        List<CardModel> col = this[new ColumnPosition(position)];
        List<CardModel> list = new List<CardModel>();

        for (int r = position.row; r < col.Count && list.Count < maxCardCount; ++r)
        {
            list.Add(this[new CardPosition(position.containerType, position.col, r)]);
        }
        return list;

    }

    /// <summary>
    /// Get the target world position with the card position
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private Vector3 GetCardTargetWorldPosition(CardPosition position)
    {

        // Computes where a card at position should rest; z always comes from the row, so higher
        // rows draw on top.
        switch (position.containerType)
        {


            case ContainerType.DECK:

                {
                    Vector3 cardBase = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;

                    // The base pile is a plain stack on its slot with no sideways offset.
                    if (position.col == (int)DeckController.Position.BASE)
                    {

                        return new Vector3(cardBase.x, cardBase.y, -(position.row + 1) * mCardThickness);

                    }
                    else if (position.col == (int)DeckController.Position.RESPOUNSE)
                    {

                        // calculate the horz padding
                        int horzPadding;
                        // horzPadding is a fan slot from 0 to 2. When the response pile holds
                        // three cards or fewer, right-hand mode puts row r in slot r, while
                        // left-hand mode counts back from the top. For example, with two cards row
                        // 1 goes to slot 2 and row 0 to slot 1.
                        if (this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE)].Count <= mFrontFacingCardAtDeckCount)
                        {

                            horzPadding = mLeftHand ?
                                mFrontFacingCardAtDeckCount - 1 - (this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE)].Count - (position.row + 1)) :
                                position.row;

                        }
                        else if (this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE)].Count - (position.row + 1) < mFrontFacingCardAtDeckCount)
                        {

                            horzPadding = mFrontFacingCardAtDeckCount - 1 - (this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE)].Count - (position.row + 1));

                        }
                        else
                        {

                            horzPadding = 0;

                        }

                        // hand mode and different base
                        switch (deckExpandType)
                        {

                            case DeckExpandType.RightOpen:
                                return new Vector3(horzPadding * deckHorzPadding, 0, -(position.row + 1) * mCardThickness) + cardBase;


                            case DeckExpandType.LeftOpen:
                                // With mFrontFacingCardAtDeckCount at 3 the subtracted term is
                                // zero, so LeftOpen currently gives the same x offset as
                                // RightOpen.
                                return new Vector3((horzPadding - (this.mFrontFacingCardAtDeckCount - 3)) * deckHorzPadding, 0f, -(position.row + 1) * mCardThickness) + cardBase;
                        }
                    }


                    // A deck column that is neither base nor response falls through to the zero
                    // vector at the end.
                    break;
                }

            case ContainerType.FOUNDATION:
                return GetGameObjectAtColBase(new ColumnPosition(position)).transform.position + new Vector3(0f, 0f, -(position.row + 1) * mCardThickness);

            // Tableau cards cascade downward: each card below the target row pushes it down by the
            // face-up or face-down padding. For example, row 3 above two face-down cards and one
            // face-up card drops by 2 * back + 1 * front.
            case ContainerType.TABLEAU:
                {

                    Vector3 cardBase = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;

                    // Calculate vert padding
                    List<CardModel> lowerCards = this[new ColumnPosition(position)];
                    int frontCount = 0, backCount = 0;
                    for (int i = 0; i < position.row; ++i)
                    {

                        if (lowerCards[i].frontIsShown)
                        {

                            frontCount++;

                        }
                        else
                        {

                            backCount++;

                        }
                    }

                    cardBase.y -= tableauVertPaddingFront * frontCount + tableauVertPaddingBack * backCount;
                    cardBase.z -= (position.row + 1) * mCardThickness;
                    return cardBase;
                }

            default:
                break;

        }
        // Fallback for unknown containers: the world origin.
        return new Vector3();
    }

    private GameObject GetGameObjectWithCardId(int cardId)
    {

        // Relies on the id-ordered list built in SpawnCards.
        return mCardObjects[cardId];
    }

    private GameObject GetGameObjectAtColBase(ColumnPosition colPos)
    {


        // The name array is indexed by the ContainerType value, so its order must match that enum.
        // The slot objects are found by name on every call.
        string[] containerRootName = { "Deck", "Foundation", "Tableau" };
        return GameObject.Find(containerRootName[(int)colPos.containerType]).transform.Find("cardbase" + colPos.col).gameObject;
    }

    private List<GameObject> GetGameObjectListFromPos(CardPosition position)
    {

        List<GameObject> objList = new List<GameObject>();
        List<CardModel> col = this[new ColumnPosition(position)];
        // CardPosition is a value type (UseMagicStick uses it as a nullable), so advancing row
        // here changes only the local copy.
        while (position.row < col.Count)
        {

            objList.Add(GetGameObjectWithCardId(this[position].id));
            position.row++;
        }

        return objList;
    }

    private ColumnPosition GetCardBaseColPosition(GameObject obj)
    {

        string[] containerRootName = { "Deck", "Foundation", "Tableau" };

        // The container comes from the parent's name; IndexOf gives -1 for an unknown name. The
        // column is parsed from the last character of the slot name, so only single-digit slots
        // work, for example "cardbase6" gives 6.
        int containerType = Array.IndexOf(containerRootName, obj.transform.parent.name);
        int col = int.Parse(obj.name.Substring(obj.name.Length - 1, 1));
        return new ColumnPosition((ContainerType)containerType, col);
    }

    public void LoadGameData(IBasicGameData data)
    {

        // Store draw count
        mMaxDrawCount = data.drawCount;

        // Store cards data
        mCards = new List<CardModel>[3][];
        for (int i = 0; i < 3; ++i)
        {
            List<CardModel>[] cols = data[(ContainerType)i];
            mCards[i] = new List<CardModel>[cols.Length];
            for (int j = 0; j < cols.Length; ++j)
            {
                // Must clone data, otherwise they will link to a same one
                List<CardModel> col = cols[j];
                mCards[i][j] = new List<CardModel>();
                for (int k = 0; k < col.Count; ++k)
                {
                    mCards[i][j].Add((CardModel)col[k].Clone());
                }
            }
        }
    }

    public void LoadGameExtraData(ExtraData extras)
    {

        // Restores how many deck recycles have happened and how many are allowed.
        mDeckTraverseCount = extras.deckTraverseCount;
        mDeckTraverseLimit = extras.deckTraverseLimit;
    }

    private void SpawnCards()
    {
        // One pooled card object per model, parented to this view and wired to this drag delegate.
        // The list is sorted afterwards because the piles list cards in table order, not id order.
        mCardObjects = new List<GameObject>();
        
        for (int i = 0; i < 3; ++i)
        {
            foreach (List<CardModel> col in mCards[i])
            {

                for (int j = 0; j < col.Count; ++j)
                {

                    GameObject obj = ObjectPool.Instance.GetObject(CARD_PREFAB_PATH);
                    obj.SetActive(true);
                    obj.GetComponent<CardController>().Init(col[j]);
                    obj.transform.parent = this.transform;
                    obj.GetComponent<CardDraggableListener>().listenerDelegate = this;

                    mCardObjects.Add(obj);
                }
            }

        }

        // Sort card objects
        mCardObjects.Sort((GameObject obj1, GameObject obj2) => {
            int id1 = obj1.GetComponent<CardController>().data.id;
            int id2 = obj2.GetComponent<CardController>().data.id;

            if (id1 < id2)
            {
                return -1;
            }else if (id1 > id2)
            {
                return 1;
            }else
            {
                return 0;
            }
        });

        // One concat counter per card object
        mCardConcatTimes = new List<int>();
        for (int i = 0; i < mCardObjects.Count; i++)
        {
            mCardConcatTimes.Add(0);
        }

    }

    private void ClearCards()
    {
        // Forgets any drag in progress before the objects go back to the pool.
        mTouchingCards.Clear();

        if (mCardObjects != null) {


            foreach (GameObject obj in mCardObjects)
            {
                // transform has been reseted when fixing cols

                obj.SetActive(false);
                // Rotation is reset before pooling, which undoes the spin ThrowCard gives
                // celebrated cards.
                obj.transform.rotation = new Quaternion();
                ObjectPool.Instance.RecycleObject(CARD_PREFAB_PATH, obj);
            }

            mCardObjects.Clear();
        }
        // The model goes too; LoadGameData must run again before StartGame.
        mCards = null;
    }

    /// <summary>
    /// Recycles or destroys at once everything UseMagicStick and ScheduleRecycle would otherwise
    /// release later, then empties the pending map.
    /// </summary>
    private void ExecuteSchedules()
    {
        
        if (usingMagicStick != null)
        {

            usingMagicStick.SetActive(false);
            ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH, usingMagicStick);
            usingMagicStick = null;

        }

        if (usingStickMovePath != null)
        {

            usingStickMovePath.SetActive(false);
            UnityEngine.Object.Destroy(usingStickMovePath);
            usingMagicStick = null;

        }

        foreach (KeyValuePair<GameObject, string> kvp in schedulingRecycle)
        {

            ObjectPool.Instance.RecycleObject(kvp.Value, kvp.Key);
        }

        schedulingRecycle.Clear();
    }

    private void DealCardsAnimate()
    {
        // The state and the Begin event come first, so drags are refused for the whole deal.
        mCurrentState = State.DealingCards;
        FireEvent(EventType.DealCardBegin, null);

        // start timer
        float start = Time.realtimeSinceStartup;

        // Set target position of each listed cards, it's convenient to write like this.
        List<CardModel>[] decks = this[ContainerType.DECK];
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];

        // Base pile cards jump straight to their stacked places; only tableau cards are animated.
        for (int i = 0; i < decks[(int)DeckController.Position.BASE].Count; i++)
        {

            GetGameObjectWithCardId(decks[(int)DeckController.Position.BASE][i].id).transform.position = GetCardTargetWorldPosition(new CardPosition(ContainerType.DECK, (int)DeckController.Position.BASE, i));
        }

        // Every tableau card starts face down on top of the base pile's top card, so the base pile
        // must hold at least one card.
        Vector3 origin = GetGameObjectWithCardId(decks[(int)DeckController.Position.BASE][decks[(int)DeckController.Position.BASE].Count - 1].id).transform.position;

        for (int i = 0; i < tableau.Length; i++)
        {

            for (int j = 0; j < tableau[i].Count; j++)
            {

                GameObject o = GetGameObjectWithCardId(tableau[i][j].id);
                CardController cardController = o.GetComponent<CardController>();
                cardController.frontShown = false;
                o.transform.position = origin;
            }
        }

        // animation of dealing cards
        int doneCount = 0;
        // The deal sound loops on channel 1 until the last card lands.
        SoundManager.GetInstance().PlayAudio(1, "deal_cards", true);
        ActionRunCallFunc.CallFunc DealCardAnimateDoneCallback = () =>
        {

            doneCount++;
            // The state becomes Running only after the 28th landing callback, so this count must
            // equal the number of tableau cards in the loaded layout.
            if (doneCount == 28)
            {
                SoundManager.GetInstance().StopAudio(1);
                mCurrentState = State.Running;
                FireEvent(EventType.DealCardEnd, null);

                print("deal used time === " + (Time.realtimeSinceStartup - start));
            }
        };

        for (int i = 0; i < tableau.Length; i++)
        {

            for (int j = 0; j < tableau[i].Count; j++)
            {
                CardPosition position = new CardPosition(ContainerType.TABLEAU, i, j);
                GameObject obj = GetGameObjectWithCardId(tableau[i][j].id);
                Vector3 targetPos = GetCardTargetWorldPosition(position);
                // The move lasts distance / 20 seconds.
                float time = Vector2.Distance(obj.transform.position, targetPos) / 20f;

                // last card flips
                ActionRunWait wait = new ActionRunWait(this, 0.05f * (tableau.Length - j - 1 + tableau.Length) * j / 2f + 0.05f * i);
                ActionRunMoveTo moveTo = new ActionRunMoveTo(this, obj.transform, targetPos, time);
                ActionRunCallFunc callFunc = new ActionRunCallFunc(this, DealCardAnimateDoneCallback);

                // Cards under the top of a column only move. The top card runs its flip alongside
                // the move in a spawn, so it lands face up.
                if (j != tableau[i].Count - 1)
                {
                    new ActionRunSequence(this, new ActionRun[] { wait, moveTo, callFunc }).Run();
                }
                else
                {
                    CardController cardController = obj.GetComponent<CardController>();

                    ActionRun flip = cardController.CreateFlipAction(false, 0.5f);
                    new ActionRunSequence(this, new ActionRun[] { wait, new ActionRunSpawn(this, new ActionRun[] { flip, moveTo }), callFunc }).Run();

                }
            }
        }
    }


    public void Clear()
    {

        // Teardown order matters: animations and timers are stopped before the cards are pooled.
        // ExecuteSchedules runs before StopAllCoroutines, so objects still waiting in
        // ScheduleRecycle are recycled rather than stranded.
        deckController.state = DeckController.State.Recycle;
        StopHintingAnimate();
        CancelAutoHint();
        CleanCelebrate();

        ClearCards();
        ExecuteSchedules();

        StopAllCoroutines();

        mHistoryOperations.Clear();

        mIsRunningAnimate = false;
        mCurrentState = State.Empty;
    }


    public void StartGame()
    {
        // Needs mCards from LoadGameData; the deal sets the state to Running when it finishes.
        SpawnCards();
        DealCardsAnimate();

    }

    /// <summary>
    /// Check whether a card is able to be moved or not
    /// </summary>
    /// <param name="cardId"> the card id</param>
    /// <returns></returns>
    private bool IsCardMovable(int cardId)
    {

        // Face-down cards never move and base pile cards are never dragged. Only the top card of
        // the response pile or of a foundation column moves. Any face-up tableau card moves,
        // together with the cards above it.
        CardPosition cardPosition = GetCardPositionById(cardId);
        CardModel cardModel = this[cardPosition];
        if (!cardModel.frontIsShown)
        {
            return false;
        }

        if (cardPosition.containerType == ContainerType.DECK)
        {

            if (cardPosition.col == (int)DeckController.Position.BASE)
            {

                return false;

            }
            else
            {

                return cardPosition.row + 1 == this[new ColumnPosition(cardPosition.containerType, cardPosition.col)].Count;

            }

        }
        else if (cardPosition.containerType == ContainerType.FOUNDATION)
        {
            return this[new ColumnPosition(cardPosition.containerType, cardPosition.col)].Count == cardPosition.row + 1;
        }
        else
        {
            return true;
        }
    }

    #region CardDragDelegate
    public bool OnCardDragWillBegin(GameObject obj, PointerEventData data)
    {
        // Any touch cancels a running hint first, and the WillBegin event fires even if the drag
        // is then refused.
        StopHintingAnimate();

        Debug.Log("drag will begin");
        FireEvent(EventType.DragCardWillBegin);

        // When animating, can't drag cards
        if (isRunningAnimate || currentState != State.Running)
        {
            Debug.Log("return " + isRunningAnimate + "   " + !(currentState == State.Running));
            return false;
        }

        // Objects without a CardController, such as the deck slot, are never dragged; a card in
        // the middle of its shake animation is refused too.
        if (obj.GetComponent<CardController>() != null)
        {
            return !obj.GetComponent<CardController>().isShaking && IsCardMovable(obj.GetComponent<CardController>().data.id);
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Collects the objects that travel with the gesture: one card from the deck or a foundation,
    /// or the grabbed tableau card plus every card above it in row order.
    /// </summary>
    public void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable)
    {
        // Shouldn't be here
        if (isRunningAnimate || currentState != State.Running)
        {

            return;
        }

        FireEvent(EventType.DragCardBegan);

        CardPosition position = GetCardPositionById(obj.GetComponent<CardController>().data.id);
        if (position.containerType == ContainerType.DECK)
        {

            mTouchingCards.Add(obj);

        }
        else if (position.containerType == ContainerType.FOUNDATION)
        {

            mTouchingCards.Add(obj);

        }
        else
        {

            for (int i = position.row; i < this[new ColumnPosition(position.containerType, position.col)].Count; i++)
            {

                mTouchingCards.Add(GetGameObjectWithCardId(this[new CardPosition(position.containerType, position.col, i)].id));
            }

        }

        // Reset per gesture so OnCardDragMoved raises the cards on its first call.
        mTouchingCardsHaveMoved = false;

        Debug.Log("touchingcards size1 === " + mTouchingCards.Count);

    }

    public void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset)
    {

        if (!mTouchingCardsHaveMoved)
        {

            // Lifting on the first move, not on press, keeps a plain tap from changing the cards'
            // depth.
            TakeUpCards(mTouchingCards);
            mTouchingCardsHaveMoved = true;

        }

        // Index 0, the grabbed card, is skipped here; only the cards after it are shifted by the
        // offset.
        for (int i = 1; i < mTouchingCards.Count; i++)
        {

            mTouchingCards[i].transform.position += offset;
        }
    }


    public void OnCardDragEnded(GameObject sender, PointerEventData data, bool hasMoved)
    {

        // As the OnCardDragEnded maybe invoked by an EndDrag event which the BeginDrag event is intercept, so we need this leave.

        Debug.Log("drag end " + mTouchingCards.Count);
        // An EndDrag can arrive for a drag whose begin was refused, so busy or non-running states
        // are ignored here.
        if (mIsRunningAnimate || currentState != State.Running)
        {
            return;
        }

        // Only the gesture that grabbed the first touching card may finish it.
        if (mTouchingCards.Count > 0 && mTouchingCards[0] != sender)
        {

            return;
        }

        FireEvent(EventType.DragCardEnded);

        if (hasMoved)
        {


            // A drop needs a card or empty slot under the dragged card in another column;
            // otherwise the cards slide back.
            GameObject p = FindNearestOverlappedObjBelow(sender);

            if (p != null)
            {

                CardPosition fromPosition = GetCardPositionById(sender.GetComponent<CardController>().data.id);

                CardPosition toPosition;
                // Dropping on a card targets the row just above it; dropping on an empty slot
                // targets row 0 of that column.
                if (p.GetComponent<CardController>() != null)
                {

                    toPosition = GetCardPositionById(p.GetComponent<CardController>().data.id);
                    toPosition.row++;

                }
                else
                {

                    ColumnPosition col = GetCardBaseColPosition(p);
                    toPosition = new CardPosition(col.containerType, col.col, 0);

                }



                if (fromPosition == toPosition)
                {

                    MoveCardsback();

                }
                else
                {

                    AttemptMove(fromPosition, toPosition);


                }

            }
            else
            {

                MoveCardsback();

            }
        }
        else
        {
            // A tap without movement: on a base pile card it draws, on a movable card it tries an
            // automatic move and shakes the cards if none exists. On the deck slot itself it draws
            // as well.
            if (sender.GetComponent<CardController>() != null)
            {
                CardPosition position = GetCardPositionById(sender.GetComponent<CardController>().data.id);
                if (position.containerType == ContainerType.DECK && position.col == (int)DeckController.Position.BASE)
                {
                    OnDeck0Clicked();
                }
                else if (IsCardMovable(sender.GetComponent<CardController>().data.id) && !sender.GetComponent<CardController>().isShaking)
                {
                    if (!AutoMoveCard(this[position].id))
                    {
                        ShakeCards( mTouchingCards);
                    }

                }

            }
            else
            {
                OnDeck0Clicked();
            }

        }

        // Cleared last. MoveCardsback and ShakeCards take their own copies, because their
        // callbacks outlive this list.
        mTouchingCards.Clear();
        Debug.Log("clear touching cards");
    }

    private bool HasReachedDeckTraverseLimit()
    {
        // True when one more recycle would reach the limit. For limit 3, counts 0 and 1 still
        // allow a recycle, and count 2 blocks it. That allows three passes through the deck, the
        // first pass plus two recycles.
        return mDeckTraverseLimit >= 0 && mDeckTraverseCount + 1 == mDeckTraverseLimit;
    }

    private void OnDeck0Clicked()
    {

        Debug.Log("click deck");

        List<CardModel>[] deck = this[ContainerType.DECK];
        // Nothing to draw or recycle when both deck piles are empty.
        if (deck[(int)DeckController.Position.BASE].Count + deck[(int)DeckController.Position.RESPOUNSE].Count == 0)
        {

            Debug.Log("no cards at deck");
            return;
        }

        // If the response pile's top card is still shaking from a failed move, its animation is
        // reset to Idle and it is dropped back into place before the draw moves cards under it.
        if (deck[(int)DeckController.Position.RESPOUNSE].Count > 0)
        {

            //  shake deck 1

            CardController deck1CardCtrl = GetGameObjectWithCardId(deck[(int)DeckController.Position.RESPOUNSE][deck[(int)DeckController.Position.RESPOUNSE].Count - 1].id).GetComponent<CardController>();
            if (deck1CardCtrl.isShaking)
            {

                List<GameObject> shakingCards = new List<GameObject>();
                shakingCards.Add(deck1CardCtrl.gameObject);

                deck1CardCtrl.GetComponent<Animator>().Play("Idle");
                PutDownCards(shakingCards);
            }
        }

        // A draw count of 0 means the whole response pile is turned back into the base pile;
        // otherwise up to mMaxDrawCount cards are drawn. For example, 2 cards left with 3 per draw
        // draws 2.
        ColumnPosition deck0Column = new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.BASE);
        int drawCount;
        if (this[deck0Column].Count == 0)
        {
            // Recollect

            drawCount = 0;

        }
        else
        {

            drawCount = Mathf.Min(this[deck0Column].Count, mMaxDrawCount);
        }

        // A recycle past the traverse limit is refused with no event and no animation.
        if (drawCount == 0 && HasReachedDeckTraverseLimit())
        {
            Debug.Log("deck traverse limited");
            return;
        }

        Debug.Log("draw cards count == " + drawCount);
        mIsRunningAnimate = true;
        FireEvent(EventType.DrawCardBegin, new DrawData(drawCount));
        
        // The DRAW record stores the same count, so undo can replay it with Draw reversed.
        Draw(drawCount, false, () =>
        {
            mIsRunningAnimate = false;
            mHistoryOperations.Push(new Operation(
                Operation.Type.DRAW,
                new DrawData(drawCount)
            ));
            FireEvent(EventType.DrawCardEnd, new DrawData(drawCount));
        });
    }

    public int GetConcatCount(int cardId)
    {
        // Indexed by card id; valid only after SpawnCards.
        return mCardConcatTimes[cardId];
    }
    
    /// <summary>
    /// Undo the last history operation
    /// </summary>
    public void UndoOperation()
    {

        // Undo does nothing when the stack is empty, and it is also emptied by UseMagicStick.
        StopHintingAnimate();

        if (mHistoryOperations.Count > 0)
        {

            Operation operation = mHistoryOperations.Pop();

            Debug.Log("undo operation == " + operation);
            // A plain move is reversed by running Move with the same positions and isReversed set.
            if (operation.type == Operation.Type.CONCAT)
            {

                MoveData data = (MoveData)operation.data;

                mIsRunningAnimate = true;
                Move(data.fromPosition, data.toPosition, true, () =>
                {
                    mIsRunningAnimate = false;
                    FireEvent(EventType.UndoConcatCard, (MoveData)operation.data);
                });

            }
            else if (operation.type == Operation.Type.CONCAT_REVEAL)
            {

                // The card at fromPosition.row - 1 is the one the move revealed. It is flipped
                // first, and the moved cards come back only when the flip ends.
                MoveData data = (MoveData)operation.data;

                // flips
                CardPosition target = new CardPosition(
                    data.fromPosition.containerType,
                    data.fromPosition.col,
                    data.fromPosition.row - 1
                    );
                mIsRunningAnimate = true;
                Flip(target, true, () =>
                {

                    Move(data.fromPosition, data.toPosition, true, () =>
                    {
                        mIsRunningAnimate = false;
                        FireEvent(EventType.UndoConcatCard, (MoveData)operation.data);
                    });

                });

            }
            else if (operation.type == Operation.Type.DRAW)
            {
                // Replays Draw with the stored count and isReversed set, which undoes a draw or a
                // recycle.
                DrawData data = (DrawData)operation.data;

                mIsRunningAnimate = true;
                Draw(data.drawCount, true, () =>
                {

                    mIsRunningAnimate = false;
                    FireEvent(EventType.UndoDrawCard, (DrawData)operation.data);
                });

            }
        }
    }

    /// <summary>
    /// Animates sprite copies so the real cards never move. The model is changed for a moment so
    /// GetCardPositionById and GetCardTargetWorldPosition can compute the destination slots. The
    /// change is rolled back straight after the actions are created.
    /// </summary>
    private void AnimateHintMove(MoveData moveData, Action doneCallback = null)
    {

        List<CardModel> cardList = RetrieveCardList(moveData.fromPosition);
        mHintObjects = new List<GameObject>();
        for (int i = 0; i < cardList.Count; i++)
        {

            // Each copy reuses the card's current sprite on the PokerCards sorting layer, so it
            // looks the same as the card it copies.
            GameObject obj = new GameObject();
            obj.transform.parent = this.transform;

            GameObject cardObj = GetGameObjectWithCardId(cardList[i].id);

            // Create sprite
            obj.AddComponent<SpriteRenderer>();
            obj.GetComponent<SpriteRenderer>().sprite = cardObj.GetComponent<CardController>().spriteRenderer.sprite;
            obj.GetComponent<SpriteRenderer>().sortingLayerName = "PokerCards";

            // Set position
            obj.transform.position = cardObj.transform.position;

            mHintObjects.Add(obj);
        }
        TakeUpCards(mHintObjects);

        // Create frame object
        GameObject frameObj = FrameHintCard.CreateGameObject(mHintObjects);
        // The frame is parented to the first copy, so destroying the copies also removes it.
        frameObj.transform.parent = mHintObjects[0].transform;

        List<CardModel> fromPile = this[new ColumnPosition(moveData.fromPosition)];
        List<CardModel> toPile = this[new ColumnPosition(moveData.toPosition)];

        // Temporary model change: cardList is appended to the target pile and cut from the source
        // pile's top.
        toPile.AddRange(cardList);
        fromPile.RemoveRange(fromPile.Count - cardList.Count, cardList.Count);

        TakeUpCards(mHintObjects);

        CardPosition cardPos;
        Vector3 targetPos;

        List<ActionRun> actionList = new List<ActionRun>();
        for (int i = 0; i < cardList.Count; i++)
        {

            cardPos = GetCardPositionById(cardList[i].id);
            targetPos = GetCardTargetWorldPosition(cardPos);
            // The copy keeps its raised z and slides only in x and y.
            targetPos = new Vector3(targetPos.x, targetPos.y, mHintObjects[i].transform.position.z);
            float time = Vector3.Distance(mHintObjects[i].transform.position, targetPos) / kMoveHintCardsSpeed;
            actionList.Add(new ActionRunMoveTo(this, mHintObjects[i].transform, targetPos, time));
        }

        ActionRunCallFunc callFunc = new ActionRunCallFunc(this, () => {

            DestroyObjectsAndClear(mHintObjects);
            mRunningHintAnimate = null;
            if (doneCallback != null)
            {
                
                doneCallback();
            }
        });

        // All copies slide together, stay visible for 0.5 seconds, and are then destroyed before
        // doneCallback runs.
        mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] { new ActionRunSpawn(this, actionList), new ActionRunWait(this, 0.5f), callFunc });
        mRunningHintAnimate.Run();

        // Rolls back the temporary change. cardList still holds the cards in their original order,
        // so the source pile ends up as it was.
        fromPile.AddRange(cardList);
        toPile.RemoveRange(toPile.Count - cardList.Count, cardList.Count);

    }

    private void AnimateHintDraw(DrawData drawData, Action doneCallback = null)
    {

        // A recycle hint cannot show a card moving, so it only fades a frame around the base slot.
        if (drawData.drawCount == 0)
        {

            List<GameObject> objList = new List<GameObject>();
            objList.Add(GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.BASE)));

            GameObject frameObj = FrameHintCard.CreateGameObject(objList);
            mHintObjects.Add(frameObj);

            mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] { 
                frameObj.GetComponent<FrameHintCard>().CreateFadeInOutAction(2, 0.8f),
                new ActionRunCallFunc(this, () => {
                    
                    mRunningHintAnimate = null;
                    DestroyObjectsAndClear(mHintObjects);
                    
                    if(doneCallback != null){
                        doneCallback();
                    }
                })
            });

            mRunningHintAnimate.Run();

        }
        else
        {

            // For a draw hint, a copy of the base pile's top card slides to the response slot in
            // 0.3 seconds, then stays 0.5 seconds before being removed.
            List<GameObject> fromObjs = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, (int)DeckController.Position.BASE, 0));

            // 1.Copy the card need to be moved to a temporary obj
            GameObject obj = new GameObject();
            obj.transform.parent = this.transform;

            // Create sprite
            obj.AddComponent<SpriteRenderer>();
            obj.GetComponent<SpriteRenderer>().sprite = fromObjs[fromObjs.Count - 1].GetComponent<CardController>().spriteRenderer.sprite;
            obj.GetComponent<SpriteRenderer>().sortingLayerName = "PokerCards";

            // Set position
            obj.transform.position = fromObjs[fromObjs.Count - 1].transform.position;


            List<GameObject> toTransferObjList = new List<GameObject>();
            toTransferObjList.Add(obj);
            TakeUpCards(toTransferObjList);

            // 1.5 add frame to object
            GameObject frameObj = FrameHintCard.CreateGameObject(toTransferObjList);
            frameObj.transform.parent = toTransferObjList[0].transform;
            // Only the copy is listed; its child frame is destroyed along with it.
            mHintObjects.Add(toTransferObjList[0]);

            // 2.Move the temporary card
            GameObject respounsePileBase = GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE));
            ActionRunMoveTo moveTo = new ActionRunMoveTo(this, toTransferObjList[0].transform, new Vector3(respounsePileBase.transform.position.x, respounsePileBase.transform.position.y, toTransferObjList[0].transform.position.z), 0.3f);
            mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] { moveTo, new ActionRunWait(this, 0.5f), new ActionRunCallFunc(this, () => {
                
                mRunningHintAnimate = null;
                DestroyObjectsAndClear(mHintObjects);
                if(doneCallback != null){
                    doneCallback();
                    
                }
                
            })});
            mRunningHintAnimate.Run();
        }
    }

    private void DestroyObjectsAndClear(List<GameObject> objList)
    {
        foreach (GameObject o in objList)
        {
            // Unity's Destroy takes effect at the end of the frame, and children are destroyed
            // with their parent.
            UnityEngine.Object.Destroy(o);
        }

        objList.Clear();
    }

    private void ShakeCards(List<GameObject> cards)
    {

        // The list is copied because the caller clears mTouchingCards right after this returns.
        List<GameObject> cardsToShake = new List<GameObject>(cards);
        TakeUpCards(cardsToShake);

        int counter = 0;
        // One callback per touching card. When the count reaches cardsToShake.Count, the cards are
        // dropped back into place.
        foreach (GameObject card in mTouchingCards)
        {

            card.GetComponent<CardController>().Shake(() =>
            {
                counter++;
                if (counter == cardsToShake.Count)
                {

                    PutDownCards(cardsToShake);
                }
            });

        }


        SoundManager.GetInstance().PlayAudio(6, "auto_move_fail");
    }

    public void CountDownAutoHint()
    {

        // Only runs when the auto_hint preference is on; any countdown already running is
        // cancelled first.
        if (Prefs.Instance.GetBool("auto_hint"))
        {

            CancelAutoHint();

            ActionRunWait wait = new ActionRunWait(this, 10);
            ActionRunCallFunc callfunc = new ActionRunCallFunc(this, () => {

                // Every 10 seconds a hint plays, and 0.5 seconds after it ends the same first hint
                // plays once more. If GiveHint finds no move, its callback never runs and no
                // second hint plays.
                GiveHint(() =>
                {

                    ActionRunWait delayWait = new ActionRunWait(this, 0.5f);
                    ActionRunCallFunc cancelCallFunc = new ActionRunCallFunc(this, () =>
                    {
                        GiveHint();
                    });

                    mCountDownToAutoHintVice = new ActionRunSequence(this, new ActionRun[] { delayWait, cancelCallFunc });
                    mCountDownToAutoHintVice.Run();
                });

            });

            // Repeats until CancelAutoHint stops it.
            mCountDownToAutoHint = new ActionRunRepeat(this, new ActionRunSequence(this, new ActionRun[] { wait, callfunc }), ActionRunRepeat.REPEAT_FOREVER);
            mCountDownToAutoHint.Run();

        }

    }

    private void StopHintingAnimate()
    {

        if (mRunningHintAnimate != null)
        {
            mRunningHintAnimate.Stop();
            mRunningHintAnimate = null;

            DestroyObjectsAndClear(mHintObjects);
        }
    }

    public void CancelAutoHint()
    {

        if (mCountDownToAutoHint != null)
        {

            mCountDownToAutoHint.Stop();
            mCountDownToAutoHint = null;

        }

        if (mCountDownToAutoHintVice != null)
        {

            mCountDownToAutoHintVice.Stop();
            mCountDownToAutoHintVice = null;
        }

    }


    public bool GiveHint(Action doneCallback = null)
    {

        // Only the first operation GenerateHints yields is shown; moves go through AnimateHintMove
        // and draws or recycles through AnimateHintDraw.
        IEnumerator<Operation> iter = GenerateHints().GetEnumerator();
        if (iter.MoveNext())
        {

            switch (iter.Current.type)
            {

                case Operation.Type.CONCAT:
                case Operation.Type.CONCAT_REVEAL:

                    AnimateHintMove((MoveData)iter.Current.data, doneCallback);

                    break;

                case Operation.Type.DRAW:

                    AnimateHintDraw((DrawData)iter.Current.data, doneCallback);
                    break;

            }

            return true;
        }
        else
        {
            // On a dead end a message shows for 5 seconds, false is returned and doneCallback is
            // never called.
            string msg = "It's a dead end. Use magic stick instead.";
            Debug.Log(msg);
            DebugUtils.ShowMsgForAWhile(msg, 5f);

            return false;
        }
    }

    private void AttemptMove(CardPosition fromPosition, CardPosition toPosition)
    {

        // Illegal drops slide the cards back. Legal ones are pushed to the undo stack only after
        // their animation ends.
        MoveResultCode moveResult = TestMove(fromPosition, toPosition);
        Debug.Log("move rescode = " + moveResult);
        if (moveResult == MoveResultCode.OkMove)
        {

            // ok
            mIsRunningAnimate = true;
            FireEvent(EventType.ConcatCardBegin, new MoveData(fromPosition, toPosition));

            Move(fromPosition, toPosition, false, () =>
            {

                mIsRunningAnimate = false;
                mHistoryOperations.Push(new Operation(
                    Operation.Type.CONCAT,
                    new MoveData(fromPosition, toPosition)
                ));
                FireEvent(EventType.ConcatCardEnd, new MoveData(fromPosition, toPosition));

            });
        }
        else if (moveResult == MoveResultCode.OkMoveAndReveal)
        {
            // ok and reveal
            mIsRunningAnimate = true;
            FireEvent(EventType.ConcatCardAndRevealBegin, new MoveData(fromPosition, toPosition));

            // After a reveal move, the card that was under the moved run is flipped. The
            // CONCAT_REVEAL record lets undo turn it back over.
            Move(fromPosition, toPosition, false, () =>
            {

                CardPosition target = new CardPosition(
                    fromPosition.containerType,
                    fromPosition.col,
                    fromPosition.row - 1
                    );

                FireEvent(EventType.ConcatCardAndRevealStartReveal, new MoveData(fromPosition, toPosition));
                Flip(target, false, () =>
                {
                    mIsRunningAnimate = false;
                    mHistoryOperations.Push(new Operation(
                        Operation.Type.CONCAT_REVEAL,
                        new MoveData(fromPosition, toPosition)
                    ));
                    FireEvent(EventType.ConcatCardAndRevealEnd, new MoveData(fromPosition, toPosition));

                });

            });

        }
        else
        {

            MoveCardsback();
        }

    }


    /// <summary>
    /// Checks the card at fromPosition, plus up to maxCardCount cards above it, against the top of
    /// toPosition's column; toPosition.row itself is not used. The source row must exist, since
    /// fromPile[0] is read.
    /// </summary>
    private MoveResultCode TestMove(CardPosition fromPosition, CardPosition toPosition, int maxCardCount = 65535)
    {

        List<CardModel> fromPile = RetrieveCardList(fromPosition, maxCardCount);
        List<CardModel> dstPile = this[new ColumnPosition(toPosition)];

        switch (toPosition.containerType)
        {
            case ContainerType.TABLEAU:

                // Only a card with cardNumber 12 may start an empty tableau column; anything else
                // gives ErrorNonKingToFree.
                if (dstPile.Count == 0)
                {
                    if (fromPile[0].cardNumber != 12)
                    {
                        return MoveResultCode.ErrorNonKingToFree;
                    }
                }
                else
                {

                    // On a tableau pile the moved card must differ in suit color and be one lower.
                    // For example, cardNumber 5 can go on 6 of the other color.
                    if (fromPile[0].suitColor == dstPile[dstPile.Count - 1].suitColor)
                    {
                        return MoveResultCode.ErrorSameColor;
                    }

                    if (fromPile[0].cardNumber + 1 != dstPile[dstPile.Count - 1].cardNumber)
                    {
                        return MoveResultCode.ErrorValueUnordered;
                    }
                }

                break;


            case ContainerType.FOUNDATION:

                // Foundations take one card at a time: cardNumber 0 on an empty column, otherwise
                // the same suit one higher. For example, 3 can go on 2 of its suit.
                if (fromPile.Count > 1)
                {
                    return MoveResultCode.ErrorTooManyCardToFoundation;
                }

                if (dstPile.Count == 0)
                {
                    if (fromPile[0].cardNumber != 0)
                    {

                        return MoveResultCode.ErrorNonAceToFoundation;
                    }
                }
                else
                {

                    if (dstPile[dstPile.Count - 1].suit != fromPile[0].suit)
                    {

                        return MoveResultCode.ErrorDiffSuitToFoundation;
                    }

                    if (dstPile[dstPile.Count - 1].cardNumber + 1 != fromPile[0].cardNumber)
                    {

                        return MoveResultCode.ErrorUnorderedToFoundation;
                    }
                }

                break;


            case ContainerType.DECK:
            default:
                return MoveResultCode.ErrorCardToDeck;
        }

        // Concat ok, need to check whether need reveal a card from tableau
        bool fromHasUpper = fromPosition.row > 0;

        CardPosition upperCardPosition = new CardPosition(
            fromPosition.containerType,
            fromPosition.col,
            fromPosition.row - 1);

        if (
            fromPosition.containerType == ContainerType.TABLEAU
                && fromHasUpper
                && !this[upperCardPosition].frontIsShown
            )
        {

            // Need reveal
            return MoveResultCode.OkMoveAndReveal;

        }
        else
        {

            return MoveResultCode.OkMove;
        }
    }

    /// <summary>
    /// Candidates are the top card or empty slot of each tableau and foundation column. Ones in the
    /// dragged card's own column are skipped. Of those that overlap it, the one whose centre lies
    /// nearest in x and y wins.
    /// </summary>
    private GameObject FindNearestOverlappedObjBelow(GameObject card)
    {

        GameObject nearestObj = null;
        CardController cardCtrl = card.GetComponent<CardController>();
        Collider2D cardCol = card.GetComponent<Collider2D>();

        ColumnPosition fromColPos = new ColumnPosition(GetCardPositionById(cardCtrl.data.id));

        foreach (GameObject testObj in GetTestOverlappedObjects(cardCtrl))
        {

            Collider2D testObjCol = testObj.GetComponent<Collider2D>();
            CardController testObjCtrl = testObj.GetComponent<CardController>();
            ColumnPosition toColPos = testObjCtrl ? new ColumnPosition(GetCardPositionById(testObjCtrl.data.id)) : GetCardBaseColPosition(testObj);

            if (IsOverlapped(cardCol, testObjCol) && fromColPos != toColPos)
            {

                if (nearestObj == null)
                {

                    nearestObj = testObj;

                }
                else
                {

                    Vector2 nearestPos = new Vector2(nearestObj.transform.position.x, nearestObj.transform.position.y);
                    Vector2 cardPos = new Vector2(card.transform.position.x, card.transform.position.y);
                    Vector2 testObjPos = new Vector2(testObj.transform.position.x, testObj.transform.position.y);

                    if (Vector2.Distance(nearestPos, cardPos) > Vector2.Distance(testObjPos, cardPos))
                    {

                        nearestObj = testObj;
                    }

                }

            }
        }

        return nearestObj;


    }

    private bool IsOverlapped(Collider2D coll1, Collider2D coll2)
    {

        Bounds bounds = coll1.bounds;
        Bounds testBounds = coll2.bounds;

        // Both rects are built the same way from collider bounds, and z is dropped, so the test is
        // in x and y only.
        Rect rect = new Rect(bounds.center, bounds.size);
        Rect testRect = new Rect(testBounds.center, testBounds.size);
        return rect.Overlaps(testRect);
    }

    private GameObject[] GetTestOverlappedObjects(CardController card)
    {

        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] foundation = this[ContainerType.FOUNDATION];
        // Exactly one entry per tableau and foundation column, so counter fills the whole array.
        GameObject[] objsToTest = new GameObject[tableau.Length + foundation.Length];

        int counter = 0;
        for (int i = 0; i < tableau.Length; i++)
        {
            if (tableau[i].Count > 0)
            {

                CardModel cardInTableau = tableau[i][tableau[i].Count - 1];

                objsToTest[counter++] = GetGameObjectWithCardId(cardInTableau.id);
            }
            else
            {

                objsToTest[counter++] = GetGameObjectAtColBase(new ColumnPosition(ContainerType.TABLEAU, i));
            }

        }

        for (int i = 0; i < foundation.Length; i++)
        {

            if (foundation[i].Count > 0)
            {

                CardModel cardInFoundation = foundation[i][foundation[i].Count - 1];

                objsToTest[counter++] = GetGameObjectWithCardId(cardInFoundation.id);
            }
            else
            {

                objsToTest[counter++] = GetGameObjectAtColBase(new ColumnPosition(ContainerType.FOUNDATION, i));
            }

        }

        return objsToTest;

    }
    #endregion

    #region CardMove

    /// <summary>
    /// Picks the next auto-collect step in priority order. Tableau tops go to a foundation first,
    /// then deck cards to a foundation, then deck cards to the tableau. Null means nothing is left
    /// to do.
    /// </summary>
    private Operation GenerateCollectOp()
    {

        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];

        // Assume the foundation are all Ace

        {
            CardPosition position;
            Operation operation;

            for (int i = 0; i < tableau.Length; ++i)
            {

                if (tableau[i].Count > 0)
                {
                    position = new CardPosition(ContainerType.TABLEAU, i, tableau[i].Count - 1);
                    operation = TryGenerateConcatOperation(position, ContainerType.FOUNDATION);
                    if (operation != null)
                    {

                        return operation;

                    }

                }

            }
        }

        CardPosition pos;
        foreach (int cardId in GetValidOperandsFromDeck())
        {
            pos = GetCardPositionById(cardId);

            // A reachable deck card that fits is played directly only when it is the response
            // pile's top card. Otherwise the step is a draw: 0, meaning a recycle, when the base
            // pile is empty, else the normal draw count.
            Operation op = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION, 1);
            if (op != null)
            {
                if (pos.col == (int)DeckController.Position.RESPOUNSE && pos.row == deck[pos.col].Count - 1)
                {


                    return op;

                }
                else
                {

                    return new Operation(Operation.Type.DRAW, new DrawData(deck[(int)DeckController.Position.BASE].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[(int)DeckController.Position.BASE].Count)));
                }

            }

        }


        // Deck cards that fit only on the tableau are used last, so foundation moves always come
        // first.
        foreach (int cardId in GetValidOperandsFromDeck())
        {

            pos = GetCardPositionById(cardId);

            Operation op = TryGenerateConcatOperation(pos, ContainerType.TABLEAU, 1);
            if (op != null)
            {


                if (pos.col == (int)DeckController.Position.RESPOUNSE && pos.row == deck[pos.col].Count - 1)
                {


                    return op;

                }
                else
                {

                    return new Operation(Operation.Type.DRAW, new DrawData(deck[(int)DeckController.Position.BASE].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[(int)DeckController.Position.BASE].Count)));
                }

            }

        }

        return null;

    }

    private void CollectLoop()
    {

        // The loop ends once every foundation column holds 13 cards, or when GenerateCollectOp
        // returns null.
        if (isFinished)
        {

            return;

        }

        Operation op = GenerateCollectOp();
        if (op != null)
        {

            // Only CONCAT and DRAW steps are handled. With no face-down tableau card, which
            // isAutoCollectable requires, TryGenerateConcatOperation cannot produce CONCAT_REVEAL.
            switch (op.type)
            {

                case Operation.Type.CONCAT:
                    MoveData moveData = op.data as MoveData;

                    mIsRunningAnimate = true;
                    FireEvent(EventType.ConcatCardBegin, op);
                    Move(moveData.fromPosition, moveData.toPosition, false, () =>
                    {

                        mIsRunningAnimate = false;
                        mHistoryOperations.Push(op);
                        FireEvent(EventType.ConcatCardEnd, moveData);
                        // Each step calls the loop again from its completion callback, so steps
                        // run one after another and each is pushed to the undo stack.
                        CollectLoop();
                    });

                    break;

                case Operation.Type.DRAW:

                    DrawData drawData = op.data as DrawData;
                    mIsRunningAnimate = true;
                    FireEvent(EventType.DrawCardBegin, drawData);
                    Draw(drawData.drawCount, false, () =>
                    {

                        mIsRunningAnimate = false;
                        mHistoryOperations.Push(op);
                        FireEvent(EventType.DrawCardEnd, drawData);
                        CollectLoop();

                    });
                    break;
            }

        }


    }

    public void AutoCollect()
    {

        StopHintingAnimate();

        // The state changes before the first step, so drag handlers refuse input while collecting.
        mCurrentState = State.AutoCollecting;
        CollectLoop();
    }

    /// <summary>
    /// Point the magic stick flies to, at the raised z. On a tableau card it is near the card's top
    /// edge, and on a base pile card it is the card's centre. On a response pile card within the
    /// fanned range it is shifted left from the centre by half the card width, minus half the fan
    /// step.
    /// </summary>
    private Vector3 GetHitPoint(CardPosition cardPos, GameObject cardObj)
    {

        SpriteRenderer cardRenderer = cardObj.GetComponent<CardController>().spriteRenderer;
        Vector3 cardWorldPos = cardObj.transform.position;
        Vector2 cardSize = cardRenderer.size;


        if (cardPos.containerType == ContainerType.TABLEAU)
        {
            return new Vector3(cardWorldPos.x, cardWorldPos.y + cardSize.y * 0.5f - tableauVertPaddingBack * 0.5f, this.takenUpCardPositionZ);
        }
        else
        {

            List<CardModel>[] cols = this[cardPos.containerType];
            if (cardPos.col == (int)DeckController.Position.BASE)
            {

                return new Vector3(cardWorldPos.x, cardWorldPos.y, this.takenUpCardPositionZ);
            }
            else
            {

                // Rows from Count + 1 - 3 up to Count - 1 are treated as fanned. For example, with
                // Count 5 that is rows 3 and 4.
                if (cardPos.row < cols[cardPos.col].Count && cardPos.row >= cols[cardPos.col].Count + 1 - this.mFrontFacingCardAtDeckCount)
                {

                    return new Vector3(cardWorldPos.x - cardSize.x * 0.5f + deckHorzPadding * 0.5f, cardWorldPos.y, this.takenUpCardPositionZ);

                }
                else
                {

                    return new Vector3(cardWorldPos.x, cardWorldPos.y, this.takenUpCardPositionZ);

                }
            }
        }

    }

    /// <summary>
    /// User magic stick to concat a card.
    /// </summary>
    public void UseMagicStick(bool cheatWin = false)
    {

        // Finds one card that could go straight to a foundation, moves it there in the model, and
        // animates a stick tapping it on its way.
        StopHintingAnimate();

        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];

        /*
            Logic, find the bottom most overlaped card in a pile and concat it with foundation.
        */
        CardPosition? cheatOriginPosition = null;
        CardPosition? cheatDestinationPosition = null;

        // Find the current pile watch has overlaped card
        for (int i = 0; i < tableau.Length; i++)
        {

            for (int j = 0; j < tableau[i].Count; j++)
            {

                // Only face-down tableau cards qualify unless cheatWin is set, which allows any
                // card. Of the candidates, the one with the lowest cardNumber wins.
                if (cheatWin || !tableau[i][j].frontIsShown)
                {
                    CardPosition testPosition = new CardPosition(ContainerType.TABLEAU, i, j);
                    Operation operation = TryGenerateConcatOperation(testPosition, ContainerType.FOUNDATION, 1);

                    if (operation != null)
                    {

                        if (!cheatOriginPosition.HasValue || this[cheatOriginPosition.Value].cardNumber > tableau[i][j].cardNumber)
                        {

                            cheatOriginPosition = new CardPosition(ContainerType.TABLEAU, i, j);
                            cheatDestinationPosition = ((MoveData)operation.data).toPosition;

                        }

                    }

                }

            }
        }

        // The deck is searched only if the tableau gave nothing; here the last matching card found
        // is the one used.
        if (!cheatOriginPosition.HasValue)
        {

            for (int i = 0; i < deck.Length; i++)
            {

                for (int j = 0; j < deck[i].Count; j++)
                {

                    CardPosition testPosition = new CardPosition(ContainerType.DECK, i, j);
                    Operation operation = TryGenerateConcatOperation(testPosition, ContainerType.FOUNDATION, 1);

                    if (operation != null)
                    {

                        cheatOriginPosition = new CardPosition(ContainerType.DECK, i, j);
                        cheatDestinationPosition = ((MoveData)operation.data).toPosition;
                    }

                }
            }
        }

        if (cheatOriginPosition.HasValue && cheatDestinationPosition.HasValue)
        {

            // Move data
            this[cheatDestinationPosition.Value.containerType][cheatDestinationPosition.Value.col].Add(this[cheatOriginPosition.Value]);
            this[cheatOriginPosition.Value.containerType][cheatOriginPosition.Value.col].RemoveAt(cheatOriginPosition.Value.row);


            // Looked up at the destination, so this is the chosen card's object, still resting at
            // its old place.
            GameObject cheatDesObj = GetGameObjectWithCardId(this[cheatDestinationPosition.Value].id);
            // Show magic stick

            string magicStickBtnName = mLeftHand ? "ButtonMagicStickLeft" : "ButtonMagicStick";
            Vector3 magicStickBtnPos = GameObject.Find(magicStickBtnName).transform.position;
            magicStickBtnPos = new Vector3(magicStickBtnPos.x, magicStickBtnPos.y, -5f);

            Vector3 stickOffset = new Vector3((mLeftHand ? -1 : 1) * 1.8f, -0.25f, 0f);



            GameObject msInEffect = ObjectPool.Instance.GetObject(MS_IN_PREFAB_PATH);
            msInEffect.transform.position = magicStickBtnPos;
            msInEffect.SetActive(true);

            ParticleSystem msinParticleSys = msInEffect.GetComponent<ParticleSystem>();

            // The entry effect returns to the pool after its duration plus its longest particle
            // lifetime.
            StartCoroutine(ScheduleRecycle(MS_IN_PREFAB_PATH, msInEffect, msinParticleSys.main.duration + msinParticleSys.main.startLifetime.constantMax));

            usingMagicStick = ObjectPool.Instance.GetObject(MS_PREFAB_PATH);
            usingMagicStick.transform.position = magicStickBtnPos + stickOffset;

            ActionRunWait showEff = new ActionRunWait(this, 0.15f);

            Vector3 scaler = usingMagicStick.transform.localScale;
            // The stick is mirrored in x for left-hand mode, matching the button it starts from.
            scaler.x = mLeftHand ? -Mathf.Abs(scaler.x) : Mathf.Abs(scaler.x);
            usingMagicStick.transform.localScale = scaler;

            showEff.doneCallback = (ActionRun a) =>
            {

                usingMagicStick.SetActive(true);
            };




            // Uses the origin position with the card object's current spot, so the stick aims at
            // where the card still sits.
            Vector3 hitPoint = this.GetHitPoint(cheatOriginPosition.Value, cheatDesObj);
            // Cubic Bezier from the button to the hit point. The two inner control points bow the
            // path, mirrored for left-hand mode.
            usingStickMovePath = new GameObject("BezierSpline");
            BezierSpline spline = usingStickMovePath.AddComponent<BezierSpline>();
            spline.Reset();

            spline.SetControlPoint(0, magicStickBtnPos + stickOffset);


            spline.SetControlPoint(3, hitPoint);

            

            if (mLeftHand)
            {
                
                spline.SetControlPoint(1, new Vector3(0.5f, -5.5f, hitPoint.z));
                spline.SetControlPoint(2, new Vector3(2, 0f, hitPoint.z));
            }
            else
            {
                spline.SetControlPoint(1, new Vector3(-0.5f, -5.5f, hitPoint.z));
                spline.SetControlPoint(2, new Vector3(-2, 0f, hitPoint.z));
                
            }

            // The stick flies along the spline with Hermite easing, in 1 second or 0.1 with
            // cheatWin. On arrival the path object is destroyed and the ms2 armature animation
            // fades in.
            ActionRunMoveTo moveStickTo = new ActionRunMoveTo(this, usingMagicStick.transform, hitPoint, cheatWin ? 0.1f : 1);
            moveStickTo.interpolator = Mathfx.Hermite;
            moveStickTo.path = spline;
            moveStickTo.doneCallback = (ActionRun a) =>
            {

                GameObject.Destroy(usingStickMovePath);
                usingStickMovePath = null;


                UnityArmatureComponent armature = usingMagicStick.GetComponent<UnityArmatureComponent>();
                armature.animation.FadeIn("ms2");
                

            };

            ActionRunWait wait = new ActionRunWait(this, cheatWin ? 0.1f : 0.2f);
            ActionRun flip = cheatDesObj.GetComponent<CardController>().CreateFlipAction(false, 0.25f);

            Vector3 targetPos = GetCardTargetWorldPosition(cheatDestinationPosition.Value);
            float flyToTime = Vector3.Distance(cheatDesObj.transform.position, targetPos) / kMoveMagicStickCardsSpeed;
            // The card flies at kMoveMagicStickCardsSpeed, or in a fixed 0.1 seconds with
            // cheatWin. It is raised when the flight starts and snapped to its model slot when it
            // ends.
            ActionRunMoveTo moveTo = new ActionRunMoveTo(this, cheatDesObj.transform, targetPos, cheatWin ? 0.1f : flyToTime);

            List<GameObject> cardList = new List<GameObject>();
            cardList.Add(cheatDesObj);

            moveTo.startCallback = (ActionRun a) =>
            {

                TakeUpCards(cardList);
            };

            moveTo.doneCallback = (ActionRun a) =>
            {

                PutDownCards(cardList);
            };

            ActionRun showMagicStickAction;

            // A face-down card is flipped before it flies; a face-up one flies directly.
            if (cheatDesObj.GetComponent<CardController>().frontShown)
            {

                showMagicStickAction = new ActionRunSequence(this, new ActionRun[] { showEff, moveStickTo, wait, moveTo });

            }
            else
            {

                showMagicStickAction = new ActionRunSequence(this, new ActionRun[] { showEff, moveStickTo, wait, flip, moveTo });
            }

            showMagicStickAction.Run();

            mIsRunningAnimate = true;
            FireEvent(EventType.ConcatCardUsingMagicStickBegin, cheatOriginPosition.Value);
            showMagicStickAction.doneCallback = (ActionRun action) =>
            {

                GameObject msOutEffect = ObjectPool.Instance.GetObject(MS_OUT_PREFAB_PATH);
                msOutEffect.transform.position = usingMagicStick.transform.position - stickOffset;
                msOutEffect.SetActive(true);

                ParticleSystem msOutParticleSys = msOutEffect.GetComponent<ParticleSystem>();

                StartCoroutine(ScheduleRecycle(MS_OUT_PREFAB_PATH, msOutEffect, msOutParticleSys.main.startLifetime.constantMax + msOutParticleSys.main.duration));

                usingMagicStick.SetActive(false);
                ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH, usingMagicStick);
                usingMagicStick = null;
                mIsRunningAnimate = false;
                // Just fix col of the cheatOriginPosition col
                this.FixCol(new ColumnPosition(cheatOriginPosition.Value), 0, 255);
                FireEvent(EventType.ConcatCardUsingMagicStickEnd, cheatOriginPosition.Value);

            };

            // The shifted rows would make recorded MoveData positions point at the wrong cards, so
            // undo history is dropped.
            mHistoryOperations.Clear();
        }

        if (!cheatWin)
        {
            // Real uses are reported to tracking; cheat wins are not.
            AppUtils.UACTrackEvent("solitaire_items_use", 3);
        }
    }

    private void TakeUpCards(List<GameObject> cards)
    {

        for (int i = 0; i < cards.Count; i++)
        {

            // Card i goes to takenUpCardPositionZ - i * 0.02. For example, with -5 the cards sit
            // at -5, -5.02 and -5.04, so later cards draw above earlier ones, as in a resting
            // pile.
            cards[i].transform.position = new Vector3(cards[i].transform.position.x, cards[i].transform.position.y, takenUpCardPositionZ - i * mCardThickness);
        }
    }

    private void PutDownCards(List<GameObject> cards)
    {

        for (int i = 0; i < cards.Count; i++)
        {

            // Snaps each object to the slot its model position gives; no animation.
            CardPosition position = GetCardPositionById(cards[i].GetComponent<CardController>().data.id);
            cards[i].transform.position = GetCardTargetWorldPosition(position);
        }
    }

    /// <summary>
    /// Slides rows minRow to maxRow inclusive to their computed slots at kFixColSpeed. A range with
    /// maxRow below minRow moves nothing.
    /// </summary>
    private void FixCol(ColumnPosition col, int minRow, int maxRow = 255)
    {

        List<CardModel> cols = this[col];
        for (int i = minRow; i < cols.Count && i <= maxRow; i++)
        {

            CardPosition position = new CardPosition(col.containerType, col.col, i);
            GameObject obj = GetGameObjectWithCardId(this[position].id);

            Vector3 targetPos = GetCardTargetWorldPosition(position);
            float time = Vector3.Distance(obj.transform.position, targetPos) / kFixColSpeed;

            ActionRunMoveTo moveTo = new ActionRunMoveTo(this, obj.transform, targetPos, time);
            moveTo.Run();

        }
    }

    private void Draw(int drawCount, bool isReversed = false, Action animDoneCallback = null)
    {

        Debug.Log("draw count == " + drawCount + " reversed = " + isReversed);

        // A count of 0 is a recycle, which moves the traverse count forward, or back on undo.
        if (drawCount == 0)
        {

            mDeckTraverseCount += isReversed ? -1 : 1;

        }

        int fromColIndex, toColIndex, cardCount, bakCount;
        // Forward draws move cards from base to response, and forward recycles move the whole
        // response pile back to base; reversed calls swap the direction. Reversed recycles take
        // the whole base pile, and reversed draws take drawCount cards.
        if (!isReversed)
        {
            if (drawCount == 0)
            {

                fromColIndex = (int)DeckController.Position.RESPOUNSE;
                toColIndex = (int)DeckController.Position.BASE;
                cardCount = this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE)].Count;

            }
            else
            {
                fromColIndex = (int)DeckController.Position.BASE;
                toColIndex = (int)DeckController.Position.RESPOUNSE;
                cardCount = drawCount;
            }
        }
        else
        {
            if (drawCount == 0)
            {

                fromColIndex = (int)DeckController.Position.BASE;
                toColIndex = (int)DeckController.Position.RESPOUNSE;
                cardCount = this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.BASE)].Count;
            }
            else
            {

                fromColIndex = (int)DeckController.Position.RESPOUNSE;
                toColIndex = (int)DeckController.Position.BASE;
                cardCount = drawCount;
            }
        }

        // Move game objects between pools
        List<GameObject> fromObjs = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, fromColIndex, 0));

        List<GameObject> drawObjList = fromObjs.GetRange(fromObjs.Count - cardCount, cardCount);
        drawObjList.Reverse();
        List<CardModel> fromCol = mCards[(int)ContainerType.DECK][fromColIndex];
        List<CardModel> toCol = mCards[(int)ContainerType.DECK][toColIndex];
        // The top cardCount cards are reversed as they move. For example, base [a,b,c,d,e] drawing
        // 3 takes c,d,e and appends e,d,c, so c ends on top of the response pile. Undo reverses
        // the same slice back into the original order.
        List<CardModel> drawList = fromCol.GetRange(fromCol.Count - cardCount, cardCount);
        drawList.Reverse();
        toCol.AddRange(drawList);
        fromCol.RemoveRange(fromCol.Count - cardCount, cardCount);

        int toBeDrawnCardCount = drawObjList.Count;

        TakeUpCards(drawObjList);

        // Fix, the fromCol
        if (drawCount > 0)
        {
            // bakCount is the response pile's size after the change. Forward: with 4 cards there
            // and 3 drawn, bakCount is 7, and rows 1 to 3, the older cards, slide in to make room.
            // Reversed: the new top three re-fan.
            bakCount = this[new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE)].Count;
            if (isReversed)
            {

                FixCol(new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE), Mathf.Max(0, bakCount - mFrontFacingCardAtDeckCount), bakCount - 1);

            }
            else
            {

                FixCol(new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE), Mathf.Max(0, bakCount - toBeDrawnCardCount - mFrontFacingCardAtDeckCount), bakCount - 1 - toBeDrawnCardCount);

            }

        }

        ActionRun.StartCallback startCallback = (ActionRun action) =>
        {
            GameObject obj = ((ActionRunMoveTo)action).targetComponent.gameObject;
            // Each moving card turns over as its move starts: drawn cards turn face up and
            // recycled ones face down.
            obj.GetComponent<CardController>().frontShown = !obj.GetComponent<CardController>().frontShown;
        };

        ActionRun.DoneCallback doneCallback = (ActionRun action) =>
        {

            toBeDrawnCardCount--;
            // When the last card lands, all are dropped to their resting z and the caller's
            // callback runs once.
            if (toBeDrawnCardCount == 0)
            {

                PutDownCards(drawObjList);
                if (animDoneCallback != null)
                {

                    animDoneCallback();
                }

            }
        };


        for (int i = 0; i < drawObjList.Count; i++)
        {

            CardPosition position = GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
            Vector3 targetPos = GetCardTargetWorldPosition(position);

            // Moves keep the raised z so cards stay above the piles in flight.
            targetPos = new Vector3(targetPos.x, targetPos.y, drawObjList[i].transform.position.z);
            float time = Vector3.Distance(drawObjList[i].transform.position, targetPos) / kDrawCardsSpeed;

            ActionRun action = new ActionRunMoveTo(this, drawObjList[i].transform, targetPos, time);
            action.startCallback = startCallback;
            action.doneCallback = doneCallback;
            action.Run();

        }

        // An empty base pile shows either the recycle state or, once the traverse limit is
        // reached, the banned state.
        if (this[ContainerType.DECK][(int)DeckController.Position.BASE].Count == 0)
        {

            if (HasReachedDeckTraverseLimit())
            {
                deckController.state = DeckController.State.Banned;
            }
            else
            {
                deckController.state = DeckController.State.Recycle;
            }
        }
    }

    private void Flip(CardPosition position, bool isReversed = false, Action animDoneCallback = null)
    {

        Debug.Log("flip == " + position + "  reversed = " + isReversed);
        GameObject obj = GetGameObjectWithCardId(this[position].id);
        CardController cardController = obj.GetComponent<CardController>();
        // The same flip action is used both forward and on undo.
        ActionRun actionFlip = cardController.CreateFlipAction(false, 0.25f);
        actionFlip.doneCallback = (ActionRun action) =>
        {
            if (animDoneCallback != null)
            {

                animDoneCallback();
            }

        };
        actionFlip.Run();
    }

    private void Move(CardPosition fromPosition, CardPosition toPosition, bool isReversed = false, Action animDoneCallback = null)
    {
        Debug.Log("move from = " + fromPosition + " to = " + toPosition + " reversed = " + isReversed);

        // Refresh concat times
        if (isReversed)
        {
            // The undo decrements the card now at toPosition, which is the card the forward move
            // incremented.
            mCardConcatTimes[this[toPosition].id]--;
        }
        else
        {
            mCardConcatTimes[this[fromPosition].id]++;
        }

        int fromContainerType, fromColIndex, fromRowIndex, toContainerType, toColIndex;

        if (!isReversed)
        {
            fromContainerType = (int)fromPosition.containerType;
            fromColIndex = fromPosition.col;
            fromRowIndex = fromPosition.row;

            toContainerType = (int)toPosition.containerType;
            toColIndex = toPosition.col;
        }
        else
        {
            toContainerType = (int)fromPosition.containerType;
            toColIndex = fromPosition.col;

            fromContainerType = (int)toPosition.containerType;
            fromColIndex = toPosition.col;
            fromRowIndex = toPosition.row;
        }

        // Objects are captured before the model changes so they match the moved cards.
        List<GameObject> fromObjs = GetGameObjectListFromPos(new CardPosition((ContainerType)fromContainerType, fromColIndex, 0));
        List<GameObject> moveObjList = fromObjs.GetRange(fromRowIndex, fromObjs.Count - fromRowIndex);
        List<CardModel> fromCol = mCards[fromContainerType][fromColIndex];
        List<CardModel> toCol = mCards[toContainerType][toColIndex];

        toCol.AddRange(fromCol.GetRange(fromRowIndex, fromCol.Count - fromRowIndex));

        fromCol.RemoveRange(fromRowIndex, fromCol.Count - fromRowIndex);


        TakeUpCards(moveObjList);
        int cardCount = moveObjList.Count;

        // Fix, the fromCol
        if (fromPosition.containerType == ContainerType.DECK)
        {
            FixCol(new ColumnPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE), Mathf.Max(0, fromPosition.row - mFrontFacingCardAtDeckCount), fromPosition.row - 1);
        }

        ActionRun.DoneCallback doneCallback = (ActionRun action) =>
        {

            cardCount--;
            if (cardCount == 0)
            {

                PutDownCards(moveObjList);
                // This is a really chic of the solitaire game.
                if (!isReversed && toPosition.containerType == ContainerType.FOUNDATION)
                {

                    GameObject foundationTempObj = GetGameObjectAtColBase(new ColumnPosition(toPosition));

                    GameObject effectObj = UnityEngine.Object.Instantiate(
                        Resources.Load<GameObject>("Prefabs/Effects/pokereffect"),
                        foundationTempObj.transform.position,
                        new Quaternion());


                    ParticleSystem particleSys = effectObj.GetComponent<ParticleSystem>();

                    UnityEngine.Object.Destroy(effectObj, particleSys.main.duration + particleSys.main.startLifetime.constantMax);

                }

                if (animDoneCallback != null)
                {

                    animDoneCallback();
                }

            }
        };

        // Every moved card animates to its new slot; the callback counter finishes the move when
        // the last one lands.
        for (int i = 0; i < moveObjList.Count; i++)
        {

            CardPosition position = GetCardPositionById(moveObjList[i].GetComponent<CardController>().data.id);
            Vector3 targetPos = GetCardTargetWorldPosition(position);

            targetPos = new Vector3(targetPos.x, targetPos.y, moveObjList[i].transform.position.z);
            float time = Vector3.Distance(moveObjList[i].transform.position, targetPos) / kMoveCardsSpeed;

            ActionRun action = new ActionRunMoveTo(this, moveObjList[i].transform, targetPos, time);
            action.doneCallback = doneCallback;
            action.Run();
        }
    }

    private bool AutoMoveCard(int cardId)
    {

        CardPosition position = GetCardPositionById(cardId);
        Operation operation = null;

        // Only a pile's top card tries a foundation first; any card then tries the tableau, taking
        // the cards above it along.
        if (position.row == this[new ColumnPosition(position)].Count - 1)
        {

            operation = TryGenerateConcatOperation(position, ContainerType.FOUNDATION);
        }

        if (operation == null)
        {

            operation = TryGenerateConcatOperation(position, ContainerType.TABLEAU);
        }

        if (operation != null)
        {

            MoveData data = (MoveData)operation.data;

            // Just make sure the final card is the touching one
            if (this[data.fromPosition].id == cardId)
            {

                Debug.Log("auto move");
                if (operation.type == Operation.Type.CONCAT)
                {


                    mIsRunningAnimate = true;
                    FireEvent(EventType.ConcatCardBegin, data);

                    Move(data.fromPosition, data.toPosition, false, () =>
                    {

                        mIsRunningAnimate = false;
                        mHistoryOperations.Push(new Operation(
                            Operation.Type.CONCAT,
                            new MoveData(data.fromPosition, data.toPosition)
                        ));

                        FireEvent(EventType.ConcatCardEnd, data);

                    });
                }
                else if (operation.type == Operation.Type.CONCAT_REVEAL)
                {

                    // ok and reveal
                    mIsRunningAnimate = true;
                    FireEvent(EventType.ConcatCardAndRevealBegin, data);
                    Move(data.fromPosition, data.toPosition, false, () =>
                    {

                        CardPosition target = new CardPosition(
                            data.fromPosition.containerType,
                            data.fromPosition.col,
                            data.fromPosition.row - 1
                            );

                        FireEvent(EventType.ConcatCardAndRevealStartReveal, data);
                        Flip(target, false, () =>
                        {
                            mIsRunningAnimate = false;
                            mHistoryOperations.Push(new Operation(
                                Operation.Type.CONCAT_REVEAL,
                                new MoveData(data.fromPosition, data.toPosition)
                            ));

                            FireEvent(EventType.ConcatCardAndRevealEnd, data);

                        });

                    });

                }

            }

        }

        // True whenever some operation was found, which keeps the caller from shaking the cards.
        return operation != null;

    }

    private void MoveCardsback()
    {

        // Copied because OnCardDragEnded clears mTouchingCards right after this returns. The flag
        // stays set until the last card is back.
        int cardCount = mTouchingCards.Count;
        List<GameObject> cards = new List<GameObject>(mTouchingCards);

        if (cardCount > 0)
        {
            mIsRunningAnimate = true;
        }

        ActionRun.DoneCallback doneCallback = (ActionRun action) =>
        {

            cardCount--;
            if (cardCount == 0)
            {
                mIsRunningAnimate = false;
                PutDownCards(cards);
            }
        };

        for (int i = 0; i < mTouchingCards.Count; i++)
        {

            CardPosition position = GetCardPositionById(mTouchingCards[i].GetComponent<CardController>().data.id);
            Vector3 targetPosition = GetCardTargetWorldPosition(position);

            targetPosition = new Vector3(targetPosition.x, targetPosition.y, mTouchingCards[i].transform.position.z);
            // Cards keep their raised z while sliding, then drop to resting depth once all of them
            // arrive.
            float time = Vector3.Distance(mTouchingCards[i].transform.position, targetPosition) / kMoveCardsBackSpeed;

            ActionRun moveTo = new ActionRunMoveTo(this, mTouchingCards[i].transform, targetPosition, time);
            moveTo.doneCallback = doneCallback;
            moveTo.Run();

        }
    }
    #endregion

    #region Hints

    /// <summary>
    /// Tries each column of the target container in index order, skipping the source's own column.
    /// The destination row is that column's count, and the first legal result wins.
    /// </summary>
    private Operation TryGenerateConcatOperation(CardPosition position, ContainerType targetContainerType, int maxCardCount = 65535)
    {

        List<CardModel>[] sectors = this[targetContainerType];

        for (int i = 0; i < sectors.Length; ++i)
        {

            if (position.containerType != targetContainerType || i != position.col)
            {

                CardPosition fDestPosition = new CardPosition(targetContainerType, i, sectors[i].Count);
                MoveResultCode moveCode = TestMove(position, fDestPosition, maxCardCount);

                if (moveCode == MoveResultCode.OkMove)
                {

                    return new Operation(Operation.Type.CONCAT, new MoveData(position, fDestPosition));

                }
                else if (moveCode == MoveResultCode.OkMoveAndReveal)
                {

                    return new Operation(Operation.Type.CONCAT_REVEAL, new MoveData(position, fDestPosition));

                }
            }
        }

        return null;
    }

    /// <summary>
    /// Lazily yields ids of deck cards that draws could bring to the top of the response pile,
    /// starting with the current top. This is how hints and auto collect reach cards deeper in the
    /// deck.
    /// </summary>
    private IEnumerable<int> GetValidOperandsFromDeck()
    {
        List<CardModel>[] deck = this[ContainerType.DECK];

        if (deck[(int)DeckController.Position.RESPOUNSE].Count > 0)
        {

            yield return this[new CardPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE, deck[(int)DeckController.Position.RESPOUNSE].Count - 1)].id;

        }


        // A recycle can still be needed only if the base pile is empty and the limit is not
        // reached.
        if (deck[(int)DeckController.Position.BASE].Count == 0 && HasReachedDeckTraverseLimit())
        {

            yield break;
        }

        // Traverse the card pile from the beginning

        int row = deck[(int)DeckController.Position.BASE].Count;
        // Steps down the base pile by the draw count, clamping at 0. For example, 7 cards with 3
        // per draw yields rows 4, 1 and 0, the cards that land on top after each draw.
        while (row != 0)
        {

            row -= maxDrawCount;
            if (row < 0)
            {

                row = 0;

            }

            yield return this[new CardPosition(ContainerType.DECK, (int)DeckController.Position.BASE, row)].id;
        }

        // Then the response pile is walked from its bottom: rows 2, 5 and so on with 3 per draw,
        // while below its top row.
        row = -1;
        while (true)
        {

            row += maxDrawCount;
            if (row < deck[(int)DeckController.Position.RESPOUNSE].Count - 1)
            {

                yield return this[new CardPosition(ContainerType.DECK, (int)DeckController.Position.RESPOUNSE, row)].id;

            }
            else
            {

                break;
            }


        }

        // row may define not in following cases

        if (row != deck[(int)DeckController.Position.RESPOUNSE].Count - 1)
        {

            // For example, with 7 base cards, 5 response cards and 3 per draw, the loop above
            // stops with row 5. That gives 4 - 5 + 7 = 6, so base rows 6 and 3 are yielded; row 0
            // is not reached, since the loop needs row above 0.
            row = deck[(int)DeckController.Position.RESPOUNSE].Count - 1 - row + deck[(int)DeckController.Position.BASE].Count;
            while (row > 0)
            {

                yield return this[new CardPosition(ContainerType.DECK, (int)DeckController.Position.BASE, row)].id;

                row -= maxDrawCount;

            }

        }

    }

    // Enumerator
    private IEnumerable<Operation> GenerateHints()
    {

        // Yields hints lazily, in order of preference: tableau-to-tableau, deck-to-tableau,
        // deck-to-foundation, then tableau-to-foundation.
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];

        for (int i = 0; i < tableau.Length; ++i)
        {

            for (int j = 0; j < tableau[i].Count; ++j)
            {

                CardPosition position = new CardPosition(ContainerType.TABLEAU, i, j);
                // Each column offers only its lowest face-up card, and then stops because of the
                // break. It is skipped if it has moved before or if it is a cardNumber 12 card
                // already at row 0.
                bool isWholeColToOtherEmptyCol = position.row == 0 && this[position].cardNumber == 12;
                if (!isWholeColToOtherEmptyCol && this[position].frontIsShown && GetConcatCount(this[position].id) == 0)
                {

                    Operation operation = TryGenerateConcatOperation(position, ContainerType.TABLEAU);
                    if (operation != null)
                    {
                        yield return operation;
                    }
                    break;
                }
            }
        }

        foreach (int cardId in GetValidOperandsFromDeck())
        {

            CardPosition position = GetCardPositionById(cardId);
            Operation moveOperation = TryGenerateConcatOperation(position, ContainerType.TABLEAU, 1);
            if (moveOperation != null)
            {


                if (position.col == (int)DeckController.Position.RESPOUNSE && position.row == deck[position.col].Count - 1)
                {

                    // First deck card
                    yield return moveOperation;

                }
                else
                {

                    // Deck cards that are not the response pile's top card are suggested as a
                    // draw, or as a recycle when the base pile is empty.
                    yield return new Operation(Operation.Type.DRAW, new DrawData(deck[(int)DeckController.Position.BASE].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[(int)DeckController.Position.BASE].Count)));

                }

            }

        }

        foreach (int cardId in GetValidOperandsFromDeck())
        {

            CardPosition position = GetCardPositionById(cardId);

            Operation moveOperation = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);
            if (moveOperation != null)
            {


                if (position.col == (int)DeckController.Position.RESPOUNSE && position.row == deck[position.col].Count - 1)
                {

                    // First deck card
                    yield return moveOperation;

                }
                else
                {

                    yield return new Operation(Operation.Type.DRAW, new DrawData(deck[(int)DeckController.Position.BASE].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[(int)DeckController.Position.BASE].Count)));

                }

            }

        }

        for (int i = 0; i < tableau.Length; ++i)
        {

            for (int j = 0; j < tableau[i].Count; ++j)
            {

                // Concat to foundation
                CardPosition position = new CardPosition(ContainerType.TABLEAU, i, j);
                // With a cap of 1, TestMove checks one card even when others lie on it. A buried
                // card that fits a foundation is hinted by moving the card right above it, if that
                // card is face up and can go elsewhere on the tableau.
                Operation collectOperation = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);
                if (collectOperation != null)
                {

                    if (position.row == tableau[position.col].Count - 1)
                    {

                        yield return collectOperation;

                    }
                    else
                    {

                        // If the card is not on the top of the pile
                        CardPosition lowerPosition = new CardPosition(ContainerType.TABLEAU, i, j + 1);
                        if (this[lowerPosition].frontIsShown)
                        {

                            Operation moveOperation = TryGenerateConcatOperation(lowerPosition, ContainerType.TABLEAU);
                            if (moveOperation != null)
                            {

                                yield return moveOperation;
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region celebrate animaion

    public void ShowCelebrateAnim()
    {

        // Needs 13 cards in every foundation column. Cards are gathered from row 12 down to row 0,
        // and within a row across all columns, so the top cards fly first.
        List<GameObject> celebrateCards = new List<GameObject>(52);
        List<CardModel>[] foundation = this[ContainerType.FOUNDATION];
        for (int i = 12; i >= 0; --i)
        {

            for (int j = 0; j < foundation.Length; ++j)
            {

                celebrateCards.Add(GetGameObjectWithCardId(foundation[j][i].id));
            }

        }

        // Full camera view size for an orthographic camera, laid out around the world origin.
        Vector2 camSize = new Vector2(
            Camera.main.orthographicSize * Camera.main.aspect * 2,
            Camera.main.orthographicSize * 2
        );

        // The paddings are whatever the area of focus are different
        Rect originalArea = new Rect(
            new Vector2(-camSize.x * 0.5f, -camSize.y * 0.5f),
            camSize
        );


        // The box is inset by half a card height at the sides and 4 units at the bottom. Its top
        // sits half a card height below the first card's y, so throws land below their starting
        // height.
        float paddingLeft = celebrateCards[0].GetComponent<CardController>().spriteRenderer.size.y * 0.5f;
        float paddingRight = paddingLeft;
        float paddingTop = originalArea.max.y - celebrateCards[0].transform.position.y + celebrateCards[0].GetComponent<CardController>().spriteRenderer.size.y * 0.5f;
        float paddingBottom = 4f;


        Rect boundingBox = new Rect(
            originalArea.x + paddingLeft,
            originalArea.y + paddingBottom,
            camSize.x - paddingLeft - paddingRight,
            camSize.y - paddingTop - paddingBottom
        );

        IEnumerator<GameObject> getNext = celebrateCards.GetEnumerator();
        getNext.MoveNext();
        // The first card flies after a wait of 0; each later throw is scheduled by the previous
        // one.
        ScheduleThrowCard(getNext, boundingBox, 0);

        // Below shows green lights and fade in-out indicators

        for (int i = 0; i < foundation.Length; ++i)
        {

            GameObject foundationTempObj = GetGameObjectAtColBase(new ColumnPosition(ContainerType.FOUNDATION, i));

            GameObject glowObj = ObjectPool.Instance.GetObject(CARD_GLOW_PREFAB_PATH);
            mUsingCardGlow.Add(glowObj);
            glowObj.SetActive(true);
            glowObj.transform.parent = foundationTempObj.transform;
            glowObj.transform.localPosition = new Vector3();

            SpriteRendererAlphaAccessor accessor = new SpriteRendererAlphaAccessor(glowObj.GetComponent<SpriteRenderer>());
            accessor.alpha = 0;
            // Each foundation slot glows, fading to 0.8 alpha and back over 1 second each,
            // repeating without end.
            ActionRunAlphaChangeTo fadeInAction = new ActionRunAlphaChangeTo(this, accessor, 0.8f, 1);
            ActionRunAlphaChangeTo fadeOutAction = new ActionRunAlphaChangeTo(this, accessor, 0, 1);

            // Repeats the fade until the action is stopped.
            mFadeInAndOut[i] = new ActionRunRepeat(this, new ActionRunSequence(this, new ActionRun[] { fadeInAction, fadeOutAction }), ActionRunRepeat.REPEAT_FOREVER);
            mFadeInAndOut[i].Run();
        }

        FireEvent(EventType.CelebrateBegin);

        // Skip flag and explosion count are reset at the start of each celebration.
        mIsCelebrateSkipped = false;
        mExplodedCardCount = 0;

    }

    public void CleanCelebrate()
    {

        // Clear glow objs
        foreach (GameObject glow in mUsingCardGlow)
        {

            glow.SetActive(false);
            ObjectPool.Instance.RecycleObject(CARD_GLOW_PREFAB_PATH, glow);

        }

        mUsingCardGlow.Clear();

    }

    public void SkipCelebrate()
    {
        // Stops any further throws; cards already in the air still finish and explode.
        mIsCelebrateSkipped = true;
    }


    private void ScheduleThrowCard(IEnumerator<GameObject> getNext, Rect boundingBox, float waitTime)
    {

        // Each callback throws the current card and, if more remain, schedules the next one 0.5
        // seconds later.
        ActionRunCallFunc.CallFunc callback = delegate
        {

            if (mIsCelebrateSkipped)
            {
                return;
            }

            ThrowCard(getNext.Current, boundingBox);

            if (getNext.MoveNext())
            {

                ScheduleThrowCard(getNext, boundingBox, 0.5f);

            }
        };

        ActionRun[] actions = new ActionRun[] { new ActionRunWait(this, waitTime), new ActionRunCallFunc(this, callback) };

        ActionRunSequence sequence = new ActionRunSequence(this, actions);
        sequence.Run();

    }

    /**
     * Throw card to a random point in the bounding box, then explode it as a firework.
     */
    private void ThrowCard(GameObject card, Rect boundingBox)
    {
        // The card is raised first so it flies above the table.
        card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, this.takenUpCardPositionZ);
        Vector3 gravity = new Vector3(0, -20f);

        float randomX = UnityEngine.Random.Range(boundingBox.xMin, boundingBox.xMax);
        float randomY = UnityEngine.Random.Range(boundingBox.yMin, boundingBox.yMax);
        float totalHorzDistance = randomX - card.transform.position.x;
        float totalVertDistance = randomY - card.transform.position.y;
        // Horizontal launch with zero vertical speed under gravity -20, so the fall time is sqrt(2
        // * dy / -20). For example, a drop of 5 units takes about 0.71 seconds, and a 3 unit
        // sideways distance then needs about 4.2 units per second.
        float throwTime = Mathf.Sqrt(2 * totalVertDistance / gravity.y);
        float initVelX = totalHorzDistance / throwTime;
        float initVelY = 0;

        GameObject glow = ObjectPool.Instance.GetObject(CARD_GLOW_PREFAB_PATH);
        mUsingCardGlow.Add(glow);
        glow.SetActive(true);
        glow.transform.SetParent(card.transform);
        glow.transform.localPosition = new Vector3();
        glow.transform.localRotation = new Quaternion();
        SpriteRenderer renderer = glow.GetComponent<SpriteRenderer>();
        renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0);
        // The card's glow starts transparent and reaches full alpha after 80 percent of the
        // flight.
        new ActionRunAlphaChangeTo(this, new SpriteRendererAlphaAccessor(glow.GetComponent<SpriteRenderer>()), 1, throwTime * 0.8f).Run();


        // Spins 90 degrees every 0.1 seconds for as long as it runs; it is owned by the card's
        // controller, not by this view.
        ActionRun repeatRotate = new ActionRunRepeat(card.GetComponent<CardController>(), new ActionRunRotateBy(card.GetComponent<CardController>(), card.transform, new Vector3(0, 0, 90), 0.1f), ActionRunRepeat.REPEAT_FOREVER);
        repeatRotate.Run();


        ActionRunThrow throwAction = new ActionRunThrow(card.GetComponent<CardController>(), card.transform, new Vector3(initVelX, initVelY), gravity, throwTime);
        throwAction.doneCallback = (ActionRun a) =>
        {

            // Recycle glows
            if (mUsingCardGlow.Remove(glow))
            {
                glow.SetActive(false);
                ObjectPool.Instance.RecycleObject(CARD_GLOW_PREFAB_PATH, glow);
            }

            // Hide the card object
            card.SetActive(false);

            // explode firework
            GameObject obj = ObjectPool.Instance.GetObject(CELEBRATE_FIREWORK_PREFAB_PATH);
            obj.SetActive(true);
            obj.transform.position = card.transform.position;

            ParticleSystem fworkParticleSys = obj.GetComponent<ParticleSystem>();

            SoundManager.GetInstance().PlayAudio(6, "firework");

            StartCoroutine(this.ScheduleRecycle(CELEBRATE_FIREWORK_PREFAB_PATH, obj, fworkParticleSys.main.duration + fworkParticleSys.main.startLifetime.constantMax));

            mExplodedCardCount++;

            // CelebrateEnd fires after the 52nd explosion.
            if (mExplodedCardCount == 52)
            {
                FireEvent(EventType.CelebrateEnd);
            }

        };
        throwAction.Run();

    }

    private IEnumerator ScheduleRecycle(string resPath, GameObject obj, float delay)
    {

        // Registered so ExecuteSchedules can recycle the object early; the same object must not be
        // scheduled twice at once, as the dictionary rejects duplicate keys.
        schedulingRecycle.Add(obj, resPath);

        yield return new WaitForSeconds(delay);

        obj.SetActive(false);
        ObjectPool.Instance.RecycleObject(resPath, obj);

        schedulingRecycle.Remove(obj);
    }

    #endregion

    #region hand mode changes
    public void OnHandModeChange(string key)
    {
        Debug.Log("OnHandModeChange");
        // Called by Prefs when left_hand_mode changes. The controllers, the stick buttons and
        // every card snap to the new layout without animation.
        mLeftHand = Prefs.Instance.GetBool(key);

        deckController.UpdateHandMode(mLeftHand);
        tableauController.UpdateHandMode(mLeftHand);
        foundationController.UpdateHandMode(mLeftHand);

        this.magicStickLeft.SetActive(this.mLeftHand);
        this.magicStickRight.SetActive(!this.mLeftHand);

        RepositionCardOnModeChange();
    }

    private void RepositionCardOnModeChange()
    {

        // Goes through every container type by counting the enum's names and snaps each card to
        // its computed slot.
        int typeCount = System.Enum.GetNames(typeof(ContainerType)).Length;
        for (int i = 0; i < typeCount; i++)
        {

            List<CardModel>[] cols = this[(ContainerType)i];
            for (int j = 0; j < cols.Length; j++)
            {

                for (int k = 0; k < cols[j].Count; k++)
                {

                    int cardId = cols[j][k].id;
                    CardPosition pos = GetCardPositionById(cardId);
                    Vector3 targetPos = GetCardTargetWorldPosition(pos);
                    GameObject obj = GetGameObjectWithCardId(cardId);
                    obj.transform.position = targetPos;

                }

            }

        }
    }

    #endregion

    public override string ToString()
    {

        // Debug dump: one line per column, listing its cards bottom to top.
        string str = "game view" + "\n....";
        for (int i = 0; i < mCards.Length; ++i)
        {

            for (int j = 0; j < mCards[i].Length; ++j)
            {

                str += String.Format("{0}[{1}]: ", (ContainerType)i, j);
                for (int k = 0; k < mCards[i][j].Count; ++k)
                {

                    str += mCards[i][j][k];

                    if (k < mCards[i][j].Count - 1)
                    {

                        str += "  ";
                    }
                }
                str += '\n';
            }
        }

        return str;

    }
}
