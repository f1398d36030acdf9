/*
 * Drives the results screen and the pieces it builds on through the test host. Each test shows
 * results for a turn count and money figure, advances time with Host.Run, then reads back
 * positions, colours, texts and session state. Other tests check the stack panel layout, eased
 * action sequences, numeral form choice and the text mesh action target on their own. Every test
 * begins with Game.Start, so session and scene state start fresh each time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Alpha;
using FacebookGraph;
using UnityEngine;
using Xunit;

public class ResultScreenTests
{
    [Fact]
    public void LoadBuildsTheScreenAndAnimatesItIn()
    {
        Game.Start();
        // Touch is switched off first, so the later assert proves that the screen's intro turns it
        // back on.
        SceneController.Instance.TouchEnabled = false;
        ResultControl screen = Game.ShowResults(37, 120, "Remark.Army", "Remark.Plot");
        RectMesh backing = Game.Find<RectMesh>("Back");
        KText share = Game.Find<KText>("ShareTitle");
        // Before any time passes, the backing is fully transparent and the share title has zero
        // horizontal scale. Both must reach 1 after three seconds of Host.Run.
        Assert.Equal(0, backing.Color.a);
        // The backing sits 0.1 behind the remarks, further from the camera
        Assert.Equal(Game.Find<TextTile>("Element0").transform.position.z + 0.1f, backing.transform.position.z, 3);
        Assert.Equal(0, share.transform.localScale.x);
        // A click on the menu button before the intro has run must not open the rate dialog.
        Game.Click("MenuButton");
        Assert.Null(Game.Find<RateItDialog>("RateItDialog"));

        Host.Run(3);
        Assert.Equal(1, backing.Color.a, 3);
        Assert.Equal(1, share.transform.localScale.x, 3);
        Assert.True(SceneController.Instance.TouchEnabled);
        List<string> texts = Game.Texts();
        foreach (string text in new string[] { "The end of your rule", "Turns", "37", "Money spent", "120", "The army turned against you.",
            "A plot you did not see brought you down.", "Share your result", "Menu", "Again", "Share" })
            Assert.Contains(text, texts);

        ResultStatus header = Game.Find<ResultStatus>("Header");
        // The header's private ICONS array is read by reflection, so the shown portrait's sprite
        // path can be mapped back to the index stored in the session's "Icon" value.
        string[] icons = (string[])typeof(ResultStatus).GetField("ICONS", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(header);
        KSprite portrait = Game.Find<RectIcon>("Status").GetComponentInChildren<KSprite>();
        Assert.Equal(Array.IndexOf(icons, portrait.SpritePath), GameSession.Current.State.Values["Icon"].Value);
        Assert.Equal(GameState.State.Result, GameSession.Current.State.Type);

        // No Facebook leader: the crown rises over the player's own portrait
        KSprite crown = Game.Find<KSprite>("Crown");
        Assert.True(crown.GetComponent<Renderer>().enabled);
        // With no leader, the crown sits at the portrait's x and 60 units above its y.
        Assert.Equal(portrait.transform.position.x, crown.transform.position.x, 3);
        Assert.Equal(portrait.transform.position.y + 60, crown.transform.position.y, 3);

        StackPanel panel = screen.GetComponent<StackPanel>();
        // The screen's own stack panel holds four children. The remark panel holds two, one for
        // each remark key passed to ShowResults.
        Assert.Equal(4, panel.ChildsCount);
        Assert.Equal(2, Game.Find<StackPanel>("Elements").ChildsCount);
    }

    [Fact]
    public void AGivenIndexShowsThatPortrait()
    {
        Game.Start();
        GameSession.Current.Turns = 5;
        // Load(3) is called directly, so the portrait at index 3 is shown and 3 is recorded as the
        // session's "Icon" value.
        new GameObject("Result").AddComponent<ResultControl>().Load(3);
        Assert.Equal("Cheushesku", Game.Find<RectIcon>("Status").GetComponentInChildren<KSprite>().SpritePath);
        Assert.Equal(3, GameSession.Current.State.Values["Icon"].Value);
    }

    [Fact]
    public void TheCrownGoesOnTheLeadersPhoto()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            UnityFacebook facebook = Game.SignIn();
            facebook.UpdateSelfUserData();
            facebook.UpdateLeaderUserData();
            // Waits up to five seconds for the self and leader requests to be answered by the
            // graph server before showing results.
            Assert.True(Host.Until(() => facebook.Leader != null && facebook.Leader.Picture != null && facebook.User != null, 5));
            Game.ShowResults(20, 10);
            Host.Run(3);
            FriendControl friend = Game.Find<FriendControl>("Friend");
            // The text "50" must appear, and the crown must line up with the friend control's
            // crown position rather than the player's portrait.
            Assert.Contains("50", Game.Texts());
            Assert.Equal(friend.GetCrownPosition().x, Game.Find<KSprite>("Crown").transform.position.x, 3);
        }
    }

    [Fact]
    public void ASignedInPlayerNotYetLoadedGetsTheWholeScreen()
    {
        Game.Start();
        using (GraphServer graph = Game.Graph())
        {
            Game.SignIn();
            // ShowResults runs right after sign-in, before any profile data has loaded, and the
            // session must still reach the Result state.
            Game.ShowResults(20, 10);
            Assert.Equal(GameState.State.Result, GameSession.Current.State.Type);
        }
    }

    [Fact]
    public void StackPanelStacksTopToBottomOffsetApart()
    {
        Game.Start();
        StackPanel panel = new GameObject("Panel").AddComponent<StackPanel>();
        panel.Offset = 10;
        panel.VerticalMargin = 5;
        foreach (int size in new int[] { 20, 40, 30 })
            panel.AddChild(KText.Create(null, "Text", "abcd", Color.black, "Fonts/Rodchenko", size));
        panel.Sort();
        // Width is 80. Height is 20 + 40 + 30 plus two gaps of 10 and two margins of 5, which is
        // 120, so the panel spans y from 60 down to -60.
        Assert.Equal(new Vector3(80, 20 + 40 + 30 + 2 * 10 + 2 * 5, 0), panel.Size);
        // Child 0 centre: 60 - 5 - 10 = 45, where 10 is half its height. Child 1: 45 - 10 - 10 -
        // 20 = 5. Child 2 rests on the bottom margin: -60 + 5 + 15 = -40.
        Assert.Equal(panel.Size.y * 0.5f - 5 - 10, panel.GetChild(0).transform.localPosition.y);
        Assert.Equal(panel.GetChild(0).transform.localPosition.y - 10 - 10 - 20, panel.GetChild(1).transform.localPosition.y);
        Assert.Equal(-panel.Size.y * 0.5f + 5 + 15, panel.GetChild(2).transform.localPosition.y);
    }

    [Fact]
    public void ASequenceEasesAndCallsBackOnce()
    {
        Game.Start();
        Transform target = new GameObject("Target").transform;
        int calls = 0;
        new ActionTransformTarget(target, true).RunAction(new ActionSequence(
            new ActionDelay(0.5f),
            new ActionEaseBounceOut(new ActionPositionBy(new Vector3(0, 100, 0), 0.3f)),
            new ActionCallFunc(t => calls++)));
        // After 0.45 s the 0.5 s delay still holds the target at 0. At 0.6 s the move is 0.1 s
        // into its 0.3 s, so the bounce-out value lies between start and end. By 1.6 s it rests at
        // 100 and the callback has run exactly once.
        Host.Run(0.45f);
        Assert.Equal(0, target.localPosition.y);
        Host.Run(0.15f);
        Assert.InRange(target.localPosition.y, 10, 99);
        Host.Run(1);
        Assert.Equal(100, target.localPosition.y, 3);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void GetNumeralPicksTheEnglishForm()
    {
        Game.Start();
        // A count of 1 picks the first key and 21 the plural text. With plain-word keys, 3 comes
        // back as the third key itself.
        Assert.Equal("I held power for {0} turn", LangLibrary.GetNumeral(1, "Share.ResultOne", "Share.ResultFew", "Share.ResultMany"));
        Assert.Equal("I held power for {0} turns", LangLibrary.GetNumeral(21, "Share.ResultOne", "Share.ResultFew", "Share.ResultMany"));
        Assert.Equal("many", LangLibrary.GetNumeral(3, "one", "few", "many"));
    }

    [Fact]
    public void TextMeshTargetScalesMeshOrTransformAndDrivesColourAndVisibility()
    {
        Game.Start();
        tk2dTextMesh mesh = KText.Create(null, "Text", "abc", Color.black, "Fonts/Rodchenko", 30).GetComponent<tk2dTextMesh>();
        // A target built with false scales the mesh's own scale and leaves the transform at 1. The
        // one built with true writes Scale to the transform, and its Visible switches the
        // renderer.
        new ActionTk2dTextMeshTarget(mesh, false).RunAction(new ActionScaleTo(new Vector3(2, 2, 2), 0.1f));
        ActionTk2dTextMeshTarget target = new ActionTk2dTextMeshTarget(mesh, true);
        target.RunAction(new ActionColorTo(Color.white, 0.1f));
        Host.Run(0.2f);
        Assert.Equal(new Vector3(2, 2, 2), mesh.scale);
        Assert.Equal(new Vector3(1, 1, 1), mesh.transform.localScale);
        Assert.Equal(Color.white, mesh.color);
        target.Scale = new Vector3(3, 3, 3);
        target.Visible = false;
        Assert.Equal(new Vector3(3, 3, 3), mesh.transform.localScale);
        Assert.False(mesh.GetComponent<Renderer>().enabled);
    }
}
