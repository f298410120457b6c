// The activity config from the cache or the host, the bundle's MD5 check and download, the
// ready event, the valid window, the prechecks, the prefab loads, the chest coin times and the path guard.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ActivityConfigTests : IDisposable
{
    // The stand-in bundle lists its assets; the config's summary prefab is not among them.
    const string BundleText = "Activity/GameMenu\nActivity/ChestOnWin\n";
    static readonly DateTime Today = DateTime.Today;

    int mReady;
    string mHostConfig;
    readonly Activity.OnReady mOnReady;

    // Activity's event is static: each test listens only while it runs.
    public ActivityConfigTests() { mOnReady = () => mReady++; Activity.onReadyEvent += mOnReady; }
    public void Dispose() { Activity.onReadyEvent -= mOnReady; }

    static string Dir { get { return Path.Combine(Application.persistentDataPath, "RemoteConfigs", "activity"); } }
    static string Bundle { get { return Path.Combine(Dir, "activity.bundle"); } }

    static string Cached()
    {
        string path = Path.Combine(Dir, "activity");
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    static bool HostAsked() { return HostStandIn.Log.Exists(l => l.Contains("RemoteConfigHelper.OnConfigRetrieveSuccess")); }

    // Frames, with a tiny real sleep each so the ThreadPool workers get to run.
    static bool Until(Func<bool> condition) { return World.RunUntil(() => { Thread.Sleep(1); return condition(); }, 60); }

    static string Config(string url, DateTime since, DateTime until)
    {
        string md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(BundleText))).ToLowerInvariant();
        return "{\"valid_since\":\"" + since.ToString("s") + "\",\"valid_until\":\"" + until.ToString("s") + "\","
            + "\"asset_bundle\":{\"file_name\":\"activity.bundle\",\"url\":\"" + url + "\",\"md5\":\"" + md5 + "\"},"
            + "\"game_menu\":{\"prefab_name\":\"Activity/GameMenu\",\"precheck\":{\"min_version_code\":320,"
            + "\"max_version_code\":320,\"in_valid_time\":true}},\"summary\":{\"prefab_name\":\"Activity/Summary\"},"
            + "\"video_chest_on_win\":{\"prefab_name\":\"Activity/ChestOnWin\",\"coin_times\":2.5,"
            + "\"precheck\":{\"min_version_code\":321}}}";
    }

    void Host(string config)
    {
        mHostConfig = config;
        File.WriteAllText(Path.Combine(World.RemoteConfigDir, "activity.json"), config);
    }

    // A bundle file to download, outside the folders World.Reset empties.
    static string SourceUrl()
    {
        string path = Path.Combine(World.Root, "served", "activity.bundle");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, BundleText);
        return "file://" + path;
    }

    // The start as the example runs it, until the activity is ready and a config the host sent is cached.
    void StartUntilReady()
    {
        SceneBuilder.Build();
        Assert.True(Until(() => mReady == 1 && (!HostAsked() || Cached() == mHostConfig)));
    }

    [Fact]
    public void StartFetchesTheConfigFromTheHostDownloadsTheBundleAndGetsReady()
    {
        World.Reset();
        DateTime since = new DateTime(2020, 1, 2, 3, 4, 5), until = Today.AddDays(9);
        Host(Config(SourceUrl(), since, until));
        StartUntilReady();
        Assert.True(Activity.isReady);
        Assert.True(HostAsked());
        Assert.Equal(mHostConfig, Cached());
        Assert.Equal(since, Activity.validSince);
        Assert.Equal(until, Activity.validUntil);
        Assert.Equal(BundleText, File.ReadAllText(Bundle));
    }

    [Theory]
    [InlineData(5, false)]
    [InlineData(7, true)]
    public void CachedConfigIsUsedUntilItIsSixHoursOld(int ageHours, bool hostAsked)
    {
        World.Reset();
        string url = SourceUrl();
        Host(Config(url, Today, Today.AddDays(3)));
        Directory.CreateDirectory(Dir);
        string cache = Path.Combine(Dir, "activity");
        File.WriteAllText(cache, Config(url, Today, Today.AddDays(2)));
        File.SetLastWriteTime(cache, DateTime.Now.AddHours(-ageHours));
        StartUntilReady();
        Assert.Equal(hostAsked, HostAsked());
        Assert.Equal(Today.AddDays(hostAsked ? 3 : 2), Activity.validUntil);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BundleIsDownloadedOnlyWhenItsMd5DiffersFromTheConfig(bool matching)
    {
        World.Reset();
        Directory.CreateDirectory(Dir);
        File.WriteAllText(Bundle, matching ? BundleText : "stale");
        // A matching bundle's url names no file: downloading it would fail for ever and never get ready.
        string url = matching ? "file://" + Path.Combine(World.Root, "no-such-file") : SourceUrl();
        Host(Config(url, Today, Today.AddDays(1)));
        StartUntilReady();
        Assert.Equal(BundleText, File.ReadAllText(Bundle));
    }

    [Fact]
    public void FailedDownloadIsRetriedUntilItSucceeds()
    {
        World.Reset();
        int requests = 0;
        string prefix;
        HttpListener server = World.Serve(context => {
            // The first request fails (404); later ones get the bundle.
            bool ok = Interlocked.Increment(ref requests) > 1;
            context.Response.StatusCode = ok ? 200 : 404;
            if (ok) context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(BundleText));
        }, out prefix);
        try {
            Host(Config(prefix + "activity.bundle", Today, Today.AddDays(1)));
            StartUntilReady();
            Assert.Equal(2, requests);
            Assert.Equal(BundleText, File.ReadAllText(Bundle));
        } finally {
            server.Close();
        }
    }

    [Fact]
    public void AFailureIsReportedAlsoWhenAnEarlierFileIsWrittenLast()
    {
        World.Reset();
        RemoteConfigHelper helper = RemoteConfigHelper.Instance;
        Directory.CreateDirectory(Dir);
        // A pipe: writing the first file waits until the test reads it, after the second has failed.
        // The waiting write holds a pool thread; the second read needs another one at once.
        ThreadPool.SetMinThreads(8, 8);
        string first = Path.Combine(Dir, "first");
        Process.Start("mkfifo", first).WaitForExit();
        int[] failed = null;
        helper.DownloadFilesAsync("activity", new[] { "first", "second" },
            new[] { SourceUrl(), "file://" + Path.Combine(World.Root, "no-such-file") }, f => failed = f);
        World.RunUntil(() => { Thread.Sleep(1); return false; }, 0.5f);
        Assert.Null(failed);
        Assert.Equal(BundleText, File.ReadAllText(first));
        Assert.True(Until(() => failed != null));
        Assert.Equal(new[] { 1 }, failed);
    }

    [Theory]
    [InlineData(-1, 1, true)]
    [InlineData(-3, -1, false)]
    [InlineData(1, 3, false)]
    public void ActivityAnswersFromTheConfigAndTheBundle(int sinceDays, int untilDays, bool inWindow)
    {
        World.Reset();
        Directory.CreateDirectory(Dir);
        File.WriteAllText(Bundle, BundleText);
        Host(Config("file:///no-such-file", Today.AddDays(sinceDays), Today.AddDays(untilDays)));
        StartUntilReady();
        Assert.Equal(inWindow, Activity.isInValidTime);
        Assert.Equal(inWindow, Activity.PrecheckGameMenu()); // versions 320..320 pass; in_valid_time follows the window
        Assert.False(Activity.PrecheckChestOnWin()); // min_version_code 321 > 320
        Assert.Equal("GameMenu", Activity.LoadGameMenuAsset().name);
        Assert.Equal("ChestOnWin", Activity.LoadChestOnWinAsset().name);
        Assert.Null(Activity.LoadSummaryAsset());
        Assert.Equal(2.5f, Activity.chestOnWinCoinTimes);
    }

    [Theory]
    [InlineData(null, true)]
    [InlineData("{}", true)]
    [InlineData("{\"in_valid_time\":false}", true)]
    [InlineData("{\"min_version_code\":320,\"max_version_code\":320}", true)]
    [InlineData("{\"max_version_code\":319}", false)]
    [InlineData("{\"min_version_code\":300,\"unknown\":1}", false)]
    public void PrecheckerRules(string precheck, bool passes)
    {
        Assert.Equal(passes, Prechecker.RunCheck(precheck == null ? null : JSON.Parse(precheck).AsObject));
    }

    [Theory]
    [InlineData("activity", "../activity.bundle")]
    [InlineData("activity", "..")]
    [InlineData("activity", "/tmp/activity.bundle")]
    [InlineData("../activity", "activity")]
    public void NamesOutsideTheirFolderAreRefused(string configName, string fileName)
    {
        World.Reset();
        var handler = MainThreadHandler.Instance;
        var helper = RemoteConfigHelper.Instance; // its Awake sets the data path and asks the (empty) host
        Assert.True(Until(() => HostStandIn.Log.Count > 0));
        Assert.Throws<ArgumentException>(() => RemoteConfigHelper.GetFilesPersistentPath(configName, fileName));
    }
}
