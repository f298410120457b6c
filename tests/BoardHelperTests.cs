// Hint, auto hint, auto collect, magic stick, celebrate, left-hand mode.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Board supplies the shared steps: it deals a game and waits until it runs, presses buttons and
/// the stock through their pointer handlers, maps card codes to object names and positions to pile
/// labels, follows a hint animation frame by frame, and rebuilds a running board's model from a
/// short spec. The test classes drive GameView through these helpers and simulated frames, then
/// check the model, card positions, view events and pooled objects.
/// </summary>
static class Board
{
    /// <summary>
    /// Aliases for the GameView and Game indexers: v[D] holds the stock at index 0 and the waste at
    /// index 1, v[F] holds the foundations and v[T] the tableau columns.
    /// </summary>
    public const ContainerType D = ContainerType.DECK, F = ContainerType.FOUNDATION, T = ContainerType.TABLEAU;

    public static Scene Deal(int deal, int draw = 1, int limit = -1, Action<Game> arrange = null)
    {
        // draw and limit go only to World.Start; the Game model itself gets the deal number and
        // draw.
        var scene = World.Start(draw, limit);
        var game = new Game(Game.Mode.Normal, deal, draw);
        // arrange runs on the model before StartWithGame, so it can change what gets dealt.
        if (arrange != null) arrange(game);
        scene.gameStart.StartWithGame(game);
        // The deal animation runs in simulated time; the wait fails the test if the game is not
        // Running within 30 s.
        Assert.True(World.RunUntil(() => scene.gameView.currentState == GameView.State.Running, 30));
        return scene;
    }

    public static void Click(Button b) => b.OnPointerClick(new PointerEventData(null));

    public static void Tap(GameView v)
    {
        // "cardbase0" is the stock's base under the deck controller, so the down and up events
        // that follow act as a tap on the stock.
        var l = v.deckController.transform.Find("cardbase0").GetComponent<CardDraggableListener>();
        l.OnPointerDown(new PointerEventData(null));
        l.OnPointerUp(new PointerEventData(null));
        // Waits for the draw animation to end, so the next step sees the board at rest.
        World.RunUntil(() => !v.isRunningAnimate);
    }

    static IEnumerable<GameObject> Kids(GameView v) => Enumerable.Range(0, v.transform.childCount).Select(i => v.transform.GetChild(i).gameObject);

    /// <summary>
    /// Only objects with a CardController are counted, so hint copies (a SpriteRenderer without a
    /// CardController) are left out.
    /// </summary>
    public static List<GameObject> Cards(GameView v) => Kids(v).Where(o => o.GetComponent<CardController>() != null).ToList();

    /// <summary>
    /// Finds the scene object by the model's name, so the object and the model must share that
    /// name.
    /// </summary>
    public static CardController Obj(CardModel m) => GameObject.Find(m.GetName()).GetComponent<CardController>();

    // "8S" (T for ten) to the card's name, "card_0_7"
    public static string Name(string s) => "card_" + "SHCD".IndexOf(s[s.Length - 1]) + "_" + "A23456789TJQK".IndexOf(s[0]);

    // The pile whose base is at x and at most 1 above y: "D0", "F2", "T5"
    public static string Where(Vector3 p)
    {
        // Roots are scanned Deck, Foundation, Tableau in order and the first match wins. The label
        // is the root's first letter plus the child index, so Foundation child 2 gives "F2".
        foreach (var r in new[] { "Deck", "Foundation", "Tableau" }.Select(n => GameObject.Find(n).transform))
            for (int i = 0; i < r.childCount; i++)
            {
                Vector3 b = r.GetChild(i).position;
                // p may be up to 0.01 above the base and less than 1 below it, which covers cards
                // fanned down from the base.
                if (Mathf.Abs(b.x - p.x) < 0.01f && b.y - p.y > -0.01f && b.y - p.y < 1) return r.name[0] + "" + i;
            }
        // A position beside every pile base gives "?".
        return "?";
    }

