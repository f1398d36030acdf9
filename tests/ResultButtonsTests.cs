/*
 * Checks the buttons of the result screen after a finished session. Menu may ask unrated players
 * to rate, and the free version offers the full game and then a video. Again starts a new game,
 * and Facebook shares a screenshot. Back acts like Menu, and the back key goes to the last
 * registered catcher. Scene changes take effect only after the curtain transition, so tests run
 * time before checking the loaded level.
 */
using System;
using Alpha;
using Alpha.Bindings;
using FacebookGraph;
using UnityEngine;
using Xunit;

public class ResultButtonsTests
{
    /// <summary>
    /// Settle shows a 37-turn, 120-money session and then runs three seconds, so that the buttons
    /// are clickable when the test starts.
    /// </summary>
    private static void Settle(bool rated, bool free)
    {
        Game.Start();
        Game.StartFlurry();
        Player.RealPlayer.IsApplicationRated = rated;
        AssemblySettings.Instance.IsFree = free;
        Game.ShowResults(37, 120, "Remark.Army");
        Host.Run(3);
    }

    [Fact]
    public void MenuAsksUnratedPlayersToRateThenGoesToTheMenu()
    {
        Settle(false, false);
        Game.Click("MenuButton");
        Game.Click("LaterButton");
        // BuyButton exists only in the free version, and this run is paid.
        Assert.Null(Game.Find<KButton>("BuyButton"));
        Host.Step(2);
        // The second AudioSource on the sound manager plays music; the first, used below, plays
        // effects.
        AudioSource music = SoundManager.Instance.gameObject.GetComponents<AudioSource>()[1];
        Assert.Equal("Dictator_menu_theme_loud", music.clip.name);
        Assert.True(music.isPlaying);
        // -568 is minus half the 1136 screen width. While the curtain is still moving, touch must
        // be off.
        Assert.True(Game.Find<RectMesh>("Curtain").transform.position.x > -568);
        Assert.False(SceneController.Instance.TouchEnabled);
        Host.Run(1);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void RatingOpensTheReviewPageOnce()
    {
        Settle(false, false);
        Game.Click("MenuButton");
        Game.Click("RateButton");
        Assert.Contains("Application.OpenURL market://details?id=com.example.ruler", Host.Log);
        Assert.True(Player.RealPlayer.IsApplicationRated);
        Host.Run(1);

        Game.ShowResults(5, 0);
        Host.Run(3);
        Game.Click("MenuButton");
        // Once rated, Menu goes straight to the menu with no rate prompt, so the level loads twice
        // in all.
        Assert.Null(Game.Find<KButton>("RateButton"));
        Host.Run(1);
        Assert.Equal(2, Game.Logged("Loaded level MainMenu"));
    }

    [Fact]
    public void TheFreeVersionOffersTheFullOneThenAVideo()
    {
        Settle(true, true);
        Fyber.Instance.Init("app", "token");
        Fyber.Instance.VideoEnabled = true;
        Game.Click("MenuButton");
        Game.Click("BuyButton");
        Assert.Contains("Application.OpenURL market://details?id=com.example.ruler", Host.Log);
        Host.Step(1);
        // The curtain is gone one frame after Buy, yet the main menu still loads after a second.
        Assert.Null(Game.Find<RectMesh>("Curtain"));
        Host.Run(1);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void AgainStartsANewGame()
    {
        Settle(true, false);
        Game.Click("AgainButton");
        QuestManager quests = QuestManager.Instance;
        AudioSource sfx = SoundManager.Instance.gameObject.GetComponents<AudioSource>()[0];
        Assert.Equal("ui_click_play", sfx.clip.name);
        Assert.Equal(0, GameSession.Current.Turns);
        Assert.Equal(0, Player.RealPlayer.MoneySpend);
        // 568 + 1136 - 1 puts the curtain just past the right edge at the start of its move.
        Assert.True(Game.Find<RectMesh>("Curtain").transform.position.x > 568 + 1136 - 1);
        Host.Run(1);
        // The quest display must be fully opaque, to three decimal places.
        Assert.Equal(1, QuestControl.Instance.GetComponent<Renderer>().material.color.a, 3);
        Assert.Equal("Gameplay", Application.loadedLevelName);
        // The new game keeps the same QuestManager and creates one new quest.
        Assert.Same(quests, QuestManager.Instance);
        Assert.Equal(1, Game.Logged("Creating new quest..."));
        Assert.True(SceneController.Instance.TouchEnabled);
    }

    [Fact]
    public void SharePostsTheScreenshotToFacebook()
    {
        Settle(true, false);
        using (GraphServer graph = Game.Graph())
        {
            UnityFacebook.Instance.Init(AssemblySettings.Instance.Facebook_AppID, "public_profile,publish_actions");
            SocialButton share = Game.Find<SocialButton>("Facebook");
            Game.Click("Facebook");
            // The button waits while the post is in flight, then returns to Normal once the photo
            // has arrived.
            Assert.True(share.Waiting);
            Assert.True(Host.Until(() => graph.Photos("1").Length > 0, 5));
            GraphServer.Photo photo = graph.Photos("1")[0];
            // The message carries the 37 turns from Settle.
            Assert.Equal("I held power for 37 turns\nhttp://www.ixlaria.example", photo.Message);
            Texture2D picture = new Texture2D(0, 0);
            Assert.True(picture.LoadImage(photo.Image));
            // The posted picture is 1136 - 4 pixels wide.
            Assert.Equal(1136 - 4, picture.width);
            Assert.False(share.Waiting);
            Assert.Equal(KButton.KButtonState.Normal, share.State);
        }
    }

    [Fact]
    public void BackDoesWhatMenuDoesAndAClosingScreenTakesNoClicks()
    {
        Settle(true, false);
        Host.PressKey(KeyCode.Escape);
        Game.Click("MenuButton");
        Game.Click("AgainButton");
        // The Escape key already closes the screen, so the later clicks must not log the close
        // again.
        Assert.Equal(0, Game.Logged("GameResult_Close"));
        Host.Run(1);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    /// <summary>
    /// Each read of OnBackButtonPressed returns a new delegate that counts its calls into Calls.
    /// </summary>
    private class Catcher : IBackCatcher
    {
        public int Calls;

        public Action OnBackButtonPressed
        {
            get { return () => Calls++; }
        }
    }

    [Fact]
    public void TheBackKeyReachesTheLastCatcherOnly()
    {
        Game.Start();
        Catcher first = new Catcher();
        Catcher last = new Catcher();
        BackButtonHelper.Instance.Add(first);
        BackButtonHelper.Instance.Add(last);
        // Only the last catcher added answers. After it is freed, the next key press reaches the
        // first one.
        Host.PressKey(KeyCode.Escape);
        Assert.Equal(0, first.Calls);
        Assert.Equal(1, last.Calls);
        BackButtonHelper.Instance.Free(last);
        Host.PressKey(KeyCode.Escape);
        Assert.Equal(1, first.Calls);
    }
}
