// The cosmetics store: catalogs from the host, packs, sorting, unseen counts; thumbnails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;
using static StoreKit;
using T = ThemeConfigType;

static class StoreKit
{
    /// <summary>
    /// Joins the items into list_all.contents and puts the version under version.updateversion;
    /// with no items the array is empty, so Catalog(5) is an empty catalog that still carries
    /// version 5.
    /// </summary>
    public static string Catalog(int version, params string[] items)
    {
        return "{\"list_all\":{\"contents\":[" + string.Join(",", items) + "]},\"version\":{\"updateversion\":" + version + "}}";
    }

    /// <summary>
    /// The id is only the suffix of pkgname, unquoted and unchecked, so tests can pass ids such as
    /// "abc" or "0". The preview becomes the bean's thumbUrl and downurl becomes downUrl, as the
    /// first catalog test asserts.
    /// </summary>
    public static string Item(string id, int payType, int price, string preview = "")
    {
        return "{\"contentInfo\":{\"pkgname\":\"com.solitaire." + id + "\",\"preview\":\"" + preview
            + "\",\"downurl\":\"http://down/" + id + "\",\"paytype\":" + payType + ",\"price\":" + price + "}}";
    }

    public static void Write(string file, string catalog)
    {
        // World.Reset points HostStandIn.StoreDir at this folder, so the file is what the host
        // answers for its type; write it after Reset, which empties the folder.
        File.WriteAllText(Path.Combine(World.StoreDir, file), catalog);
    }

    /// <summary>
    /// One asset path per line under persistentDataPath/Themes/&lt;id&gt;.bundle; the store then
    /// lists the id as a local pack. The returned path lets a test load the same bundle itself.
    /// </summary>
    public static string Bundle(int id, params string[] assets)
    {
        string path = Path.Combine(Application.persistentDataPath, "Themes", id + ".bundle");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, assets);
        return path;
    }

    public static List<int> Ids(T type)
    {
        // Ids come in the order GetResourceData returns, which is the sorted order checked in the
        // sort test.
        return ThemeStore.Instance.GetResourceData(type).allList.Select(b => b.id).ToList();
    }

    public static int Answers()
    {
        // Each catalog the host delivers to HandleStoreResult adds one such log line, so this
        // counts answers rather than requests.
        return HostStandIn.Log.Count(l => l.StartsWith("[host] -> ThemeStore.HandleStoreResult"));
    }

    // Frames until the condition holds, letting download threads run between them.
    public static bool Until(Func<bool> condition)
    {
        // At most 5000 rounds of a 1 ms sleep plus one 1/60 s frame; the final check makes a
        // timeout return false.
        for (int i = 0; i < 5000 && !condition(); i++)
        {
            Thread.Sleep(1);
            EngineLoop.RunFrame(1 / 60f);
        }
        return condition();
    }
}

public class StoreCatalogTests
{
    [Fact]
    public void StartFillsEachCatalogFromTheHost()
    {
        // Reset comes first because it deletes and recreates the store folder that the Write calls
        // below fill.
        World.Reset();
        // 1000008 has pay type 4 and is dropped, and 1000001 is already a local pack, so it shows
        // once; the backdrop version is 2, yet the unseen count below is still 1.
        Write("backdrop.json", Catalog(2, Item("1000007", 3, 500, "file:///thumb/7"),
            Item("1000008", 4, 20), Item("1000001", 3, 9)));
        Write("cardback.json", Catalog(1, Item("3000004", 3, 300)));
        Write("cardface.json", Catalog(1, Item("2000004", 3, 300)));
        Write("theme.json", Catalog(1, Item("4000009", 3, 900), Item("4000003", 3, 800)));
        // A bundle with no catalog entry still puts 1000005 in the backdrop list.
        Bundle(1000005, "Themes/1000005/Backdrop/Thumb/desk.png");
        SceneBuilder.Build();
        int heard = 0, refreshed = 0;
        Action<Notification.EventArgs> subscriber = e => heard++;
        string[] keys = { Prefs.UNSEEN_BACKDROP_CHANGE, Prefs.UNSEEN_CARDBACK_CHANGE, Prefs.UNSEEN_CARDFACE_CHANGE, Prefs.UNSEEN_THEME_CHANGE };
        // One counter shared by all four change keys, so heard == 4 means one notification per
        // type.
        foreach (string key in keys) Notification.Publisher.Instance.Subscribe(key, subscriber);
        ThemeStore.Instance.RegisterRefreshCallback(T.Backdrop, () => refreshed++);
        try
        {
            // A single frame is enough: every one of the four catalogs is answered within it.
            EngineLoop.RunFrame(1 / 60f);

            Assert.Equal(4, Answers());
            List<int> backdrops = Ids(T.Backdrop);
            Assert.Equal(1000000, backdrops[0]);
            Assert.Equal(new[] { 1000000, 1000001, 1000005, 1000007 }, backdrops.OrderBy(i => i));
            ThemeBean net = ThemeStore.Instance.backdropData.allList.Single(b => b.id == 1000007);
            Assert.Equal("500 http://down/1000007 file:///thumb/7", net.price + " " + net.downUrl + " " + net.thumbUrl);
            Assert.Equal(new[] { 3000000, 3000004 }, Ids(T.CardBack).OrderBy(i => i));
            Assert.Equal(new[] { 2000000, 2000004 }, Ids(T.CardFace).OrderBy(i => i));
            // Theme ids keep the host's order, 4000009 before 4000003, with 4000000 last; they are
            // not sorted by id.
            Assert.Equal(new[] { 4000009, 4000003, 4000000 }, Ids(T.MainTheme));
            Assert.Equal(4, heard);
            foreach (string key in new[] { Prefs.UNSEEN_NEW_BACKDROP_COUNT, Prefs.UNSEEN_NEW_CARDBACK_COUNT, Prefs.UNSEEN_NEW_CARDFACE_COUNT, Prefs.UNSEEN_NEW_THEME_COUNT })
                Assert.Equal(1, Prefs.Instance.GetInt(key));
            Assert.Equal(1, refreshed);

            // Data from the host is already loaded, so this refresh sends no new request and the
            // answer count stays 4.
            ThemeStore.Instance.RequestRefresh(T.Backdrop);
            Assert.Equal(4, Answers());
        }
        finally
        {
            // Unsubscribing in finally removes the counter from the publisher even when an
            // assertion fails.
            foreach (string key in keys) Notification.Publisher.Instance.Unsubscribe(key, subscriber);
        }
    }

