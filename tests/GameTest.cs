/*
 * Gives each test a freshly started game, plus helpers that advance frames, load scenes, run
 * ApiHandler coroutines and cut the server connection for a single action.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vellerel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh as the example does: no saved prefs, the managers, then a scene.
public abstract class GameTest
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(Path.GetTempPath(), "game-tests-prefs.json"));
        // Clearing the Facebook token makes a Facebook login start without one, unless a test sets
        // it.
        Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", null);
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Host.Start();
        // Hides up to five notifications that are queued at startup, so each test starts with none
        // showing.
        for (int i = 0; i < 5; i++) NotificationManager.Instance.HideNotification();
    }

    protected static void Frames(int n = 1)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Frames();
    }

    protected static void Go(IEnumerator routine)
    {
        Singleton<ApiHandler>.Instance.StartCoroutine(routine);
        // Three frames give the coroutine time to send its request and handle the reply.
        Frames(3);
    }

    protected static void Offline(Action action)
    {
        string server = Environment.GetEnvironmentVariable("STUB_SERVER");
        // Port 1 on the loopback address makes each request fail to connect, and the finally block
        // restores the previous value even if the action throws.
        Environment.SetEnvironmentVariable("STUB_SERVER", "http://127.0.0.1:1");
        try { action(); }
        finally { Environment.SetEnvironmentVariable("STUB_SERVER", server); }
    }

    // Registers a new user on the server stand-in and logs in as that user.
    protected static string LogIn(string referral = null)
    {
        // A random ten-character suffix keeps every registration unique on a server shared across
        // tests.
        string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
        Go(ApiHandler.Register(name, name + "@mail.example", "secret1", referral, () => { }, e => throw new Exception(e.ToString())));
        Go(ApiHandler.Login(name, "secret1", () => { }, e => throw new Exception(e.ToString())));
        return name;
    }
}
