// Board play: the start as the example runs it, input as the event system gives it
// (pointer down, drag, up on a card's or the stock base's CardDraggableListener), real deals found by
// scanning deal numbers for the tableau tops a test needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using T = ContainerType;

/// <summary>
/// Shared driver for the board tests: every helper reads the scene kept in s, so Start, Deal,
/// Arranged or Restart must run before any other helper, and all tests that use it share this
/// static state.
/// </summary>
public static class Play
{
    /// <summary>
    /// The scene of the latest Start; view, stock and waste read through it, so they follow each
    /// new scene.
    /// </summary>
    public static Scene s;
    /// <summary>
    /// Game view events recorded since the last Listen; tests count or search them, and clear them
    /// to look at a single step.
    /// </summary>
    public static List<GameView.EventType> events = new List<GameView.EventType>();
    public static GameView view { get { return s.gameView; } }
    /// <summary>
    /// Deck column 0 is the stock and column 1 the waste; in both, the list's last element is the
    /// top card, which is how TapStock and AssertWasteFanned use them.
    /// </summary>
    public static List<CardModel> stock { get { return view[T.DECK][0]; } }
    public static List<CardModel> waste { get { return view[T.DECK][1]; } }

    /// <summary>
    /// draw is the number of cards per stock tap and limit the stock pass limit, both handed to
    /// World.Start; the traverse test shows Banned after limit passes.
    /// </summary>
    public static Scene Start(int draw = 1, int limit = -1)
    {
        s = World.Start(draw, limit);
        Listen();
        return s;
    }

    /// <summary>The start, then the first deal from 0 up that has what the test needs.</summary>
    public static void Deal(Func<Game, bool> want, int draw = 1)
    {
        Start(draw);
        // Scans deal numbers from 0 upward, building each Game model alone with no board, until
        // want accepts one; the loop has no upper bound. For example, with Has(3, ok) it stops at
        // the first deal whose tableau tops hold three cards that satisfy ok.
        int n = 0;
        while (!want(new Game(Game.Mode.Normal, n, draw))) n++;
        // The chosen deal is built again from its number, started on the board, and awaited until
        // it runs.
        Restart(() => s.gameStart.StartWithGame(new Game(Game.Mode.Normal, n, draw)));
    }

    /// <summary>Deal 0 with these cards swapped onto the tops of columns 0, 1, ... (faces stay with the places).</summary>
    public static void Arranged(params int[] tops)
    {
        Start();
        // The swaps change the model of deal 0 with draw 1 before the board starts with it.
        var g = new Game(Game.Mode.Normal, 0, 1);
        // Wanted cards may come from any tableau column or from either deck column.
        var piles = g[T.TABLEAU].Concat(g[T.DECK]).ToList();
        for (int col = 0; col < tops.Length; col++) {
            var to = g[T.TABLEAU][col];
            // Piles are searched as they stand after the earlier swaps, so a card that an earlier
            // column already moved is found where it now lies.
            var from = piles.First(p => p.Any(x => x.id == tops[col]));
            int i = from.FindIndex(x => x.id == tops[col]);
            CardModel a = to[to.Count - 1], b = from[i];
            // Faces are swapped back so that each place keeps its face: a column top stays face
            // up, and the card it displaces takes the face of the place it goes to.
            bool up = a.frontIsShown;
            a.frontIsShown = b.frontIsShown;
            b.frontIsShown = up;
            // Example: tops[0] = 0 puts card 0 on column 0's top and puts column 0's old top where
            // card 0 was.
            to[to.Count - 1] = b;
            from[i] = a;
        }
        Restart(() => s.gameStart.StartWithGame(g));
    }

    public static void Restart(Action start)
    {
        start();
        // Fails the test unless the view reports Running within World.RunUntil's limit of 30.
        Assert.True(World.RunUntil(() => view.currentState == GameView.State.Running, 30));
        // A new game is followed by attaching the recorder again and clearing the events recorded
        // so far.
        Listen();
    }

    static void Listen()
    {
        events.Clear();
        // Removing before adding keeps a single subscription when Listen runs twice on the same
        // view, so each event is recorded once.
        view.handleEventDelegate -= OnEvent;
        view.handleEventDelegate += OnEvent;
    }