    [Fact]
    public void BeforeAnyAnswerOnlyLocalPacksAndRequestRefreshAsksTheHost()
    {
        World.Reset();
        Bundle(1000006, "x");
        Bundle(3000007, "x");
        SceneBuilder.Build();
        EngineLoop.RunFrame(1 / 60f);
        // No catalog files were written, so the host logs a missing catalog once for each of the
        // four types.
        Assert.Equal(4, HostStandIn.Log.Count(l => l.StartsWith("[host] no store catalog")));

        Assert.False(ThemeStore.Instance.GetResourceData(T.Backdrop).hasLoadNetData);
        Assert.Equal(new[] { 1000000, 1000001, 1000006 }, Ids(T.Backdrop).OrderBy(i => i));
        Assert.Equal(new[] { 3000000, 3000007 }, Ids(T.CardBack).OrderBy(i => i));

        Write("backdrop.json", Catalog(1, Item("1000007", 3, 500)));
        // hasLoadNetData is false, so this refresh asks the host; the answer arrives before the
        // call returns, as the count right after shows.
        ThemeStore.Instance.RequestRefresh(T.Backdrop);
        Assert.Equal(1, Answers());
        Assert.Equal(new[] { 1000000, 1000001, 1000006, 1000007 }, Ids(T.Backdrop).OrderBy(i => i));
    }

    [Fact]
    public void ParserDropsBadIdsDuplicatesAndNonCoinNetworkPacks()
    {
        World.Reset();
        // Dropped: "abc" and "0" as bad ids, the second 1000007 (its price 9 is lost), and 1000008
        // and 1000009 with pay types 4 and 1. Kept: 1000007 with price 500 and tab equal to its
        // id, and 1000000 with price 0 and tab 0.
        string catalog = Catalog(1, Item("abc", 3, 1), Item("0", 3, 1), Item("1000007", 3, 500),
            Item("1000007", 3, 9), Item("1000008", 4, 20), Item("1000009", 1, 20), Item("1000000", 4, 20));

        ThemeBeanResult result = ThemeStoreParaser.GetThemeBeanResult(catalog);

        // id, price, tab: the built-in pack is kept as it is, whatever its pay type.
        Assert.Equal(new[] { 1000007, 500, 1000007, 1000000, 0, 0 }, result.allList.SelectMany(b => new[] { b.id, b.price, b.tab }));
    }

    /// <summary>
    /// Starts from the parser's bean for the id, then sets weight and winCount by hand.
    /// </summary>
    private static ThemeBean Bean(int id, int weight, int winCount)
    {
        ThemeBean bean = ThemeParser.GetBean(id + string.Empty);
        bean.weight = weight;
        bean.winCount = winCount;
        return bean;
    }