    // Follows the hint to its end: "card_0_7>T0" (first copy's sprite, where it ended), "back>D1" (a draw),
    // "flash>D0" (the frame faded in and out there).
    public static string Follow(GameView v)
    {
        // The loop condition is checked before the first frame, so if no hint animation is running
        // this returns null.
        string seen = null;
        float alpha = 0;
        for (; v.isRunningHintAnimate; EngineLoop.RunFrame(1 / 60f))
        {
            // A hint copy is a child that has a SpriteRenderer but no CardController.
            var copy = Kids(v).FirstOrDefault(o => o.GetComponent<SpriteRenderer>() != null && o.GetComponent<CardController>() == null);
            var frame = GameObject.Find("FrameHintCard");
            // The copy is recorded again on every frame, so the value that survives is the sprite
            // and pile from the copy's last frame.
            if (copy != null) seen = copy.GetComponent<SpriteRenderer>().sprite.name + ">" + Where(copy.transform.position);
            else if (frame != null)
            {
                // The peak alpha is kept across frames, so a frame that has already faded out is
                // still reported as "flash".
                alpha = Mathf.Max(alpha, frame.GetComponent<SpriteRenderer>().color.a);
                seen = (alpha > 0.9f ? "flash>" : "frame>") + Where(frame.transform.position);
            }
        }
        // This is the last thing recorded before the hint animation ended.
        return seen;
    }

    /// <summary>
    /// When GiveHint returns false, no animation is followed.
    /// </summary>
    public static string Hint(GameView v) => v.GiveHint() ? Follow(v) : "dead";

    // Lays the running board's model out anew, e.g. "T0 9H 8S,W 2S,F0 AS" (bottom first; face down in S or
    // after "-"); the rest goes onto F2, F3 under kings, taking nothing. Cards move into place as the game does.
    public static void Lay(GameView v, string spec)
    {
        // Every card model is gathered from all piles before any pile is cleared.
        var rest = new[] { D, F, T }.SelectMany(k => v[k]).SelectMany(c => c).ToList();
        foreach (var col in new[] { D, F, T }.SelectMany(k => v[k])) col.Clear();
        // In each comma-separated part, the first word is the pile label and the remaining words
        // are cards.
        foreach (string[] w in spec.Split(',').Select(p => p.Split(' ')))
            foreach (string s in w.Skip(1))
            {
                // The '-' is stripped before matching by name; for example, "TH" gives card_1_9.
                // Each card found is removed from rest, so the cards left over are those the spec
                // does not name.
                var m = rest.Find(c => c.GetName() == Name(s.TrimStart('-')));
                // The label is read as follows: S puts the card on the stock and W on the waste; T
                // plus a digit is a tableau column and any other letter plus a digit is a
                // foundation, so "T5" selects tableau column 5.
                rest.Remove(m);
                (w[0][0] == 'S' ? v[D][0] : w[0][0] == 'W' ? v[D][1] : v[w[0][0] == 'T' ? T : F][w[0][1] - '0']).Add(m);
                // Stock cards always lie face down; a card in any other pile is face up unless it
                // was written with '-'.
                Obj(m).frontShown = w[0] != "S" && s[0] != '-';
            }
        rest.Sort((a, b) => a.cardNumber - b.cardNumber);
        // The left-over cards, sorted by cardNumber, are dealt alternately: even positions go to
        // F2 and odd positions to F3.
        for (int i = 0; i < rest.Count; i++) { v[F][2 + i % 2].Add(rest[i]); Obj(rest[i]).frontShown = true; }
        // Setting the pref to 1 and back to 0 moves the piles and cards at once, as LeftHandTests
        // shows, so every card ends at its new pile in the right-hand layout.
        Prefs.Instance.SetInt("left_hand_mode", 1);
        Prefs.Instance.SetInt("left_hand_mode", 0);
    }
}