    static void OnEvent(GameView.EventType e, object data) { events.Add(e); }

    public static List<CardModel> Tops(List<CardModel>[] cols)
    {
        // One entry per column, with null for an empty column, so index i always stays column i.
        return cols.Select(c => c.Count > 0 ? c[c.Count - 1] : null).ToList();
    }

    /// <summary>The first n distinct tableau tops (t[0] is column 0's) that satisfy ok.</summary>
    public static CardModel[] Pick(List<CardModel> t, int n, Func<CardModel[], List<CardModel>, bool> ok)
    {
        // Starts from one empty tuple; each round extends every tuple by each non-null top it
        // doesn't already hold. The result is the ordered picks of n distinct tops in column
        // order: tops A, B, C with n 2 give AB, AC, BA, BC, CA, CB.
        IEnumerable<CardModel[]> tuples = new[] { new CardModel[0] };
        for (int i = 0; i < n; i++)
            tuples = tuples.SelectMany(p => t.Where(c => c != null && !p.Contains(c)).Select(c => p.Append(c).ToArray()));
        // The sequence is lazy, so the search stops at the first tuple ok accepts; ok also gets
        // the full top list so it can test which column a card is in. Returns null when no tuple
        // passes.
        return tuples.FirstOrDefault(p => ok(p, t));
    }

    public static Func<Game, bool> Has(int n, Func<CardModel[], List<CardModel>, bool> ok)
    {
        // A predicate for Deal that runs the search on a model's tableau without a board.
        return g => Pick(Tops(g[T.TABLEAU]), n, ok) != null;
    }

    public static CardModel[] Live(int n, Func<CardModel[], List<CardModel>, bool> ok)
    {
        // Repeats the search on the running view's columns, so the cards returned are the ones the
        // board holds.
        return Pick(Tops(view[T.TABLEAU]), n, ok);
    }

    public static bool Fits(CardModel x, CardModel onto)
    {
        // x may go on onto in the tableau: the colours differ and x is exactly one lower. The
        // tests treat cardNumber 0 as an ace and 12 as a king, so 4 of one colour fits on 5 of the
        // other.
        return x.suitColor != onto.suitColor && x.cardNumber + 1 == onto.cardNumber;
    }

    public static List<CardModel> Pile(CardModel c)
    {
        // The column that holds the card right now, found from its current position, so the result
        // changes after a move.
        return view[new ColumnPosition(view.GetCardPositionById(c.id))];
    }

    /// <summary>
    /// Card objects are children of the view, named by GetName.
    /// </summary>
    public static GameObject Obj(CardModel c) { return view.transform.Find(c.GetName()).gameObject; }

    /// <summary>
    /// The sprite now shown; a face-down card shows "back", as the start test expects.
    /// </summary>
    public static string Face(CardModel c) { return Obj(c).GetComponent<CardController>().spriteRenderer.sprite.name; }

    /// <summary>
    /// Bases are children named cardbase0, cardbase1 and so on of a named object; the tests use
    /// Deck's 0 as the stock base and 1 as the waste base.
    /// </summary>
    public static GameObject Base(string container, int i) { return GameObject.Find(container).transform.Find("cardbase" + i).gameObject; }

    static PointerEventData Ev(Vector2 at, Vector2 delta)
    {
        return new PointerEventData(EventSystem.current) { position = at, delta = delta };
    }