    [Fact]
    public void SortPutsPack1000000FirstThenPositiveWinCountsWeightZeroAndPositiveWeights()
    {
        World.Reset();
        ThemeStore store = ThemeStore.Instance;
        // Only six beans are set, yet eight ids come back: GetResourceData also adds the local
        // 1000000 and 1000001.
        store.backdropData = new ThemeBeanResult { allList = new List<ThemeBean> {
            Bean(1000031, -1, 7), Bean(1000032, 5, 0), Bean(1000033, -1, -2),
            Bean(1000034, 0, 0), Bean(1000035, 2, 0), Bean(1000036, -1, 3) } };

        List<int> ids = Ids(T.Backdrop);
        // Here 1000036 (win count 3) comes before 1000031 (win count 7).
        Assert.Equal(new[] { 1000000, 1000036, 1000031 }, ids.Take(3));
        Assert.Equal(new[] { 1000001, 1000034 }, ids.GetRange(3, 2).OrderBy(i => i));
        // Weight 2 comes before weight 5, and 1000033, with weight -1 and win count -2, comes
        // last.
        Assert.Equal(new[] { 1000035, 1000032, 1000033 }, ids.Skip(5));

        // A theme list from the host keeps its order; one without host data is sorted.
        foreach (bool fromHost in new[] { true, false })
        {
            store.themeData = new ThemeBeanResult { hasLoadNetData = fromHost, allList = new List<ThemeBean> { Bean(4000031, 5, 0), Bean(4000032, 0, 0) } };
            // Sorted, 4000031 (weight 5) lands at index 2, after 4000000 and 4000032 (weight 0).
            Assert.Equal(fromHost ? 0 : 2, Ids(T.MainTheme).IndexOf(4000031));
        }
    }

    [Fact]
    public void OnlyANewerVersionRaisesTheUnseenCount()
    {
        World.Reset();
        // The discard creates the store before the host messages below are sent.
        _ = ThemeStore.Instance;
        int heard = 0;
        Action<Notification.EventArgs> subscriber = e => heard++;
        Notification.Publisher.Instance.Subscribe(Prefs.UNSEEN_CARDFACE_CHANGE, subscriber);
        try
        {
            // Only 2 (above the stored 0) and 5 are newer, so the count and the notifications each
            // rise twice; the repeated 2 and the older 1 change nothing.
            foreach (int version in new[] { 2, 2, 1, 5 })
            {
                Write("cardface.json", Catalog(version));
                AppUtils.SendHostMessage(Message.HOME_UPDATE_THEME_STORE_CARD_FACE, 0, 0);
            }
            Assert.Equal(2, Prefs.Instance.GetInt(Prefs.UNSEEN_NEW_CARDFACE_COUNT));
            Assert.Equal(5, Prefs.Instance.GetInt(Prefs.STORE_VERSION_CARDFACE));
            Assert.Equal(2, heard);

            // The only refresh callback of a type taken off: a reply for that type calls none.
            ThemeStore.OnRefreshComplete refresh = () => heard += 10;
            ThemeStore.Instance.RegisterRefreshCallback(T.CardFace, refresh);
            ThemeStore.Instance.UnregisterRefreshCallback(T.CardFace, refresh);
            var reply = new SimpleJSON.JSONClass();
            reply["what"] = Message.HOME_UPDATE_THEME_STORE_CARD_FACE_RESPONSE;
            reply["extra"] = Catalog(6);
            // Version 6 is newer, so heard goes to 3; a call to the removed callback would have
            // made it 13.
            ThemeStore.Instance.HandleStoreResult(reply.ToString());
            Assert.Equal(3, heard);
        }
        finally
        {
            Notification.Publisher.Instance.Unsubscribe(Prefs.UNSEEN_CARDFACE_CHANGE, subscriber);
        }
    }
}

