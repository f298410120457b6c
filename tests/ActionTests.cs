// The animation actions (src/ActionRun*.cs) running on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test resets the world, creates a Runner to host the actions, and starts actions with Run.
/// It then advances simulated time through World.Run or EngineLoop.RunFrame and checks transforms,
/// alpha values and the counts that Calls keeps of start and done callbacks. Timings are picked
/// just before and just after each action's duration, so the tests can tell partial progress from
/// clamped end values.
/// </summary>
public class ActionTests
{
    /// <summary>
    /// An empty MonoBehaviour that is passed to every action as its host;
    /// DisablingTheRunnerHaltsItsActions deactivates its GameObject.
    /// </summary>
    class Runner : MonoBehaviour { }

    /// <summary>Counts an action's start and done callbacks.</summary>
    class Calls
    {
        public int starts, dones;
        /// <summary>
        /// This overwrites both callbacks, so any callback set on the action before is lost. It
        /// returns the same action so a call can be chained onto it.
        /// </summary>
        public T On<T>(T a) where T : ActionRun
        {
            a.startCallback = x => starts++;
            a.doneCallback = x => dones++;
            return a;
        }
    }

    Runner mRunner;

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts after World.Reset with a
    /// fresh runner.
    /// </summary>
    public ActionTests()
    {
        World.Reset();
        mRunner = new GameObject("runner").AddComponent<Runner>();
    }

    /// <summary>
    /// This returns the base type, so tests that need members of the subclass cast the result, as
    /// the Repeat checks do.
    /// </summary>
    static ActionRun Go(Calls c, ActionRun a) { c.On(a).Run(); return a; }