    /// <summary>Press the object, drag it over the point (null: a tap), release, let the animations end.</summary>
    public static void Drag(GameObject obj, Vector3? to, float settle = 1f)
    {
        // Input goes straight to the object's listener rather than through the event system, so
        // the object must carry CardDraggableListener.
        var l = obj.GetComponent<CardDraggableListener>();
        // b starts equal to a, so a tap is released where it was pressed.
        Vector2 a = Camera.main.WorldToScreenPoint(obj.transform.position), b = a;
        l.OnPointerDown(Ev(a, Vector2.zero));
        if (to != null) {
            // the pressed card follows the pointer, the cards on it keep their places on it
            var cc = obj.GetComponent<CardController>();
            // Riders are the pressed card and every card above it in its pile; a pressed stock
            // base has no CardController, so it has none.
            var riders = cc == null ? new List<CardModel>() : Pile(cc.data).SkipWhile(x => x != cc.data).ToList();
            // Offsets from the pressed card, taken before the drag.
            var gaps = riders.Select(x => (Vector2)(Obj(x).transform.position - obj.transform.position)).ToList();
            b = Camera.main.WorldToScreenPoint(to.Value);
            // A single OnDrag covers the whole way, with delta set to the full screen distance.
            l.OnDrag(Ev(b, b - a));
            // Only x and y are compared, within 1e-3; z is not checked.
            Assert.True(((Vector2)(obj.transform.position - to.Value)).magnitude < 1e-3);
            for (int i = 0; i < riders.Count; i++)
                Assert.True((gaps[i] - (Vector2)(Obj(riders[i]).transform.position - obj.transform.position)).magnitude < 1e-3);
        }
        l.OnPointerUp(Ev(b, Vector2.zero));
        // settle is how long animations get after the release; 0 or 0.1 leaves them running so a
        // test can observe them mid-flight.
        World.Run(settle);
    }

    public static void Drag(CardModel c, GameObject onto) { Drag(Obj(c), onto.transform.position); }

    public static void Tap(CardModel c) { Drag(Obj(c), null); }

    public static void TapStock()
    {
        // Taps the stock's top card, or the bare stock base once the stock is empty, which is
        // where a turn-back tap lands.
        Drag(stock.Count > 0 ? Obj(stock[stock.Count - 1]) : Base("Deck", 0), null);
    }

    public static void Undo()
    {
        // Undo goes through the bottom bar's button, and the board then gets a second to animate
        // back.
        s.bottomMenuBar.buttonUndo.OnPointerClick(new PointerEventData(EventSystem.current));
        World.Run(1f);
    }

    /// <summary>What the board shows: the model, and where and which face up each card lies.</summary>
    public static string Shown()
    {
        // The model plus the name, position, sprite and active flag of all 52 card ids; equal
        // strings before and after a step mean the board did not change.
        string str = view.ToString();
        for (int id = 0; id < 52; id++) {
            var c = Obj(new CardModel(id)).GetComponent<CardController>();
            str += c.name + c.transform.position + c.spriteRenderer.sprite.name + c.gameObject.activeSelf + ";";
        }
        return str;
    }

    public static string Model(Func<T, List<CardModel>[]> get)
    {
        // Columns of every container type in enum order, joined with "|" between columns and
        // spaces between cards, so that model and view compare as strings.
        return string.Join("|", Enum.GetValues(typeof(T)).Cast<T>().SelectMany(t => get(t)).Select(c => string.Join(" ", c)));
    }

    /// <summary>The waste's top three cards fan out to the right, the ones below lie on the base.</summary>
    public static void AssertWasteFanned()
    {
        float x = Base("Deck", 1).transform.position.x;
        for (int r = 0; r < waste.Count; r++) {
            // Only the last three waste cards are offset, by rank counted from max(0, count - 3).
            // With 5 cards, ranks 0 to 2 lie at x, rank 3 at x + padding and rank 4 at x + 2 ×
            // padding.
            Assert.Equal(x + view.deckHorzPadding * Math.Max(0, r - Math.Max(0, waste.Count - 3)), Obj(waste[r]).transform.position.x, 3);
            Assert.True(waste[r].frontIsShown && Face(waste[r]) == waste[r].GetName());
        }
    }
}

