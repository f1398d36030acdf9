/*
 * Checks start-up wiring and lifecycle handling. After one host step, an AppDelegate starts the
 * analytics session, sets the Facebook app id, enables video and initialises the store from
 * AssemblySettings values. Other tests read settings from the resource, map screen sizes to a
 * device family, and save player data on pause and quit.
 */
using System;
using System.IO;
using Alpha;
using Alpha.Bindings;
using Alpha.Bindings.InAppPurchase;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartSetsTheNamedServicesGoing()
    {
        Game.Start();
        // The running session is stopped first, so the "session started" log line checked below
        // comes from the AppDelegate's own start.
        Game.StopFlurry();
        new GameObject("AppDelegate").AddComponent<AppDelegate>();
        Host.Step(1);
        AssemblySettings settings = AssemblySettings.Instance;
        // No "Assembly is not assigned" line may be logged during that step.
        Assert.Equal(0, Game.Logged("Assembly is not assigned"));
        Assert.Contains(string.Format("Flurry: session started for {0}", settings.FlurryAppID), Host.Log);
        Assert.Equal(settings.Facebook_AppID, UnityFacebook.Instance.FbAppId);
        Assert.True(Fyber.Instance.VideoEnabled);
        Assert.True(InAppPurchase.Instance.IsInited);
        Assert.Equal(settings.AndroidAppPublicKey, InAppPurchase.AndroidAppPublicKey);
    }

    [Fact]
    public void TheSettingsComeFromTheResource()
    {
        Game.Start();
        AssemblySettings settings = AssemblySettings.Instance;
        Assert.Equal("com.example.ruler.free.gc.achv.Performer", settings.GetAchievementId("Performer"));
        Assert.Equal("com.example.ruler.free.gc.lb.turns", settings.LeaderboardID_Turns);
        Assert.Equal("com.example.ruler.free.iap.advisor", settings.IAP_Advisor.ProductId);
        Assert.Equal("com.example.ruler.free.iap.money2", settings.IAP_Money.ProductId);
        Assert.Equal("com.example.ruler.free", settings.ITunes_AppID);
        // Clearing IsFree switches the app id to the form without ".free".
        settings.IsFree = false;
        Assert.Equal("com.example.ruler", settings.ITunes_AppID);
        Assert.False(settings.CheatMode);
    }

    /// <summary>
    /// Each row pairs a screen size with its expected family. Portrait and landscape of one size
    /// give the same family, and a size matching no row gives Unknown.
    /// </summary>
    [Theory]
    [InlineData(1280, 720, DeviceFamily.HdReady)]
    [InlineData(720, 1280, DeviceFamily.HdReady)]
    [InlineData(1280, 800, DeviceFamily.iPhone5)]
    [InlineData(1136, 640, DeviceFamily.iPhone5)]
    [InlineData(1080, 1920, DeviceFamily.FullHd)]
    [InlineData(2048, 1536, DeviceFamily.iPhone4)]
    [InlineData(960, 640, DeviceFamily.iPhone4)]
    [InlineData(1334, 750, DeviceFamily.iPhone6)]
    [InlineData(800, 480, DeviceFamily.iPhone6)]
    [InlineData(1000, 700, DeviceFamily.Unknown)]
    public void DeviceFamilyFollowsTheScreen(int width, int height, DeviceFamily family)
    {
        Game.Start();
        Screen.width = width;
        Screen.height = height;
        Assert.Equal(family, AssemblySettings.DeviceFamily);
    }

    [Fact]
    public void PauseResumeAndQuitReachTheHandlers()
    {
        Game.Start();
        AppDelegate app = new GameObject("AppDelegate").AddComponent<AppDelegate>();
        Host.Step(1);
        // Pausing must mark the app inactive and write Player.json. The quest value must then read
        // 27, where the -1 default would mean the key is absent.
        string saved = Path.Combine(Application.persistentDataPath, "Player.json");
        Host.Pause(true);
        Assert.False(app.IsActive);
        Assert.True(File.Exists(saved));
        Assert.Equal(27, Player.RealPlayer.DataRoot.GetInt32("Quest.CurrentQuest", -1));
        Host.Pause(false);
        Assert.True(app.IsActive);
        // The saved file is deleted before quitting, so its return proves that quitting writes it
        // again.
        File.Delete(saved);
        Host.Quit();
        Assert.True(File.Exists(saved));
    }
}
