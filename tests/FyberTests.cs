/*
 * Checks the Fyber ad singleton. A video or interstitial is loaded on request or by autoload, then
 * shown. Every waiting caller gets exactly one AdAsyncResult, and a second Fyber component is
 * refused. Host.Step and Host.Run advance frames and time so that loads can complete.
 */
using System;
using Alpha.Bindings;
using UnityEngine;
using Xunit;

public class FyberTests
{
    /// <summary>
    /// Each test starts from a fresh game and an initialised singleton. Video and interstitial stay
    /// disabled until a test turns them on.
    /// </summary>
    private static Fyber Started()
    {
        Game.Start();
        Fyber fyber = Fyber.Instance;
        fyber.Init("app", "token");
        return fyber;
    }

    [Fact]
    public void AVideoPlaysToTheEnd()
    {
        Fyber fyber = Started();
        fyber.VideoEnabled = true;
        Fyber.AdAsyncResult result = Fyber.AdAsyncResult.Unknown;
        fyber.ShowVideo((answer, message) => result = answer);
        // Unknown is never a real answer, so any callback at all ends the wait.
        Assert.True(Host.Until(() => result != Fyber.AdAsyncResult.Unknown, 1));
        Assert.Equal(Fyber.AdAsyncResult.Done, result);
        // Showing must not add a second Fyber, and a GameObject named FyberWrapper must carry the
        // SponsorPay behaviour.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Fyber>());
        Assert.NotNull(Game.Find<SponsorPayPluginMonoBehaviour>("FyberWrapper"));
    }

    [Fact]
    public void AVideoIsThereBetweenTheOfferAndTheShow()
    {
        Fyber fyber = Started();
        fyber.VideoEnabled = true;
        fyber.LoadVideo();
        // A loaded video is not available in the same frame; it appears after one step and is used
        // up by the show.
        Assert.False(fyber.HasVideo);
        Host.Step(1);
        Assert.True(fyber.HasVideo);
        fyber.ShowVideo();
        Assert.False(fyber.HasVideo);
    }

    [Fact]
    public void CallersWaitingOnOneLoadAreEachAnsweredOnce()
    {
        Fyber fyber = Started();
        fyber.InterstitialEnabled = true;
        int first = 0;
        int second = 0;
        // Done adds 1 and any other answer adds 100, so a total of exactly 1 means one Done and
        // nothing else. A repeated callback would give 2, and an error would give 100 or more.
        fyber.ShowInterstitial((answer, message) => first += answer == Fyber.AdAsyncResult.Done ? 1 : 100);
        fyber.ShowInterstitial((answer, message) => second += answer == Fyber.AdAsyncResult.Done ? 1 : 100);
        Host.Step(10);
        Assert.Equal(1, first);
        Assert.Equal(1, second);
    }

    [Fact]
    public void ADisabledInterstitialAnswersAtOnce()
    {
        Fyber fyber = Started();
        Fyber.AdAsyncResult result = Fyber.AdAsyncResult.Unknown;
        fyber.ShowInterstitial((answer, message) => result = answer);
        // Interstitials were never enabled here, and the answer must arrive during the call, with
        // no frame stepped.
        Assert.Equal(Fyber.AdAsyncResult.Disabled, result);
    }

    [Fact]
    public void AutoloadFiresAboutThreeSecondsAfterEnabling()
    {
        Fyber fyber = Started();
        fyber.AutoloadInterstitial = true;
        fyber.InterstitialEnabled = true;
        // Running 2.9 s and then 0.2 s brackets the three-second delay from both sides.
        Host.Run(2.9f);
        Assert.False(fyber.HasInterstitial);
        Host.Run(0.2f);
        Assert.True(fyber.HasInterstitial);
    }

    [Fact]
    public void ANativeExceptionAnswersEveryCallerWithError()
    {
        Game.Start();
        Fyber fyber = Fyber.Instance;
        // With null app id and token, both pending callers are expected to receive Error.
        fyber.Init(null, null);
        fyber.VideoEnabled = true;
        fyber.InterstitialEnabled = true;
        Fyber.AdAsyncResult video = Fyber.AdAsyncResult.Unknown;
        Fyber.AdAsyncResult interstitial = Fyber.AdAsyncResult.Unknown;
        fyber.ShowVideo((answer, message) => video = answer);
        fyber.ShowInterstitial((answer, message) => interstitial = answer);
        Host.Step(2);
        Assert.Equal(Fyber.AdAsyncResult.Error, video);
        Assert.Equal(Fyber.AdAsyncResult.Error, interstitial);
    }

    [Fact]
    public void ASecondFyberIsRefused()
    {
        Fyber fyber = Started();
        // The check uses == rather than Assert.Null, so the equality operator defined for
        // UnityEngine.Object decides; the refused component is expected to compare equal to null.
        Assert.True(new GameObject("Another").AddComponent<Fyber>() == null);
        // The text is matched exactly as the singleton logs it, spelling included.
        Assert.Equal(1, Game.Logged("You're try to make new instance of singleton object"));
        Assert.Same(fyber, Fyber.Instance);
    }
}