/// <summary>
/// Whole jobs on the board: the deal, daily deals, drags, taps and reveals.
/// </summary>
public class BoardJobTests
{
    [Fact]
    public void StartDealsSevenColumnsAndTheStock()
    {
        var s = Play.Start();
        var v = s.gameView;
        // The view holds exactly the cards of the model, column for column.
        Assert.Equal(Play.Model(t => s.gameStart.game[t]), Play.Model(t => v[t]));
        for (int i = 0; i < 7; i++) {
            var col = v[T.TABLEAU][i];
            Assert.Equal(i + 1, col.Count);
            // Column i holds i + 1 cards, and only its top, col[i], is face up.
            Assert.All(col, c => Assert.Equal(c == col[i], c.frontIsShown));
            Assert.All(col, c => Assert.Equal(c == col[i] ? c.GetName() : "back", Play.Face(c)));
            Assert.Equal(Play.Base("Tableau", i).transform.position.x, Play.Obj(col[i]).transform.position.x, 3);
        }
        // 52 cards minus the 28 dealt to the tableau leaves 24 face down in the stock.
        Assert.True(Play.stock.Count == 24 && Play.stock.All(c => !c.frontIsShown));
        Assert.Empty(Play.waste);
        Assert.All(v[T.FOUNDATION], Assert.Empty);
        Assert.Equal(52, Enumerable.Range(0, 52).Count(id => Play.Obj(new CardModel(id)).activeSelf));
    }

    [Fact]
    public void DailyChallengeDealsTheNumberOfTheDate()
    {
        var s = Play.Start();
        Play.Restart(() => s.gameStart.NewDailyChallenge(new DateTime(2017, 8, 3, 9, 0, 0)));
        var game = s.gameStart.game;
        Assert.Equal(Game.Mode.DailyChallenge, game.mode);
        Assert.Equal(85779, game.dealNumber);   // the third value of the card library
        Assert.Equal(Play.Model(t => new Game(Game.Mode.Normal, 85779, 1)[t]), Play.Model(t => s.gameView[t]));
        // A later time on the same day gives the same deal, so only the day counts.
        Play.Restart(() => s.gameStart.NewDailyChallenge(new DateTime(2017, 8, 3, 23, 59, 0)));
        Assert.Equal(Play.Model(t => game[t]), Play.Model(t => s.gameView[t]));
    }

    [Theory]
    [InlineData(-1, 364)]
    [InlineData(365, 0)]
    [InlineData(731, 1)]
    public void DailyDealNumbersWrapAroundTheLibrary(int days, int index)
    {
        var data = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Excel2Json", "card_library_Tablib Dataset.json")))["array"];
        // The rows wrap every 365 days from the base day: -1 maps to 364, 365 to 0 and 731 to 1.
        Assert.Equal(data[index]["value"].AsInt, Game.CreateDailyChallenge(new DateTime(2017, 8, 1).AddDays(days), 1).dealNumber);
    }

    [Fact]
    public void DragRunOntoOtherColourOneHigherMovesAndReveals()
    {
        // c[0] onto c[1] onto c[2], with neither moved card in column 0; column 0 holds one card,
        // so moving it would reveal nothing.
        Func<CardModel[], List<CardModel>, bool> ok = (p, t) => p[0] != t[0] && p[1] != t[0] && Play.Fits(p[0], p[1]) && Play.Fits(p[1], p[2]);
        Play.Deal(Play.Has(3, ok));
        var c = Play.Live(3, ok);
        var from = Play.Pile(c[0]);
        Play.Drag(c[0], Play.Obj(c[1]));
        // from is still the column's list, so its last card is the one the move uncovered.
        Assert.True(from.Last().frontIsShown && Play.Face(from.Last()) == from.Last().GetName());
        from = Play.Pile(c[1]);
        Play.Drag(c[1], Play.Obj(c[2]));   // c[1] with c[0] on it
        Assert.True(from.Last().frontIsShown);
        var to = Play.Pile(c[2]);
        // The target ends c[2], c[1], c[0] from bottom to top, which reversed equals c.
        Assert.Equal(c, to.Skip(to.Count - 3).Reverse());
        Assert.Equal(Play.Obj(c[1]).transform.position.y - Play.view.tableauVertPaddingFront, Play.Obj(c[0]).transform.position.y, 3);
        // Each of the two moves uncovered a card, so every reveal event appears twice.
        Assert.Equal(new[] { 2, 2, 2 }, new[] { GameView.EventType.ConcatCardAndRevealBegin, GameView.EventType.ConcatCardAndRevealStartReveal,
            GameView.EventType.ConcatCardAndRevealEnd }.Select(e => Play.events.Count(x => x == e)));
    }