/// <summary>
/// Each test checks which hint is shown by reading the animation through Board.Follow.
/// </summary>
public class HintTests
{
    [Fact]
    public void HintButtonFliesCopiesOfTheRunAndLeavesTheBoard()
    {
        var scene = Board.Deal(0);
        var v = scene.gameView;
        // The model text and the card positions are captured here, so the test can show the hint
        // changes neither.
        string model = v.ToString();
        var before = Board.Cards(v).Select(c => c.transform.position).ToList();
        Board.Click(scene.bottomMenuBar.buttonHint);

        Assert.Equal("card_2_6>T0", Board.Follow(v));  // 7C onto 8H
        Assert.Equal(model, v.ToString());
        Assert.Equal(before, Board.Cards(v).Select(c => c.transform.position).ToList());
        // 52 cards plus 3 pile roots; a remaining hint copy would raise this count.
        Assert.Equal(55, v.transform.childCount);  // 52 cards and 3 piles: the copies are gone
    }

    // Deal 6 with draw 3: only a stock card is playable; once all 24 are drawn only a buried waste card is.
    [Theory]
    [InlineData(-1, 0, "back>D1")]
    [InlineData(-1, 8, "flash>D0")]
    [InlineData(1, 8, "dead")]
    public void HintShowsDrawRecycleOrDeadEnd(int limit, int taps, string expected)
    {
        var v = Board.Deal(6, 3, limit).gameView;
        // With draw 3, eight taps draw all 24 stock cards.
        for (int i = 0; i < taps; i++) Board.Tap(v);

        Assert.Equal(expected, Board.Hint(v));
        // isDeadEnd and the "DebugMsg" object are both present only in the "dead" case.
        Assert.Equal(expected == "dead", v.isDeadEnd);
        Assert.Equal(expected == "dead", GameObject.Find("DebugMsg") != null);
        // Whatever was shown is gone after 5.1 s.
        World.Run(5.1f);
        Assert.Null(GameObject.Find("DebugMsg"));
    }

    // The first hint: a tableau move, then waste (or stock) to tableau, then waste to foundation, then tableau
    // to foundation. Then, with only 8S playable (onto 9H), which deck cards draws can bring to the waste top.
    [Theory]
    [InlineData(1, "T0 9H,T1 8S,W 7D,F0 AS,T2 2S", "card_0_7>T0")]
    [InlineData(1, "T1 8S,W 7D,F0 AS,T2 2S", "card_3_6>T1")]
    [InlineData(1, "T1 8S,S 7D,W 2S,F0 AS", "back>D1")]
    [InlineData(1, "W 2S,F0 AS,F1 AH,T2 2H", "card_0_1>F0")]
    [InlineData(1, "F1 AH,T2 2H", "card_1_1>F1")]
    [InlineData(1, "F1 AH,T2 2H 8S,T3 9D", "card_0_7>T3")]  // the card above a playable one moves
    [InlineData(1, "T0 9H,S 2C 3C 4C 5C 6C 8S 7C", "back>D1")]
    [InlineData(3, "T0 9H,S 2C 3C 4C 5C 8S 6C 7C", "back>D1")]
    [InlineData(3, "T0 9H,S 2C 3C 4C 5C 6C 8S 7C", "dead")]
    [InlineData(3, "T0 9H,W 2C 3C 8S 4C 5C 6C 7C", "flash>D0")]
    [InlineData(3, "T0 9H,W 2C 3C 4C 8S 5C 6C 7C", "dead")]
    [InlineData(3, "T0 9H,S 2C 8S,W 3C 4C 5C 6C 7C", "back>D1")]
    [InlineData(3, "T0 9H,S 2C 3C,W 4C 5C 6C 8S 7C", "dead")]
    public void HintChoice(int draw, string spec, string expected)
    {
        // The board comes from World.Start and is then laid out by Lay, without dealing through
        // StartWithGame.
        var v = World.Start(draw).gameView;
        Board.Lay(v, spec);
        Assert.Equal(expected, Board.Hint(v));
    }