    static Transform Obj() { return new GameObject("target").transform; }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " got " + actual);
    }

    static void Angles(Vector3 expected, Quaternion q)
    {
        // Each axis difference is wrapped into [-180, 180) before it is compared. C# % keeps the
        // sign of the dividend, so adding 540 makes the value positive first. For example, d =
        // -359.995 gives 180.005 % 360 - 180 = 0.005, which passes.
        Vector3 e = q.eulerAngles;
        foreach (float d in new[] { expected.x - e.x, expected.y - e.y, expected.z - e.z })
            Assert.True(Math.Abs((d % 360 + 540) % 360 - 180) < 0.01f, "expected " + expected + " got " + e);
    }

    [Fact]
    public void TransformActionsReachTheirEndValues()
    {
        var calls = new Calls();
        Transform move = Obj(), scale = Obj(), rotTo = Obj(), rotBy = Obj(), flip = Obj(), thrown = Obj();
        rotBy.localRotation = Quaternion.Euler(0, 0, 30);
        thrown.position = new Vector3(1, 2, 0);
        var actions = new ActionRun[] {
            new ActionRunMoveTo(mRunner, move, new Vector3(3, 4, 0), 0.5f),
            new ActionRunScaleTo(mRunner, scale, new Vector3(2, 3, 1), 0.5f),
            new ActionRunRotateTo(mRunner, rotTo, new Vector3(0, 0, 270), 0.5f),
            new ActionRunRotateBy(mRunner, rotBy, new Vector3(0, 90, 0), 0.5f),
            new ActionRunFlip(mRunner, flip, new Vector3(0, 90, 0), 0.5f),
            new ActionRunThrow(mRunner, thrown, new Vector3(2, 10, 0), new Vector3(0, -10, 0), 0.5f) };
        // Run calls the start callback at once, so all six starts are counted before any frame
        // runs.
        foreach (ActionRun a in actions) calls.On(a).Run();
        Assert.Equal(6, calls.starts);

        // 0.25 s is half of every 0.5 s duration. The move goes halfway from the origin to
        // (3,4,0), giving (1.5,2,0), and the scale goes halfway from (1,1,1) to (2,3,1), giving
        // (1.5,2,1).
        World.Run(0.25f);
        Assert.Equal(0, calls.dones);
        Near(new Vector3(1.5f, 2, 0), move.position);
        Near(new Vector3(1.5f, 2, 1), scale.localScale);
        // Lerp takes the shorter way round: 0 to 270 passes 315.
        Angles(new Vector3(0, 0, 315), rotTo.localRotation);
        // RotateBy adds 45 of its 90 degrees about y on top of the 30 degrees about z that rotBy
        // started with.
        Angles(new Vector3(0, 45, 30), rotBy.localRotation);
        // Halfway through, Flip has turned by the given angle, which is half of its full turn.
        Angles(new Vector3(0, 90, 0), flip.rotation);

        // 0.25 + 0.3 = 0.55 s is past the 0.5 s duration, so every value below is the exact
        // clamped end.
        World.Run(0.3f);
        Assert.Equal(6, calls.dones);
        Near(new Vector3(3, 4, 0), move.position);
        Near(new Vector3(2, 3, 1), scale.localScale);
        Angles(new Vector3(0, 0, 270), rotTo.localRotation);
        Angles(new Vector3(0, 90, 30), rotBy.localRotation);
        // Flip turns twice the half angle: (0,90,0) ends at 180 about y.
        Angles(new Vector3(0, 180, 0), flip.rotation);
        // start + t v + g t^2 / 2 at t = 0.5
        Near(new Vector3(2, 5.75f, 0), thrown.position);
        // Once an action is done, started goes back to false.
        Assert.True(Array.TrueForAll(actions, a => !a.started));
    }

    [Fact]
    public void OneFrameStepCoveringTheDuration_RotateByAndFlipStillTakeTwoFrames()
    {
        // A 1 s frame runs first, so the frame step seen by the updates made inside Run is already
        // longer than the 0.5 s duration.
        EngineLoop.RunFrame(1f);
        var calls = new Calls();
        Transform rotBy = Obj(), flip = Obj(), rotTo = Obj();
        calls.On(new ActionRunRotateBy(mRunner, rotBy, new Vector3(90, 0, 0), 0.5f)).Run();
        calls.On(new ActionRunFlip(mRunner, flip, new Vector3(0, 90, 0), 0.5f)).Run();
        // RotateBy and Flip have already turned inside Run, yet neither reports done in the frame
        // that started it.
        Assert.Equal(0, calls.dones);
        Angles(new Vector3(90, 0, 0), rotBy.localRotation);
        // Flip is at 90 degrees, half of its 180-degree turn.
        Angles(new Vector3(0, 90, 0), flip.rotation);
        // RotateTo and MoveTo have no such rule: their first update in Run finishes them, clamped.
        calls.On(new ActionRunRotateTo(mRunner, rotTo, new Vector3(0, 0, 270), 0.5f)).Run();
        calls.On(new ActionRunMoveTo(mRunner, rotTo, new Vector3(1, 1, 0), 0.5f)).Run();
        // The 2 counts only RotateTo and MoveTo; the second of those reuses the rotTo transform.
        Assert.Equal(2, calls.dones);
        Angles(new Vector3(0, 0, 270), rotTo.localRotation);
        Near(new Vector3(1, 1, 0), rotTo.position);

        // The next frame finishes RotateBy and Flip, and Flip completes its second 90 degrees.
        EngineLoop.RunFrame(1f);
        Assert.Equal(4, calls.dones);
        Angles(new Vector3(0, 180, 0), flip.rotation);
    }

    [Fact]
    public void MoveAlongBezierPathAsTheMagicStickDoes()
    {
        Vector3 start = new Vector3(-4, -8, -5), hit = new Vector3(1, 2, -5);
        BezierSpline spline = new GameObject("BezierSpline").AddComponent<BezierSpline>();
        spline.Reset();
        // Indices 0 and 3 are the curve's ends and 1 and 2 its handles; the (p0 + 3 p1 + 3 p2 +
        // p3) / 8 check below relies on this layout.
        spline.SetControlPoint(0, start);
        spline.SetControlPoint(3, hit);
        spline.SetControlPoint(1, new Vector3(-0.5f, -5.5f, hit.z));
        spline.SetControlPoint(2, new Vector3(-2, 0f, hit.z));
        Transform stick = Obj();
        stick.position = start;
        var calls = new Calls();
        var move = calls.On(new ActionRunMoveTo(mRunner, stick, hit, 1));
        move.interpolator = Mathfx.Hermite;
        move.path = spline;
        move.Run();

        // 0.15625 equals 3t² - 2t³ at t = 0.25 (0.1875 - 0.03125).
        World.Run(0.25f);
        // Hermite eases: a quarter of the time is 0.15625 of the way along the curve.
        Near(spline.GetPoint(0.15625f), stick.position);
        // The stick is more than 0.5 away from the straight line at the same fraction, so it
        // follows the curve.
        Assert.True(Vector3.Distance(stick.position, Vector3.Lerp(start, hit, 0.15625f)) > 0.5f);
        // Hermite leaves t = 0.5 unchanged, so the stick is at the curve's own midpoint.
        World.Run(0.25f);
        // The cubic at t = 0.5: (p0 + 3 p1 + 3 p2 + p3) / 8.
        Near(new Vector3(-1.3125f, -2.8125f, -5), stick.position);
        // 1.05 s in total passes the 1 s duration, so the stick ends exactly on the hit point.
        World.Run(0.55f);
        Near(hit, stick.position);
        Assert.Equal(1, calls.dones);
    }

    [Theory]
    [InlineData("CanvasGroup", 1f, 0f)]
    [InlineData("SpriteRenderer", 0f, 1f)]
    [InlineData("Text", 1f, 0f)]
    [InlineData("RawImage", 0f, 1f)]
    [InlineData("Image", 1f, 0f)]
    public void FadeReachesTheTargetAlphaAtAFixedSpeed(string kind, float from, float to)
    {
        GameObject go = new GameObject(kind);
        IAlphaPropertyAccessor accessor;
        Func<float> alpha;
        // Each case pairs an accessor with a reader of the component's visible alpha; the default
        // case covers "Image".
        switch (kind)
        {
            case "CanvasGroup": var cg = go.AddComponent<CanvasGroup>(); accessor = new CanvasGroupAlphaAccessor(cg); alpha = () => cg.alpha; break;
            case "SpriteRenderer": var sr = go.AddComponent<SpriteRenderer>(); accessor = new SpriteRendererAlphaAccessor(sr); alpha = () => sr.color.a; break;
            case "Text": var tx = go.AddComponent<Text>(); accessor = new UITextAlphaAccessor(tx); alpha = () => tx.color.a; break;
            case "RawImage": var ri = go.AddComponent<RawImage>(); accessor = new UIRawImageAlphaAccessor(ri); alpha = () => ri.color.a; break;
            default: var im = go.AddComponent<Image>(); accessor = new UIImageAlphaAccessor(im); alpha = () => im.color.a; break;
        }
        // The start alpha is set through the accessor, the same path the action writes through.
        accessor.alpha = from;
        var calls = new Calls();
        calls.On(new ActionRunAlphaChangeTo(mRunner, accessor, to, 0.5f)).Run();

        // 0.25 s of 0.5 s puts the alpha at 0.5 whether it fades 1 to 0 or 0 to 1, checked to two
        // decimals.
        World.Run(0.25f);
        Assert.Equal(0.5f, alpha(), 2);
        Assert.Equal(0, calls.dones);
        // At 0.35 s the fade is still running.
        World.Run(0.1f);
        Assert.Equal(0, calls.dones);
        World.Run(0.2f);
        // At 0.55 s the target is matched exactly, not approximately.
        Assert.Equal(to, alpha());
        Assert.Equal(1, calls.starts);
        Assert.Equal(1, calls.dones);
    }

    [Fact]
    public void WaitCallAndStop()
    {
        var wait = new Calls();
        Go(wait, new ActionRunWait(mRunner, 0.5f));
        int called = 0;
        var call = new Calls();
        Go(call, new ActionRunCallFunc(mRunner, () => called++));
        // A call runs at once, in the calling frame.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { called, call.starts, call.dones });
        // 0.4 s of a 0.5 s wait is not done; 0.55 s is.
        World.Run(0.4f);
        Assert.Equal(0, wait.dones);
        World.Run(0.15f);
        Assert.Equal(1, wait.dones);

        // Stop: no done callback, the target stays where it was, and a stopped action never runs again.
        var stopped = new Calls();
        Transform t = Obj();
        // After 0.25 s of a 1 s move toward x = 10, the target is at about x = 2.5, which the
        // range below checks.
        var move = Go(stopped, new ActionRunMoveTo(mRunner, t, new Vector3(10, 0, 0), 1));
        var waitStopped = Go(stopped, new ActionRunWait(mRunner, 0.5f));
        World.Run(0.25f);
        move.Stop();
        waitStopped.Stop();
        Vector3 at = t.position;
        // Stop sets stopped and clears started.
        Assert.True(move.stopped && !move.started);
        World.Run(1f);
        Near(at, t.position);
        Assert.InRange(at.x, 2.5f, 3f);
        // Running a stopped action again starts nothing: stopped.starts stays 2, from move and
        // waitStopped, and called stays 1.
        move.Run();
        var stoppedCall = new ActionRunCallFunc(mRunner, () => called++);
        stoppedCall.Stop();
        stoppedCall.Run();
        // Stop from the start callback suppresses the done callback.
        var selfStop = new ActionRunScaleTo(mRunner, Obj(), Vector3.zero, 0.1f);
        // selfStop uses its own callbacks rather than Calls.On, but its done callback increments
        // stopped.dones, so the final 0 also covers it.
        selfStop.startCallback = a => a.Stop();
        selfStop.doneCallback = a => stopped.dones++;
        selfStop.Run();
        World.Run(0.5f);
        // starts 2 (move, waitStopped), dones 0, called 1, from the first CallFunc only.
        Assert.Equal(new[] { 2, 0, 1 }, new[] { stopped.starts, stopped.dones, called });
    }

    [Fact]
    public void DisablingTheRunnerHaltsItsActions()
    {
        var calls = new Calls();
        Transform t = Obj();
        // Half of the 1 s move puts the target at x = 5.
        Go(calls, new ActionRunMoveTo(mRunner, t, new Vector3(10, 0, 0), 1));
        World.Run(0.5f);
        mRunner.gameObject.SetActive(false);
        World.Run(1f);
        // After the runner is reactivated, the move does not go on: another second leaves it at x
        // = 5 with no done callback.
        mRunner.gameObject.SetActive(true);
        World.Run(1f);
        Near(new Vector3(5, 0, 0), t.position);
        Assert.Equal(0, calls.dones);
    }

    [Fact]
    public void SequenceSpawnAndRepeat()
    {
        // Sequence: in order, a child's own done callback kept, PushActionRun appends.
        var log = new List<string>();
        var first = new ActionRunWait(mRunner, 0.2f);
        first.doneCallback = a => log.Add("wait");
        Transform t = Obj();
        var seqCalls = new Calls();
        var seq = seqCalls.On(new ActionRunSequence(mRunner, first,
            new ActionRunCallFunc(mRunner, () => log.Add("a")),
            new ActionRunMoveTo(mRunner, t, new Vector3(1, 0, 0), 0.2f)));
        // The pushed call runs after the MoveTo has finished, so it logs the end position as
        // "b@1".
        seq.PushActionRun(new ActionRunCallFunc(mRunner, () => log.Add("b@" + t.position.x)));
        seq.Run();
        // At 0.1 s the 0.2 s wait is still running.
        World.Run(0.1f);
        Assert.Empty(log);
        // At 0.25 s the wait is done, and the CallFunc that follows it runs in the same frame.
        World.Run(0.15f);
        Assert.Equal(new[] { "wait", "a" }, log);
        // The 0.2 s move runs from 0.25 s; by 0.5 s it has finished and the pushed call has run.
        World.Run(0.25f);
        Assert.Equal(new[] { "wait", "a", "b@1" }, log);
        Assert.Equal(1, seqCalls.dones);

        // Spawn: all start together; done when the last child is.
        var spawnCalls = new Calls();
        var shortWait = new ActionRunWait(mRunner, 0.2f);
        // A 0.2 s wait and a 0.5 s wait run side by side.
        Go(spawnCalls, new ActionRunSpawn(mRunner, shortWait, new ActionRunWait(mRunner, 0.5f)));
        World.Run(0.3f);
        // At 0.3 s the short child is done but the spawn is not.
        Assert.True(!shortWait.started && spawnCalls.dones == 0);
        World.Run(0.25f);
        Assert.Equal(1, spawnCalls.dones);

        // Repeat a count: the child runs that many times, then one done; a child done inside its
        // own Run runs again on the next frame, so the stack does not grow.
        int n = 0;
        var depths = new List<int>();
        var repCalls = new Calls();
        // The CallFunc child finishes inside its own Run, so three runs take place within a single
        // 0.1 s step.
        var rep = (ActionRunRepeat)Go(repCalls, new ActionRunRepeat(mRunner, new ActionRunCallFunc(mRunner, () => { n++; depths.Add(new System.Diagnostics.StackTrace().FrameCount); }), 3));
        World.Run(0.1f);
        Assert.Equal(new[] { 3, 3, 1 }, new[] { n, rep.doneCount, repCalls.dones });
        // The first run starts inside Go's call to Run rather than from a frame, so it is left
        // out; equal depths for runs two and three show the later run is not nested inside the
        // earlier one.
        Assert.Equal(depths[1], depths[2]);

        // Forever: until stopped, and no done callback.
        var ticks = new Calls();
        // A 0.1 s wait repeated without end; Go below registers Calls on the repeat through
        // repCalls, so repCalls.dones would count a done callback from it.
        var tick = ticks.On(new ActionRunWait(mRunner, 0.1f));
        var forever = (ActionRunRepeat)Go(repCalls, new ActionRunRepeat(mRunner, tick, ActionRunRepeat.REPEAT_FOREVER));
        World.Run(1.05f);
        // 1.05 s of 0.1 s waits gives about ten completions; the range leaves room for frame
        // timing.
        Assert.InRange(forever.doneCount, 8, 10);
        forever.Stop();
        int count = forever.doneCount;
        World.Run(1f);
        Assert.Equal(count, forever.doneCount);
        // One more start than completions: the tick that was running at Stop had started but never
        // finished.
        Assert.Equal(count + 1, ticks.starts);
        // The 1 is still the one from the counted repeat; the forever repeat adds no done
        // callback.
        Assert.Equal(1, repCalls.dones);
        // Stopping the repeat also stops the child it was running.
        Assert.True(tick.stopped);
    }
}