    [Fact]
    public void KingToEmptyColumnAceToEmptyFoundationNextOfSuitOntoIt()
    {
        // c[0] is an ace alone in column 0, c[1] the card whose id is one higher, and c[2] a king;
        // moving the ace empties column 0 for the king.
        Func<CardModel[], List<CardModel>, bool> ok = (p, t) => p[0] == t[0] && p[0].cardNumber == 0 && p[1].id == p[0].id + 1 && p[2].cardNumber == 12;
        Play.Deal(Play.Has(3, ok));
        var c = Play.Live(3, ok);
        Play.Drag(c[0], Play.Base("Foundation", 2));
        // Dropped on the ace, now lying on foundation 2.
        Play.Drag(c[1], Play.Obj(c[0]));
        Assert.Equal(new[] { c[0], c[1] }, Play.view[T.FOUNDATION][2]);
        Play.Drag(c[2], Play.Base("Tableau", 0));
        Assert.Equal(new[] { c[2] }, Play.view[T.TABLEAU][0]);
    }

    [Fact]
    public void TapMovesToFoundationElseTableauOrShakes()
    {
        // p: no move, x onto y, an ace, its 2, a 3 of the other colour that the 2 would fit on
        Func<CardModel[], List<CardModel>, bool> ok = (p, t) => p[2].cardNumber == 0 && p[3].id == p[2].id + 1 && Play.Fits(p[3], p[4])
            && p[1].cardNumber > 0 && Play.Fits(p[1], p[5]) && p[0].cardNumber > 0 && !t.Any(o => o != null && Play.Fits(p[0], o));
        Play.Deal(Play.Has(6, ok));
        var c = Play.Live(6, ok);
        var before = Play.Shown();
        var animator = Play.Obj(c[0]).GetComponent<Animator>();
        // A settle of 0.1 ends before the shake does, so the state and the taken-up z are read
        // mid-animation.
        Play.Drag(Play.Obj(c[0]), null, 0.1f);
        Assert.Equal("Shake", animator.currentStateName);
        Assert.Equal(Play.view.takenUpCardPositionZ, Play.Obj(c[0]).transform.position.z);
        World.Run(1f);
        Assert.Equal("Idle", animator.currentStateName);
        // After the shake the board is exactly as before.
        Assert.Equal(before, Play.Shown());
        Assert.DoesNotContain(GameView.EventType.ConcatCardBegin, Play.events);
        Play.Tap(c[1]);
        // No foundation has a card yet and c[1] is not an ace, so the tap puts c[1] on c[5], the
        // card just under it.
        Assert.Equal(c[5], Play.Pile(c[1]).Reverse<CardModel>().Skip(1).First());
        // A press refused while the ace flies, dragged and released after the flight, is no tap.
        Play.Drag(Play.Obj(c[2]), null, 0);
        Assert.True(Play.view.isRunningAnimate);
        var l = Play.Obj(c[3]).GetComponent<CardDraggableListener>();
        var pile = Play.Pile(c[3]);
        l.OnPointerDown(new PointerEventData(EventSystem.current));
        l.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(50, 50) });
        World.Run(1f);
        l.OnPointerUp(new PointerEventData(EventSystem.current));
        World.Run(1f);
        // The same list object means c[3] is still in its old pile.
        Assert.Same(pile, Play.Pile(c[3]));
        Play.Tap(c[3]);
        // Once the ace has landed, a tap sends its 2 onto it.
        Assert.Equal(new[] { c[2], c[3] }, Play.Pile(c[3]));
    }
}

