/*
 * Checks what the result screen records when it loads: Flurry events for this game and the totals,
 * the session's Result state and the best leaderboard score. It also checks that a player save is
 * read back whole after a restart, that leaderboards keep only the best value, and that entries
 * Synchronize cannot send stay pending.
 */
using System;
using System.Text.Json;
using Alpha;
using UnityEngine;
using Xunit;

public class ResultRecordsTests
{
    [Fact]
    public void LoadRecordsTheGame()
    {
        Game.Start();
        Game.StartFlurry();
        Player player = Player.RealPlayer;
        Assert.True(player.FirstLaunch);
        player.TotalTurns = 80;
        player.PlotsCount = 2;
        player.TotalPlotsCount = 5;
        player.Audiences["Army"] = 3;
        player.Audiences["People"] = 1;
        player.TotalAudiences["Army"] = 7;
        Game.ShowResults(37, 120);

        Assert.Contains("Flurry: event Gameplay_OnceTurnsCount {Count = 37}", Host.Log);
        Assert.Contains("Flurry: event Gameplay_TotalTurnsCount {Count = 80}", Host.Log);
        Assert.Contains("Flurry: event Gameplay_OnceSpentMoney {Count = 120}", Host.Log);
        Assert.Contains("Flurry: event Gameplay_OnceConspiracyCount {Count = 2}", Host.Log);
        Assert.Contains("Flurry: event Gameplay_OnceAudienceCount {Army = 3}", Host.Log);
        Assert.Contains("Flurry: event Gameplay_OnceAudienceCount {People = 1}", Host.Log);
        Assert.Contains("Flurry: event Gameplay_TotalAudienceCount {Army = 7}", Host.Log);
        // One event per session and one for the totals, for every faction, even those with no
        // audiences: 2 × the number of factions.
        Assert.Equal(2 * Factions.Instance.All.Length, Game.Logged("AudienceCount"));
        Assert.Equal(GameState.State.Result, GameSession.Current.State.Type);
        // 20 is below the best of 37, so the leaderboard keeps 37.
        Game.ShowResults(20, 0);
        Assert.Equal(37, player.Leaderboards.Best[AssemblySettings.Instance.LeaderboardID_Turns]);

        Game.Restart();
        // After the restart the player is no longer on a first launch, and the totals and plot
        // count have been kept.
        Assert.False(Player.RealPlayer.FirstLaunch);
        Assert.Equal(7, Player.RealPlayer.TotalAudiences["Army"]);
        Assert.Equal(2, Player.RealPlayer.PlotsCount);
    }

    [Fact]
    public void TheLeaderboardKeepsTheBest()
    {
        Leaderboards boards = new Leaderboards();
        boards.UpdateLeaderboard("turns", 37);
        boards.UpdateLeaderboard("turns", 20);
        Assert.Equal(37, boards.Best["turns"]);
        boards.UpdateLeaderboard("turns", 50);
        Assert.Equal(50, boards.Best["turns"]);
    }

    [Fact]
    public void ASaveIsReadBackWhole()
    {
        Game.Start();
        Player player = Player.RealPlayer;
        player.Consul = 12;
        // A fixed UTC time makes the round trip exact, which the clock could not give.
        player.NextQuestTime = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        player.SimpleGraphic = true;
        player.IsApplicationRated = true;
        player.FbAccessToken = "token";
        player.TotalMoneySpend = 900;
        player.TotalAudiences["Church"] = 4;
        player.DataRoot.SetInt32("Quest.CurrentQuest", 3, true);
        // The write passing false does not come back after the restart, while the one passing true
        // does.
        player.DataRoot.SetInt32("Quest.CurrentQuest", 5, false);
        AchievementProgress.IncreaseBy(player.Achievements.FindAchievement("Performer"), 2);
        player.Leaderboards.UpdateLeaderboard("turns", 44);
        player.SaveToFile();

        Game.Restart();
        // Public fields and settable properties are serialized for both players, and the two JSON
        // strings must match.
        JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };
        Assert.Equal(JsonSerializer.Serialize(player, options), JsonSerializer.Serialize(Player.RealPlayer, options));
        Assert.Equal(3, Player.RealPlayer.DataRoot.GetInt32("Quest.CurrentQuest", -1));
    }

    [Fact]
    public void WhatGameCenterRefusesStaysPending()
    {
        Game.Start();
        Player player = Player.RealPlayer;
        player.Leaderboards.UpdateLeaderboard("turns", 44);
        AchievementProgress.IncreaseBy(player.Achievements.FindAchievement("Performer"), 1);
        // The new best score and the achievement step must both still be pending afterwards.
        player.Synchronize();
        Assert.Contains("turns", player.Leaderboards.Pending);
        Assert.True(player.Achievements.FindAchievement("Performer").Pending);
    }
}
