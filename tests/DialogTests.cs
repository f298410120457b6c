// Dialogs through DialogManager, About, award item, coins and billing, daily tile,
// bottom bar, wing box, statistics tabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ET = DialogController.EventType;

/// <summary>
/// Single dialogs driven through DialogManager or a hand-built object, checked against the events
/// they raise and the lines they write to HostStandIn.Log.
/// </summary>
public class DialogJobTests
{
    static List<ET> Events()
    {
        var events = new List<ET>();
        // The list fills in the order the manager raises events, from every dialog shown after
        // this call.
        DialogManager.Instance.onDialogEvent += (d, e) => events.Add(e);
        return events;
    }

    static T Open<T>(string name) where T : DialogController
    {
        var go = DialogManager.Instance.LoadDialog(name);
        // The cast throws if the prefab's controller is not a T.
        return (T)DialogManager.Instance.ShowDialog(go);
    }

    /// <summary>
    /// Matches a whole log line, not a substring.
    /// </summary>
    static bool Logged(string line) { return HostStandIn.Log.Contains(line); }

    static string Stat(string action, string entrance, string tab, int count)
    {
        // For example, Stat("solitaire_pay_click", "", "2", 6) gives "[host] upload101
        // action=solitaire_pay_click entrance= tab=2 count=6 realtime=False".
        return "[host] upload101 action=" + action + " entrance=" + entrance + " tab=" + tab + " count=" + count + " realtime=False";
    }

    [Fact] // 22
    public void DialogShowAndCloseRaiseEventsAndRemoveIt()
    {
        World.Start();
        var events = Events();
        var dialog = Open<DialogController>("DialogRedeemCode");
        // 0.1 lets the show animation finish.
        World.Run(0.1f);
        Assert.Equal(new[] { ET.AnimateShowStart, ET.AnimateShowFinish }, events);
        Assert.Contains(dialog, DialogManager.Instance.dialogs);
        dialog.OnClickClose();
        // The dismiss events are already there right after the call, with no frames run.
        Assert.Equal(new[] { ET.AnimateShowStart, ET.AnimateShowFinish, ET.AnimateDismissStart, ET.AnimateDismissFinish, ET.OnDestroy }, events);
        // Unity's == on a destroyed object compares as null.
        Assert.True(dialog == null);
        Assert.Empty(DialogManager.Instance.dialogs);
    }

    [Fact] // 23
    public void AboutShowsVersionAndSendsLinks()
    {
        World.Start();
        var events = Events();
        var about = Open<DialogAboutUs>("DialogAboutUs");
        World.Run(0.1f);
        Assert.Equal(new[] { ET.AnimateShowStart, ET.AnimateShowFinish }, events);
        Assert.NotNull(about.GetComponent<Canvas>());
        Assert.Equal("V" + AppUtils.VERSION_NAME + " (" + AppUtils.VERSION_CODE + ")", about.transform.Find("TextVersion").GetComponent<Text>().text);
        about.OnClickSupport();
        // Support opens the redeem code dialog above About, as the second dialog.
        Assert.StartsWith("DialogRedeemCode", DialogManager.Instance.dialogs[1].name);
        about.OnClickFacebook();
        about.OnClickAdChoice();
        about.OnClickPolicy();
        about.OnClickGooglePlay();
        // Each link button writes an open url line to the log.
        foreach (var url in new[] { "https://social.example/games-team", "https://m.facebook.com/ads/audience_network/?_rdr", "http://policy.example/privacy.html" })
            Assert.True(Logged("[host] open url " + url), url);
        Assert.True(Logged("[host] open store page"));
    }