public class StoreThumbTests
{
    [Fact]
    public void StartDownloadsEachThumbOnceAndNotifiesObservers()
    {
        World.Reset();
        string file = Path.Combine(World.Root, "thumb11.png");
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        string server;
        HttpListener http = World.Serve(c =>
        {
            // Only /t.png gets 200, so 1000012 succeeds and 1000013 gets 404; the body bytes are
            // written either way.
            c.Response.StatusCode = c.Request.Url.AbsolutePath == "/t.png" ? 200 : 404;
            c.Response.OutputStream.Write(new byte[] { 4, 5, 6 }, 0, 3);
        }, out server);
        string catalog = Catalog(1, Item("1000011", 3, 1, "file://" + file),
            Item("1000012", 3, 1, server + "t.png"), Item("1000013", 3, 1, server + "none.png"));
        Write("backdrop.json", catalog);
        var heard = new List<int>();
        Action<int> observer = heard.Add;
        ThemeThumbLoader.instance.AddObserver(observer);
        // The log line the host gets when 1000013's thumb fails; it carries the 404 status and the
        // pack id.
        string failed = "upload101 action=solitaire_background_preview entrance=404 tab=1000013";
        Func<int> failures = () => HostStandIn.Log.Count(l => l.Contains(failed));
        try
        {
            SceneBuilder.Build();
            // Downloads run on other threads, so frames are run until both observers fire and the
            // one failure is logged.
            Assert.True(Until(() => heard.Count == 2 && failures() == 1));
            Assert.Equal(new[] { 1000011, 1000012 }, heard.OrderBy(i => i));
            List<ThemeBean> beans = ThemeStore.Instance.backdropData.allList;
            ThemeBean served = beans.Find(b => b.id == 1000012);
            Assert.True(File.Exists(ThemeThumbLoader.GetCacheFullPath(served.thumbUrl)));
            Assert.Equal(new[] { true, true, false },
                new[] { 1000011, 1000012, 1000013 }.Select(id => ThemeThumbLoader.instance.CheckIfThumbHasLoad(beans.Find(b => b.id == id))));

            // A second answer fetches only the thumb that is not in the cache yet.
            AppUtils.SendHostMessage(Message.HOME_UPDATE_THEME_STORE_BACKDROP, 0, 0);
            Assert.True(Until(() => failures() == 2));
            Assert.Equal(2, heard.Count);

            Texture2D texture = null;
            bool fromCache = false;
            ThemeThumbLoader.instance.GetThumbTexture(served, T.Backdrop, (t, c) => { texture = t; fromCache = c; });
            // The texture may arrive on a later frame, so the test waits for it; the second
            // callback argument reports that it came from the cache.
            Assert.True(Until(() => texture != null));
            Assert.True(fromCache);
        }
        finally
        {
            ThemeThumbLoader.instance.RemoveObserver(observer);
            // Closing the listener ends the server thread's GetContext loop.
            http.Close();
        }
    }

    [Fact]
    public void TextureComesFromBuiltInBundleDownloadedBundleOrCachePngFirst()
    {
        World.Reset();
        ThemeThumbLoader loader = ThemeThumbLoader.instance;
        var got = new List<Tuple<Texture2D, bool>>();
        Action<Texture2D, bool> callback = (t, c) => got.Add(Tuple.Create(t, c));

        // Built-in: 1000000 holds desk.png, 1000001 only desk.jpg.
        loader.GetThumbTexture(ThemeParser.GetBean("1000000"), T.Backdrop, callback);
        loader.GetThumbTexture(ThemeParser.GetBean("1000001"), T.Backdrop, callback);
        // Built-in textures arrive before the call returns, named desk whether the pack has the
        // .png or only the .jpg, with the cache flag false.
        Assert.True(got.All(g => g.Item1 != null && g.Item1.name == "desk" && !g.Item2));

        // Downloaded bundle with both: the .png.
        string path = Bundle(3000021, "Themes/3000021/CardBack/Thumb/thumb.jpg", "Themes/3000021/CardBack/Thumb/thumb.png");
        ThemeBean downloaded = ThemeParser.GetBean("3000021");
        got.Clear();
        loader.GetThumbTexture(downloaded, T.CardBack, callback);
        // Assert.Same shows the texture is the .png asset taken from this bundle, not the .jpg
        // listed first.
        Assert.Same(AssetBundleUtils.LoadFromLocalFile(path).LoadAsset<Texture2D>("Themes/3000021/CardBack/Thumb/thumb.png"), got.Single().Item1);
        Assert.False(got.Single().Item2);

        // Cache: a file an earlier launch left under the URL's MD5; nothing at all: no callback.
        ThemeBean cached = ThemeParser.GetBean("3000022");
        cached.thumbUrl = "http://127.0.0.1:1/cached.png";
        File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, "BBAD54D6DB329FCE22D5EE6D84165B50"), new byte[] { 1 });
        ThemeBean missing = ThemeParser.GetBean("3000023");
        missing.thumbUrl = "http://127.0.0.1:1/missing.png";
        got.Clear();
        // missing has no cache file, so only cached's callback arrives; got.Single checks that
        // exactly one came back.
        loader.GetThumbTexture(missing, T.CardBack, callback);
        loader.GetThumbTexture(cached, T.CardBack, callback);
        Assert.True(Until(() => got.Count > 0));
        Assert.True(got.Single().Item1 != null && got.Single().Item2);

        // true for a jpg-only built-in pack, a bundle and a cache file; false only when no thumb
        // exists anywhere.
        Assert.Equal(new[] { true, true, true, false }, new[] { ThemeParser.GetBean("1000001"), downloaded, cached, missing }
            .Select(loader.CheckIfThumbHasLoad));
    }
}