    [Fact]
    public void AutoHintEveryTenSecondsWhilePrefOnUntilCancelled()
    {
        var scene = Board.Deal(0);
        var v = scene.gameView;
        // With the pref off, 25 s pass without any hint.
        Assert.False(World.RunUntil(() => v.isRunningHintAnimate, 25));

        Prefs.Instance.SetInt("auto_hint", 1);
        // The game is started again after the pref is set; the times below are measured from when
        // that game is Running.
        scene.gameStart.StartWithGame(new Game(Game.Mode.Normal, 0, 1));
        World.RunUntil(() => v.currentState == GameView.State.Running, 30);
        float t0 = Time.time;
        var starts = new List<float>();
        for (int i = 0; i < 4; i++)
        {
            float end = Time.time;
            Assert.True(World.RunUntil(() => v.isRunningHintAnimate, 11));
            // Even rounds are timed from t0, and odd rounds from the end of the hint before them.
            starts.Add(Time.time - (i % 2 == 0 ? t0 : end));
            World.RunUntil(() => !v.isRunningHintAnimate);
        }
        // A hint comes 10 s after the game runs, and another 0.5 s after that one ends. The next
        // pair starts 20 s after t0, so the 10 s period does not restart when a hint ends.
        Assert.Equal(new[] { 10f, 0.5f, 20f, 0.5f }, starts.Select(t => (float)Math.Round(t, 1)));

        // After the cancel, 25 s pass without any hint.
        v.CancelAutoHint();
        Assert.False(World.RunUntil(() => v.isRunningHintAnimate, 25));
    }
}

/// <summary>
/// A collectable board is built through Game's model, and the auto-collect and celebration are then
/// watched through recorded GameView events.
/// </summary>
public class CollectAndCelebrateTests
{
    // 7s to Ks in the tableau, columns descending, As to 6s in the stock; after the deal all tableau cards
    // are turned up and the stock is tapped: the start sees a collectable board. Events are recorded.
    readonly List<string> events = new List<string>();

    GameView Collecting()
    {
        // Ids whose i % 13 is above 5 are ordered by descending rank, giving 28 cards for the 1 +
        // 2 + ... + 7 tableau slots. The four kings come first, so column 0 gets K, column 1 gets
        // K K, and column 2 gets K Q Q.
        var high = new Queue<int>(Enumerable.Range(0, 52).Where(i => i % 13 > 5).OrderBy(i => -(i % 13)));
        var v = Board.Deal(0, 1, -1, g =>
        {
            // Each column keeps the number of cards it was dealt and has them replaced in turn
            // from the queue.
            foreach (var col in g[Board.T]) { int n = col.Count; col.Clear(); while (n-- > 0) col.Add(new CardModel(high.Dequeue())); }
            g[Board.D][0].Clear();
            // The 24 low cards (i % 13 below 6) fill the stock in ascending id order.
            g[Board.D][0].AddRange(Enumerable.Range(0, 52).Where(i => i % 13 < 6).Select(i => new CardModel(i)));
        }).gameView;
        // The tableau cards are turned face up on the view's card objects after the deal.
        foreach (var col in v[Board.T]) foreach (var m in col) Board.Obj(m).frontShown = true;
        // The cast lets the lambda be combined with +. The new handler goes in front of the
        // existing handlers, so it runs before them.
        v.handleEventDelegate = ((GameView.HandleGameViewEvent)((e, d) =>
        {
            // When concatenation ends on a finished board, this records "F" plus the number of
            // card objects on foundation piles.
            if (e == GameView.EventType.ConcatCardEnd && v.isFinished) events.Add("F" + Board.Cards(v).Count(c => Board.Where(c.transform.position)[0] == 'F'));
            // Every event declared at or after CelebrateBegin is recorded together with the time
            // it arrives.
            if (e >= GameView.EventType.CelebrateBegin) events.Add(e + "@" + Time.time);
        })) + v.handleEventDelegate;
        // The tap is the move after which the board is checked and found collectable.
        Board.Tap(v);
        return v;
    }