    [Theory] // 24
    [InlineData(true)]
    [InlineData(false)]
    public void AwardItemUseAppliesBackdropCancelOnlyDismisses(bool use)
    {
        World.Start();
        // Three unseen backdrops before the dialog; Use should take one away.
        Prefs.Instance.SetInt(Prefs.UNSEEN_NEW_BACKDROP_COUNT, 3);
        int published = 0;
        System.Action<Notification.EventArgs> onChange = a => published++;
        Notification.Publisher.Instance.Subscribe(Prefs.UNSEEN_BACKDROP_CHANGE, onChange);
        var events = Events();
        var go = DialogManager.Instance.LoadDialog("DialogAwardItem");
        var award = go.GetComponent<DialogAwardItemController>();
        award.bean = ThemeParser.GetBean("1000001");
        // The tab is the value that appears in the stat line Use uploads.
        award.bean.tab = 4;
        DialogManager.Instance.ShowDialog(go);
        World.Run(0.1f);
        Assert.Equal("desk", go.transform.Find("Image").GetComponent<RawImage>().texture.name);
        Assert.False(award.backCancelable);
        if (use) award.OnClickButtonUse(); else award.OnClickButtonCancel();
        Notification.Publisher.Instance.Unsubscribe(Prefs.UNSEEN_BACKDROP_CHANGE, onChange);
        Assert.Equal(new[] { ET.AnimateShowStart, ET.AnimateShowFinish, ET.AnimateDismissStart, ET.AnimateDismissFinish, ET.OnDestroy }, events);
        Assert.True(go == null);
        Assert.Equal(use ? 1000001 : 0, Prefs.Instance.GetInt("selected_background"));
        Assert.Equal(use ? 2 : 3, Prefs.Instance.GetInt(Prefs.UNSEEN_NEW_BACKDROP_COUNT));
        Assert.Equal(use ? 1 : 0, published);
        Assert.Equal(use ? "1000001" : "1000000", GameTheme.instance.GetConfig(ThemeConfigType.Backdrop));
        // Use publishes the change once, selects backdrop 1000001 and uploads the stat line;
        // Cancel changes none of these.
        Assert.Equal(use, Logged(Stat("solitaire_background_use", "", "4", 1)));
    }

    /// <summary>
    /// The name of the topmost dialog, the last one in the list.
    /// </summary>
    static string Shown() { return DialogManager.Instance.dialogs[DialogManager.Instance.dialogs.Count - 1].name; }

    [Fact] // 25
    public void CoinsDialogOffersBigPackUntilBoughtAndFreePack()
    {
        World.Start();
        DialogCoinsController.Show();
        // Until product 2 is bought, the big pack dialog opens on top of the coins dialog.
        Assert.StartsWith("DialogBigPack", Shown());
        // The coins dialog stays at index 0, under the big pack.
        var dialog = (DialogCoinsController)DialogManager.Instance.dialogs[0];
        Assert.Equal("Get Free", dialog.transform.Find("TextPackOne").GetComponent<Text>().text);
        dialog.OnClickPackOne();
        Assert.True(Logged("[host] free pack 3 claimed"));
        Assert.True(Logged(Stat("solitaire_point_show", "", "1", 1)));
        dialog.OnClickBigPack();
        Assert.True(Logged(Stat("solitaire_pay_click", "", "2", 6)));
        dialog.OnClickClose();
        DialogCoinsController.Show();
        Assert.StartsWith("DialogBigPack", Shown());
        HostStandIn.MarkPurchased(2);
        DialogCoinsController.Show();
        // Once product 2 is marked purchased, the coins dialog is the top one.
        Assert.StartsWith("DialogCoins(", Shown());
    }

    internal static DayItem NewDayItem()
    {
        var go = new GameObject("DayItem", typeof(RectTransform));
        // The object stays inactive until every part is wired, so the DayItem's start-up code runs
        // with its fields already set.
        go.SetActive(false);
        var animator = go.AddComponent<Animator>();
        // TurnToAchieved lasts 0.5 and fires OnLastFrameOfAnim at its end.
        animator.AddState("TurnToAchieved", 0.5f, "OnLastFrameOfAnim");
        animator.AddState("WaveOut", 1f);
        animator.AddState("NoWave", 1f);
        var item = go.AddComponent<DayItem>();
        SceneBuilder.SetField(item, "button", go.AddComponent<Button>());
        foreach (var part in new[] { "text", "token", "selectedImg" })
        {
            var child = new GameObject(part, typeof(RectTransform));
            child.transform.SetParent(go.transform, false);
            // The "text" child gets a Text; "token" and "selectedImg" get Images.
            SceneBuilder.SetField(item, part, part == "text" ? (Component)child.AddComponent<Text>() : child.AddComponent<Image>());
        }
        go.SetActive(true);
        return item;
    }

