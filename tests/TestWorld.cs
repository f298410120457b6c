// Shared set-up for the tests: one data folder a run, a clean engine, host and prefs before each
// test, and the scene as the example builds it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public static string RemoteConfigDir { get { return Path.Combine(Root, "host", "remote-config"); } }
    public static string StoreDir { get { return Path.Combine(Root, "host", "store"); } }

    /// <summary>A clean engine, host, prefs and data folders (the run's own).</summary>
    public static void Reset()
    {
        EngineLoop.DataRoot = Root;
        EngineLoop.Reset();
        HostStandIn.Reset();
        BannerManager.Reset();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        foreach (string dir in new[] { Application.persistentDataPath, Application.temporaryCachePath, RemoteConfigDir, StoreDir })
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
        }
        HostStandIn.RemoteConfigDir = RemoteConfigDir;
        HostStandIn.StoreDir = StoreDir;
    }

    /// <summary>The start as the example runs it, until the deal is over.</summary>
    public static Scene Start(int drawCount = 1, int deckTraverseLimit = -1)
    {
        Reset();
        Scene scene = SceneBuilder.Build(drawCount, deckTraverseLimit);
        Assert.True(RunUntil(() => scene.gameView.currentState == GameView.State.Running, 30));
        return scene;
    }

    /// <summary>Runs frames of 1/60 s until the condition holds or the time is up; tells which.</summary>
    public static bool RunUntil(Func<bool> condition, float maxSeconds = 10)
    {
        for (float t = 0; t < maxSeconds; t += 1 / 60f)
        {
            if (condition()) return true;
            EngineLoop.RunFrame(1 / 60f);
        }
        return condition();
    }

    public static void Run(float seconds)
    {
        EngineLoop.RunFor(seconds);
    }

    /// <summary>An HTTP server on a free local port that answers each request on its own thread; Close it after.</summary>
    public static HttpListener Serve(Action<HttpListenerContext> answer, out string prefix)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(prefix);
        server.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    answer(context);
                    context.Response.Close();
                }
            }
            catch { }  // closed
        }) { IsBackground = true }.Start();
        return server;
    }
}