    [Fact]
    public void StartCollectsACollectableBoardAfterAMove()
    {
        var v = Collecting();
        // The collect has already begun by the time the tap returns.
        Assert.Equal(GameView.State.AutoCollecting, v.currentState);
        Assert.True(World.RunUntil(() => v.isFinished, 60));
        World.RunUntil(() => events.Count > 0);
        Assert.Equal("F52", events[0]);
        // Ids run suit × 13 + rank, as card_3_0 (AD) having id 39 shows, so each foundation holds
        // one suit from ace to king in order.
        Assert.All(v[Board.F], pile => Assert.Equal(Enumerable.Range(pile[0].id, 13), pile.Select(m => m.id)));
        Assert.Empty(v[Board.D].Concat(v[Board.T]).SelectMany(c => c));
    }

    [Fact]
    public void FinishedBoardCelebratesThrowingAll52Cards()
    {
        var v = Collecting();
        Assert.True(World.RunUntil(() => events.Count == 2, 60));
        Assert.StartsWith("CelebrateBegin@", events[1]);
        // events[0] is "F52" and events[1] marks the start of the celebration.
        float begin = float.Parse(events[1].Split('@')[1]);
        World.Run(5);
        // 5 s at one card every 0.5 s is about 10 cards thrown.
        Assert.InRange(Board.Cards(v).Count(c => !c.activeSelf), 7, 11);  // one every 0.5 s
        Assert.True(World.RunUntil(() => events.Count == 3, 30));
        // 52 cards at 0.5 s each take 26 s, and the range allows a second on either side.
        Assert.InRange(Time.time - begin, 25.5f, 27.5f);
        Assert.All(Board.Cards(v), c => Assert.False(c.activeSelf));
        Assert.NotNull(GameObject.Find("Fireworks(Clone)"));
    }

    [Fact]
    public void SkipStopsThrowsAndCleanPoolsTheGlows()
    {
        var v = Collecting();
        Assert.True(World.RunUntil(() => events.Count == 2, 60));
        World.Run(2);
        // The skip comes 2 s after CelebrateBegin, while cards are still being thrown.
        v.SkipCelebrate();
        // The first child of each of the four foundation piles is that pile's glow.
        var glows = Enumerable.Range(0, 4).Select(i => v.foundationController.transform.GetChild(i).GetChild(0).gameObject).ToList();
        Assert.All(glows, g => Assert.True(g.activeSelf && g.name == "CardGlow(Clone)"));
        // Waits for a card that is still active and carries a child, meaning a glow flying with
        // it.
        Assert.True(World.RunUntil(() => Board.Cards(v).Any(c => c.activeSelf && c.transform.childCount > 0), 1));
        v.CleanCelebrate();  // while a card still flies with its glow
        Assert.All(glows, g => Assert.False(g.activeSelf));
        World.Run(3);
        // The count is taken 3 s after the clean and compared again after 30 more seconds, to show
        // that no further cards are thrown.
        int thrown = Board.Cards(v).Count(c => !c.activeSelf);
        World.Run(30);
        Assert.Equal(thrown, Board.Cards(v).Count(c => !c.activeSelf));
        Assert.InRange(thrown, 3, 6);
        // No third event arrives, so the skipped celebration never reports its end.
        Assert.Equal(2, events.Count);

        // Each glow went back to the pool once: it hands out no glow twice.
        var handed = Enumerable.Range(0, 16).Select(i => ObjectPool.Instance.GetObject("Prefabs/Effects/CardGlow")).ToList();
        // Sixteen draws are more than the four known glows, so a glow returned to the pool twice
        // would show up twice and fail Distinct.
        Assert.Equal(16, handed.Distinct().Count());
        Assert.All(glows, g => Assert.Contains(g, handed));
    }