public class BoardRuleTests
{
    [Fact]
    public void EachMoveRuleRefusesItsDropAndTheCardsSlideBack()
    {
        // One board for every error code (unreachable in a real deal): tops A♠ 2♠ A♥ 5♣ 6♠ 2♥; each drop
        // breaks one rule only. ErrorCardToDeck cannot be reached: the stock and waste are never targets.
        Play.Arranged(0, 1, 13, 30, 5, 14);
        var c = Play.Tops(Play.view[T.TABLEAU]);
        // World position of a card at the moment the case list is built, after the two set-up
        // drops.
        Func<CardModel, Vector3> at = x => Play.Obj(x).transform.position;
        // Set-up: the ace goes to foundation 0, and then A♥ onto 2♠, so c[1] carries a card.
        Play.Drag(c[0], Play.Base("Foundation", 0));
        Play.Drag(c[2], Play.Obj(c[1]));
        var cases = new[] {
            Tuple.Create(c[1], at(c[0])),                                   // ErrorTooManyCardToFoundation: 2♠ carrying A♥
            Tuple.Create(c[4], at(c[0])),                                   // ErrorUnorderedToFoundation
            Tuple.Create(c[5], at(c[0])),                                   // ErrorDiffSuitToFoundation
            Tuple.Create(c[5], Play.Base("Foundation", 1).transform.position),   // ErrorNonAceToFoundation
            Tuple.Create(c[4], Play.Base("Tableau", 0).transform.position),      // ErrorNonKingToFree
            Tuple.Create(c[3], at(c[4])),                                   // ErrorSameColor: 5♣ onto 6♠
            Tuple.Create(c[5], at(c[4])),                                   // ErrorValueUnordered
            Tuple.Create(c[3], new Vector3(0, -4.5f, 0)),                   // on nothing
        };
        // Only the refused drops are recorded from here on.
        Play.events.Clear();
        foreach (var drop in cases) {
            var before = Play.Shown();
            Play.Drag(Play.Obj(drop.Item1), drop.Item2);
            // A refused drop leaves the model, positions, faces and active flags unchanged.
            Assert.Equal(before, Play.Shown());
        }
        Assert.DoesNotContain(Play.events, e => e.ToString().StartsWith("Concat"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void TapStockDrawsFannedThenTurnsTheWasteBack(int draw)
    {
        Play.Start(draw);
        string stock = string.Join(" ", Play.stock);
        // 24 / draw taps empty the stock exactly: 24 with draw 1, 8 with draw 3.
        for (int i = 1; i <= 24 / draw; i++) {
            Play.TapStock();
            Assert.Equal(24 - i * draw, Play.stock.Count);
            Assert.Equal(i * draw, Play.waste.Count);
            Play.AssertWasteFanned();
        }
        Play.TapStock();
        Assert.Empty(Play.waste);
        // The turn-back restores the stock in its original order.
        Assert.Equal(stock, string.Join(" ", Play.stock));
        Assert.Equal(Play.Base("Deck", 0).transform.position.x, Play.Obj(Play.stock[0]).transform.position.x, 3);
    }

    [Fact]
    public void LastDrawTakesWhatIsLeftAndItsUndoGivesItBack()
    {
        // draw 3: the top of the first three drawn can be played, which leaves 23 to go round
        Play.Deal(g => { var w = g[T.DECK][0][21]; return w.cardNumber == 0 || Play.Tops(g[T.TABLEAU]).Any(o => Play.Fits(w, o)); }, 3);
        Play.TapStock();
        Play.Tap(Play.waste.Last());
        // 3 drawn minus the one played.
        Assert.Equal(2, Play.waste.Count);
        // 21 stock cards take 7 draws, the turn-back returns 23, and 7 more draws leave 2.
        for (int i = 0; i < 15; i++) Play.TapStock();   // 7 draws, the turn-back, 7 draws
        Assert.Equal(2, Play.stock.Count);
        var before = Play.Shown();
        Play.TapStock();
        Assert.Empty(Play.stock);
        Assert.Equal(23, Play.waste.Count);
        Play.AssertWasteFanned();
        Play.Undo();
        Assert.Equal(before, Play.Shown());
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void TraverseLimitRefusesTheTurnBackAndShowsBanned(int limit)
    {
        // Draw 3, so 8 taps empty the 24-card stock each pass.
        var s = Play.Start(3, limit);
        var deck = s.gameView.deckController;
        for (int pass = 1; pass <= limit; pass++) {
            for (int i = 0; i < 8; i++) Play.TapStock();
            Assert.Equal(pass == limit ? DeckController.State.Banned : DeckController.State.Recycle, deck.state);
            Assert.Equal(pass == limit ? "banned" : "recycle", Play.Base("Deck", 0).GetComponent<SpriteRenderer>().sprite.name);
            // The turn-back tap is made only while passes remain.
            if (pass < limit) Play.TapStock();
        }
        var before = Play.Shown();
        Play.events.Clear();
        Play.TapStock();
        // A tap on a banned stock changes nothing and starts no draw.
        Assert.Equal(before, Play.Shown());
        Assert.DoesNotContain(GameView.EventType.DrawCardBegin, Play.events);
    }

    [Fact]
    public void UndoReversesMoveRevealDrawAndTurnBack()
    {
        // x onto y reveals a card; column 0's card onto z is a plain move
        Func<CardModel[], List<CardModel>, bool> ok = (p, t) => p[2] == t[0] && Play.Fits(p[0], p[1]) && Play.Fits(p[2], p[3]);
        Play.Deal(Play.Has(4, ok), 3);
        var c = Play.Live(4, ok);
        var shown = new List<string>();
        var ops = new List<Action> { () => Play.Drag(c[0], Play.Obj(c[1])), () => Play.Drag(c[2], Play.Obj(c[3])) };
        // Each turn-back tap also raises DrawCardEnd, giving 9 in the count below.
        for (int i = 0; i < 9; i++) ops.Add(Play.TapStock);   // 8 draws and the turn-back
        foreach (var op in ops) {
            // The snapshot taken before each op is what the matching undo must restore.
            shown.Add(Play.Shown());
            op();
        }
        Assert.Equal(new[] { 1, 1, 9 }, new[] { GameView.EventType.ConcatCardAndRevealEnd, GameView.EventType.ConcatCardEnd,
            GameView.EventType.DrawCardEnd }.Select(e => Play.events.Count(x => x == e)));
        // Undo runs in reverse order, each step compared with the board before its op.
        for (int i = ops.Count - 1; i >= 0; i--) {
            Play.Undo();
            Assert.Equal(shown[i], Play.Shown());
        }
    }

    [Fact]
    public void FullScreenDialogPutsTheBoardOnTheInvisibleLayerWhileAnyIsShown()
    {
        var s = Play.Start();
        var dm = DialogManager.Instance;
        var board = s.gameView.gameObject;
        // The card's Renderer child, to check that the layer reaches the board's children.
        var card = board.transform.Find(Play.stock[0].GetName()).Find("Renderer").gameObject;
        Func<string, DialogController> show = name => { var d = dm.ShowDialog(dm.LoadDialog(name)); World.Run(0.1f); return d; };
        show("DialogRedeemCode");
        // The redeem code dialog leaves the board on layer 0.
        Assert.Equal(0, board.layer);
        var coins = show("DialogCoins");
        var big = show("DialogBigPack");
        Assert.True(board.layer == 8 && card.layer == 8);
        big.Dismiss();
        World.Run(0.1f);
        // While one of the two dialogs is still shown, the board stays on layer 8.
        Assert.Equal(8, board.layer);
        coins.Dismiss();
        World.Run(0.1f);
        Assert.True(board.layer == 0 && card.layer == 0);
    }

    [Fact]
    public void NewGameClearsTheBoardAndDealsAgain()
    {
        var s = Play.Start(3, 1);
        // With limit 1, 8 draws of 3 end the only pass and ban the stock.
        for (int i = 0; i < 8; i++) Play.TapStock();
        Assert.Equal(DeckController.State.Banned, s.gameView.deckController.state);
        var old = s.gameStart.game;
        Play.Restart(s.gameStart.NewGame);
        Assert.NotSame(old, s.gameStart.game);
        Assert.Equal(Play.Model(t => s.gameStart.game[t]), Play.Model(t => s.gameView[t]));
        // The new game brings the deck back to Recycle.
        Assert.Equal(DeckController.State.Recycle, s.gameView.deckController.state);
        var shown = Play.Shown();
        Play.Undo();   // the history went with the old game
        Assert.Equal(shown, Play.Shown());
    }
}