    [Fact] // 26
    public void DayItemShowsDaySelectionAndTurnsToAchieved()
    {
        World.Reset();
        var item = NewDayItem();
        item.day = 5;
        Assert.Equal(5, item.day);
        item.state = DayItem.State.AVAILABLE;
        item.selected = true;
        Assert.Equal("WaveOut", item.GetComponent<Animator>().currentStateName);
        Assert.True(item.transform.Find("selectedImg").gameObject.activeSelf);
        DayItem ended = null;
        item.onLastFrameOfTurnToAchievedAnim = d => ended = d;
        item.TurnToAchieved();
        World.Run(0.4f);
        Assert.Null(ended);
        // The callback fires between 0.4 and 0.6, when the 0.5 animation ends.
        World.Run(0.2f);
        Assert.Same(item, ended);
    }

    [Fact] // 27
    public void BottomBarToggledByBackgroundTapHidesItselfAndFollowsBanner()
    {
        var scene = World.Start();
        var bar = scene.bottomMenuBar;
        var rect = (RectTransform)bar.transform;
        float y = bar.transform.position.y;
        // Both offsets are 150 while the banner is shown; closing the banner sets them to 0.
        Assert.Equal(150, rect.offsetMin.y);
        Assert.Equal(150, rect.offsetMax.y);
        var tap = new PointerEventData(null);
        scene.background.OnPointerClick(tap);
        // Two taps leave the bar hidden, 1.5 lower.
        scene.background.OnPointerClick(tap);
        World.Run(0.3f);
        Assert.False(bar.isVisible);
        Assert.Equal(y - 1.5f, bar.transform.position.y, 3);
        scene.background.OnPointerClick(tap);
        World.Run(0.3f);
        Assert.True(bar.isVisible);
        Assert.Equal(y, bar.transform.position.y, 3);
        // Left alone, the shown bar hides itself again within the 3.3 run.
        World.Run(3.3f);
        Assert.False(bar.isVisible);
        Assert.Equal(y - 1.5f, bar.transform.position.y, 3);
        BannerManager.GetInstance().CloseBanner();
        Assert.Equal(0, rect.offsetMin.y);
        Assert.Equal(0, rect.offsetMax.y);
    }

    [Fact] // 28
    public void WingBoxHidesAndReportsAtTheEndOfItsFlight()
    {
        World.Reset();
        var go = new GameObject("ButtonWingBox");
        go.AddComponent<ButtonWingBoxController>();
        var animator = go.AddComponent<Animator>();
        // A 2-second flight that fires OnMoveAcrossScreenEnd at its end.
        animator.AddState("MoveAcrossScreen", 2f, "OnMoveAcrossScreenEnd");
        animator.Play("MoveAcrossScreen");
        World.Run(2.1f);
        Assert.False(go.activeSelf);
        Assert.True(Logged(Stat("solitaire_flybox_show", "", "", 1)));
    }

    [Theory] // 29
    [InlineData(Game.Mode.Normal, ScoringMethod.STANDARD, 1, 1)]
    [InlineData(Game.Mode.Normal, ScoringMethod.STANDARD, 3, 2)]
    [InlineData(Game.Mode.Normal, ScoringMethod.VEGAS, 1, 3)]
    [InlineData(Game.Mode.Normal, ScoringMethod.VEGAS, 3, 4)]
    [InlineData(Game.Mode.Normal, ScoringMethod.VEGAS_CUMULATIVE, 1, 5)]
    [InlineData(Game.Mode.Normal, ScoringMethod.VEGAS_CUMULATIVE, 3, 6)]
    [InlineData(Game.Mode.DailyChallenge, ScoringMethod.VEGAS, 1, 7)]
    public void StatTabOfGame(Game.Mode mode, ScoringMethod scoring, int drawCount, int tab)
    {
        // Normal standard games use tabs 1 and 2, Vegas 3 and 4, cumulative Vegas 5 and 6, each by
        // draw count; the daily challenge row gives 7.
        Assert.Equal(tab, StatCode.GetTab(mode, scoring, drawCount));
    }

    [Theory] // 29
    [InlineData(ThemeConfigType.MainTheme, 5)]
    [InlineData(ThemeConfigType.Backdrop, 4)]
    [InlineData(ThemeConfigType.CardFace, 7)]
    [InlineData(ThemeConfigType.CardBack, 6)]
    [InlineData(ThemeConfigType.Undefined, 0)]
    public void StatTabOfThemeType(ThemeConfigType type, int tab)
    {
        Assert.Equal(tab, StatCode.GetTab(type));
    }
}