    [Theory]
    [InlineData(1, -1, true, 24, 0, true)]
    [InlineData(1, -1, false, 24, 0, false)]
    [InlineData(1, 2, true, 24, 0, false)]
    [InlineData(3, -1, true, 0, 1, true)]
    [InlineData(3, -1, true, 0, 2, false)]
    [InlineData(3, -1, false, 0, 1, false)]
    public void AutoCollectable(int draw, int limit, bool revealed, int stock, int waste, bool expected)
    {
        var v = World.Start(draw, limit).gameView;
        // A copy of the 24 stock cards as dealt.
        var deck = v[Board.D][0].ToList();
        // The first stock cards stay in the stock, the next waste cards go to the waste, and the
        // rest go onto tableau column 0.
        v[Board.D][0].RemoveRange(stock, 24 - stock);
        v[Board.D][1].AddRange(deck.Skip(stock).Take(waste));
        v[Board.T][0].AddRange(deck.Skip(stock + waste));
        foreach (var col in v[Board.T]) foreach (var m in col) m.frontIsShown = true;
        // Only column 6's bottom card depends on revealed.
        v[Board.T][6][0].frontIsShown = revealed;
        // With draw 1, a full stock still collects unless a card is face down or the limit is 2.
        // With draw 3 and an empty stock, one waste card collects but two do not.
        Assert.Equal(expected, v.isAutoCollectable);
    }
}

public class MagicStickTests
{
    [Fact]
    public void StickButtonFliesTheStickAndMovesTheLowestHiddenFittingCard()
    {
        var scene = Board.Deal(0);
        var v = scene.gameView;
        // Presses undo and lets its animation play out for 1 s.
        Action undo = () => { Board.Click(scene.bottomMenuBar.buttonUndo); World.Run(1); };
        // Two draws and one undo leave history behind and a single card in the waste.
        Board.Tap(v);
        Board.Tap(v);
        undo();
        var ace = GameObject.Find("card_3_0");  // AD, face down at the bottom of T4
        Board.Click(v.magicStickRight.GetComponent<Button>());

        Assert.True(World.RunUntil(() => GameObject.Find("mseffect(Clone)") != null, 1));
        var stick = GameObject.Find("mseffect(Clone)");
        var path = GameObject.Find("BezierSpline").GetComponent<BezierSpline>();
        // mid is the curve's point at t = 0.5, and line is the middle of the straight chord
        // between its ends.
        Vector3 mid = path.GetPoint(0.5f), line = (path.GetPoint(0) + path.GetPoint(1)) / 2;
        float nearest = 99;
        // Frames step until path compares equal to null, as a destroyed Unity object does, and the
        // loop records how close the stick came to mid.
        for (; path != null; EngineLoop.RunFrame(1 / 60f)) nearest = Mathf.Min(nearest, Vector3.Distance(stick.transform.position, mid));
        Assert.InRange(nearest, 0, 0.2f);
        Assert.True(Vector3.Distance(mid, line) > 1);  // a curve, not the straight line
        Assert.True(World.RunUntil(() => !v.isRunningAnimate, 5));

        Assert.Equal("F0", Board.Where(ace.transform.position));
        Assert.True(ace.GetComponent<CardController>().frontShown);
        // Id 39 is AD (3 × 13 + 0), now the bottom card of F0.
        Assert.Equal(39, v[Board.F][0][0].id);
        // The undo changes nothing: the waste still holds its one card, because the stick cleared
        // the history.
        undo();  // the history is cleared
        Assert.Single(v[Board.D][1]);
    }

