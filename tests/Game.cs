/*
 * Shared setup for all test classes. Start points the host at a fresh temporary data folder and
 * fixes the screen at 1136×640. It also releases the settings singleton, opens a new GameSession
 * and logs Facebook out before calling Restart. Restart resets the host and clears the cached
 * player, so a later restart on the same folder has to read the saved data. Because all of this is
 * static state, the assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Alpha;
using Alpha.Bindings;
using FacebookGraph;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the tests do as the host: start the game anew, show a finished session's results, seed
// the Graph API stand-in, and look at what is on screen.
internal static class Game
{
    public static void Start()
    {
        // A new GUID gives every test its own folder, so saves from one test never reach another.
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        // Rain margins, curtain positions and the shared picture's width in other tests are worked
        // out from these numbers.
        Screen.width = 1136;
        Screen.height = 640;
        AssemblySettings.ReleaseInstance();
        GameSession.Current = new GameSession();
        FB.Logout();
        Restart();
    }

    // A new start on the same data folder.
    public static void Restart()
    {
        Host.Reset();
        // Clearing the private static _realPlayer drops the cached player. The tests that call
        // Restart then expect the values saved before it to come back.
        typeof(Player).GetField("_realPlayer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public static void StopFlurry()
    {
        // Clearing _inited makes the next Init act as the first one; Enabled is switched back on
        // in case a test turned it off.
        typeof(Flurry).GetField("_inited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Flurry.Enabled = true;
    }

    public static void StartFlurry()
    {
        StopFlurry();
        Flurry.Init("app-1");
    }

    /// <summary>
    /// The turns, marks and money are placed on the session and player before the result screen is
    /// created, because Load(-1) records them.
    /// </summary>
    public static ResultControl ShowResults(int turns, int money, params string[] marks)
    {
        GameSession.Current.Turns = turns;
        GameSession.Current.Marks.AddRange(marks);
        Player.RealPlayer.MoneySpend = money;
        ResultControl screen = new GameObject("Result").AddComponent<ResultControl>();
        screen.Load(-1);
        return screen;
    }

    /// <summary>
    /// Ann (id 1) is the signed-in user, with Bob and Cid as friends. Dan is no friend but has the
    /// top score, 500, which lets tests see that non-friends are filtered out. Cid and Dan have no
    /// picture. Pointing GraphApiUrl at the server sends every request there.
    /// </summary>
    public static GraphServer Graph()
    {
        string app = AssemblySettings.Instance.Facebook_AppID;
        GraphServer graph = new GraphServer(app, "1");
        graph.AddUser("1", "Ann", new Texture2D(75, 75).EncodeToPNG());
        graph.AddUser("2", "Bob", new Texture2D(75, 75).EncodeToPNG());
        graph.AddUser("3", "Cid", null);
        graph.AddUser("4", "Dan", null);
        graph.AddFriends("1", "2");
        graph.AddFriends("1", "3");
        graph.SetScore(app, "2", 50);
        graph.SetScore(app, "1", 30);
        graph.SetScore(app, "3", 10);
        graph.SetScore(app, "4", 500);
        UnityFacebook.GraphApiUrl = graph.Url;
        return graph;
    }

    public static UnityFacebook SignIn()
    {
        UnityFacebook facebook = UnityFacebook.Instance;
        facebook.Init(AssemblySettings.Instance.Facebook_AppID, "public_profile,user_friends,publish_actions");
        facebook.Login();
        return facebook;
    }

    /// <summary>
    /// Returns the first object of that type with the exact name, or null when none matches.
    /// </summary>
    public static T Find<T>(string name) where T : UnityEngine.Object
    {
        foreach (T found in UnityEngine.Object.FindObjectsOfType<T>())
        {
            if (found.name == name)
                return found;
        }
        return null;
    }

    public static void Click(string name)
    {
        Host.Click(Find<KButton>(name).gameObject);
    }

    /// <summary>
    /// Inactive text meshes are skipped, so only the text actually on screen is returned.
    /// </summary>
    public static List<string> Texts()
    {
        List<string> texts = new List<string>();
        foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
        {
            if (text.gameObject.activeInHierarchy)
                texts.Add(text.text);
        }
        return texts;
    }

    /// <summary>
    /// Counts log lines that contain the text anywhere, so a short fragment can match several kinds
    /// of line.
    /// </summary>
    public static int Logged(string text)
    {
        return Host.Log.FindAll(line => line.Contains(text)).Count;
    }
}