/// <summary>
/// Coin pack, bottom bar countdown and day item rules, case by case.
/// </summary>
public class DialogRuleTests
{
    static DialogCoinsController ShowCoins()
    {
        DialogCoinsController.Show();
        // The coins dialog is index 0 whether or not the big pack opened above it.
        return (DialogCoinsController)DialogManager.Instance.dialogs[0];
    }

    [Theory]
    [InlineData("OnClickBigPack", 2, 6)]
    [InlineData("OnClickPackOne", 3, 2)]
    [InlineData("OnClickPackTwo", 4, 3)]
    [InlineData("OnClickPackThree", 5, 4)]
    [InlineData("OnClickPackFour", 1, 5)]
    public void EveryPackButtonAsksBillingWhichRefuses(string button, int product, int count)
    {
        World.Reset();
        SceneBuilder.RegisterPrefabs();
        // Setting the count to 2 uses up both free offers, so PackOne also goes to billing.
        Prefs.Instance.SetInt("coins_pack_2500_get_free_count", 2);
        // Calls the click handler named by the data row.
        typeof(DialogCoinsController).GetMethod(button).Invoke(ShowCoins(), null);
        Assert.Contains("[host] purchase " + product + ": unpaid", HostStandIn.Log);
        Assert.Contains("[host] upload101 action=solitaire_pay_click entrance= tab=2 count=" + count + " realtime=False", HostStandIn.Log);
        // Billing refused, so nothing is marked bought.
        Assert.False(IapManager.IsPurchased(product));
    }

    [Fact]
    public void FreePackIsOfferedTwiceThenBought()
    {
        World.Reset();
        SceneBuilder.RegisterPrefabs();
        var labels = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            var dialog = ShowCoins();
            labels.Add(dialog.transform.Find("TextPackOne").GetComponent<Text>().text);
            dialog.OnClickPackOne();
            dialog.OnClickClose();
        }
        // Two free claims, then PackOne shows no label and goes to billing once.
        Assert.Equal(new[] { "Get Free", "Get Free", "" }, labels);
        Assert.Equal(2, Prefs.Instance.GetInt("coins_pack_2500_get_free_count"));
        Assert.Single(HostStandIn.Log, "[host] purchase 3: unpaid");
    }

    [Fact]
    public void BottomBarCountdownRestartsAndStops()
    {
        var scene = World.Start();
        var bar = scene.bottomMenuBar;
        var tap = new PointerEventData(null);
        scene.background.OnPointerClick(tap);
        World.Run(0.3f);
        scene.background.OnPointerClick(tap);
        // The second tap shows the bar; after 2.5 it is still visible.
        World.Run(2.5f);
        Assert.True(bar.isVisible);
        // A restarted countdown runs in full: visible after 2.5, hidden by 3.1.
        bar.StartCountDown();
        World.Run(2.5f);
        Assert.True(bar.isVisible);
        World.Run(0.6f);
        Assert.False(bar.isVisible);
        World.Run(0.3f);
        scene.background.OnPointerClick(tap);
        World.Run(0.3f);
        bar.StopCountDown();
        // After StopCountDown, the bar stays visible for at least 4.
        World.Run(4f);
        Assert.True(bar.isVisible);
    }

    [Theory]
    [InlineData(DayItem.State.UNAVAILABLE, false, true, false)]
    [InlineData(DayItem.State.AVAILABLE, true, true, true)]
    [InlineData(DayItem.State.ACHIEVED, true, false, false)]
    public void DayItemStateSetsButtonLabelTokenAndGlow(DayItem.State state, bool interactable, bool label, bool glow)
    {
        World.Reset();
        var item = DialogJobTests.NewDayItem();
        var button = item.GetComponent<Button>();
        var glowObj = item.transform.Find("selectedImg").gameObject;
        item.state = state;
        Assert.Equal(interactable, button.interactable);
        Assert.Equal(label, item.transform.Find("text").gameObject.activeSelf);
        Assert.Equal(!label, item.transform.Find("token").gameObject.activeSelf);
        item.selected = true;
        Assert.Equal(glow, glowObj.activeSelf);
        // Selected turns the button off in every state.
        Assert.False(button.interactable);
        item.selected = false;
        // Deselecting plays NoWave, hides the glow and gives the button back its state's setting.
        Assert.Equal("NoWave", item.GetComponent<Animator>().currentStateName);
        Assert.False(glowObj.activeSelf);
        Assert.Equal(interactable, button.interactable);
    }
}