    [Theory]
    [InlineData("F0 AS,T0 -2S 9H,T1 -AH 9D", false, "AH")]
    [InlineData("F0 AS,T0 -2S 9H,T1 AH", false, "2S")]
    [InlineData("F0 AS,T0 -2S 9H,T1 AH", true, "AH")]
    [InlineData("F0 AS,T0 9H,S 5C 2S 6C", false, "2S")]
    public void StickChoosesCard(string spec, bool cheatWin, string expected)
    {
        var v = World.Start().gameView;
        // The face-down 5D is added to T6 in every case.
        Board.Lay(v, spec + ",T6 -5D");
        // Across the rows, a face-down AH is chosen over the face-down 2S. When AH is face up, 2S
        // is chosen unless cheatWin is set, and then AH is taken. 2S is also found when it lies in
        // the stock.
        v.UseMagicStick(cheatWin);
        Assert.True(World.RunUntil(() => !v.isRunningAnimate, 5));
        var card = GameObject.Find(Board.Name(expected));
        // F0 already holds AS, so an ace goes to F1 and 2S goes onto F0.
        Assert.Equal(expected[0] == 'A' ? "F1" : "F0", Board.Where(card.transform.position));
        Assert.True(card.GetComponent<CardController>().frontShown);
    }

    [Fact]
    public void StickFacesTheHandOnEveryUse()
    {
        var v = World.Start().gameView;
        // Three face-down cards, one for each use of the stick below.
        Board.Lay(v, "T0 -AS,T1 -AH,T2 -2S");
        Func<int> use = () =>
        {
            v.UseMagicStick();
            Assert.True(World.RunUntil(() => GameObject.Find("mseffect(Clone)") != null, 1));
            // The sign of the x scale tells which way the stick faces: -1 in left-hand mode and 1
            // otherwise.
            int facing = Math.Sign(GameObject.Find("mseffect(Clone)").transform.localScale.x);
            Assert.True(World.RunUntil(() => !v.isRunningAnimate, 5));
            return facing;
        };
        Prefs.Instance.SetInt("left_hand_mode", 1);
        Assert.Equal(new[] { -1, -1 }, new[] { use(), use() });
        Prefs.Instance.SetInt("left_hand_mode", 0);
        Assert.Equal(1, use());
    }
}

public class LeftHandTests
{
    /// <summary>
    /// Lists the x of every pile base, rounded to two places, in the order Deck, Foundation,
    /// Tableau: 2, 4 and 7 values.
    /// </summary>
    static string Xs() => string.Join(" ", new[] { "Deck", "Foundation", "Tableau" }.Select(r => GameObject.Find(r).transform)
        .SelectMany(r => Enumerable.Range(0, r.childCount).Select(i => Math.Round(r.GetChild(i).position.x, 2))));

    static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-4f;

    [Fact]
    public void PrefMovesPilesCardsAndStickButtons()
    {
        var v = World.Start().gameView;
        // The tap puts a card on the waste, so its fanned position is checked as well.
        Board.Tap(v);
        var cards = Board.Cards(v);
        var before = cards.Select(c => c.transform.position).ToList();
        string right = Xs();

        Prefs.Instance.SetInt("left_hand_mode", 1);
        // Stock and waste (moved left by its fan) change sides, foundations mirror, the tableau stays.
        Assert.Equal("-2.4 -1.3 2.4 1.6 0.8 0 -2.4 -1.6 -0.8 0 0.8 1.6 2.4", Xs());
        for (int i = 0; i < 52; i++)
        {
            var p = before[i];
            // A card on the tableau keeps its position; every other card lands at its x mirrored.
            Assert.True(Near(Board.Where(p)[0] == 'T' ? p : new Vector3(-p.x, p.y, p.z), cards[i].transform.position));
        }
        Assert.True(v.magicStickLeft.activeSelf && !v.magicStickRight.activeSelf);

        Prefs.Instance.SetInt("left_hand_mode", 0);
        // Turning the pref off again restores the pile positions, every card's position and the
        // stick buttons exactly.
        Assert.Equal(right, Xs());
        Assert.All(cards, c => Assert.True(Near(before[cards.IndexOf(c)], c.transform.position)));
        Assert.True(!v.magicStickLeft.activeSelf && v.magicStickRight.activeSelf);
    }
}
