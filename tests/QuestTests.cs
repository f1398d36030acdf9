/*
 * Checks QuestManager and the player's quest timer. Tests cover the first quest's values, progress
 * checks and the one-time reward on completion. They also cover saving and reloading a quest,
 * falling back from an unknown saved id, and replacing a quest once NextQuestTime has passed.
 * Times come from the clock while the test runs, so they are compared within a window.
 */
using System;
using Alpha;
using UnityEngine;
using Xunit;

public class QuestTests
{
    /// <summary>
    /// A five-second window on each side absorbs the time the test itself takes.
    /// </summary>
    private static void AssertAbout(DateTime expected, DateTime actual)
    {
        Assert.InRange(actual, expected.AddSeconds(-5), expected.AddSeconds(5));
    }

    [Fact]
    public void TheFirstQuestIsGivenCheckedAndCompleted()
    {
        Game.Start();
        Player player = Player.RealPlayer;
        player.TotalTurns = 40;
        QuestManager quests = QuestManager.Instance;
        // A fresh player gets quest 27, which here starts at the 40 turns already played and
        // targets 50.
        Assert.Equal(27, quests.CurrentQuest.Id);
        Assert.Equal(40, quests.StartingValue);
        Assert.Equal(50, quests.TargetValue);
        AssertAbout(DateTime.UtcNow.AddDays(1), player.NextQuestTime);

        // 45 is below the target of 50, so the value moves but the quest stays open.
        player.TotalTurns = 45;
        quests.CheckQuest();
        Assert.Equal(45, quests.CurrentValue);
        Assert.False(quests.QuestCompleted);

        // The timer is moved to now before completing; after completion it must be about one day
        // ahead again.
        player.NextQuestTime = DateTime.UtcNow;
        player.TotalTurns = 52;
        quests.CheckQuest();
        Assert.True(quests.QuestCompleted);
        Assert.Equal(5, player.Consul);
        Assert.Equal(1, player.Achievements.FindAchievement("Performer").Value);
        AssertAbout(DateTime.UtcNow.AddDays(1), player.NextQuestTime);
        // Checking an already completed quest must not pay the 5 Consul a second time.
        quests.CheckQuest();
        Assert.Equal(5, player.Consul);
    }

    [Fact]
    public void ACompletedQuestPaysOnceAndIsReplacedAfterTheWait()
    {
        Game.Start();
        new GameObject("AppDelegate").AddComponent<AppDelegate>();
        QuestManager.Instance.CheckQuest();
        Player.RealPlayer.TotalTurns = 10;
        QuestManager.Instance.CheckQuest();
        Assert.Equal(QuestControl.Status.Completed, QuestControl.Instance.CurrentStatus);
        // Pausing comes before the restart, and everything checked after the restart is expected
        // to have survived it.
        Host.Pause(true);

        Game.Restart();
        Assert.Equal(27, QuestManager.Instance.CurrentQuest.Id);
        Assert.Equal(5, Player.RealPlayer.Consul);
        // Moving the timer a second into the past is enough for one frame to replace the completed
        // quest and log its creation once.
        Player.RealPlayer.NextQuestTime = DateTime.UtcNow.AddSeconds(-1);
        Host.Step(1);
        Assert.Equal(QuestControl.Status.Set, QuestControl.Instance.CurrentStatus);
        Assert.Equal(1, Game.Logged("Creating new quest..."));
    }

    [Fact]
    public void ASavedQuestComesBackWithItsValues()
    {
        Game.Start();
        QuestManager.Instance.LoadQuest(4, true);
        QuestManager.Instance.StartingValue = 7;
        QuestManager.Instance.TargetValue = 9;
        QuestManager.Instance.SaveProgress();
        Player.RealPlayer.SaveToFile();

        Game.Restart();
        Assert.Equal(4, QuestManager.Instance.CurrentQuest.Id);
        Assert.Equal(7, QuestManager.Instance.StartingValue);
        Assert.Equal(9, QuestManager.Instance.TargetValue);
    }

    [Fact]
    public void AnUnknownSavedQuestFallsBackToARandomOneThatIsSaved()
    {
        Game.Start();
        // Id 99 names no quest, so loading after the restart has to fall back.
        Player.RealPlayer.DataRoot.SetInt32("Quest.CurrentQuest", 99, true);
        Player.RealPlayer.SaveToFile();
        Game.Restart();
        Quest quest = QuestManager.Instance.CurrentQuest;
        // Assert.Same requires the very instance held in Quests.All, not an equal copy.
        Assert.Same(Quests.All[quest.Id], quest);
        Assert.Equal(quest.Id, Player.RealPlayer.DataRoot.GetInt32("Quest.CurrentQuest", -1));
    }

    [Fact]
    public void ANewQuestComesOnceTheWaitHasPassed()
    {
        Game.Start();
        QuestManager quests = QuestManager.Instance;
        // Clearing the flag first means only a creation in the frames below can set it.
        quests.NewQuestCreated = false;
        Host.Step(1);
        Assert.False(quests.NewQuestCreated);
        Player.RealPlayer.NextQuestTime = DateTime.UtcNow.AddSeconds(-1);
        Host.Step(1);
        Assert.True(quests.NewQuestCreated);
        AssertAbout(DateTime.UtcNow.AddDays(1), Player.RealPlayer.NextQuestTime);
    }

    [Fact]
    public void CheatModeShortensTheWaits()
    {
        Game.Start();
        AssemblySettings.Instance.CheatMode = true;
        QuestManager quests = QuestManager.Instance;
        // With CheatMode on, the first wait is about an hour and the wait after completion about
        // fifteen minutes, instead of a day.
        AssertAbout(DateTime.UtcNow.AddHours(1), Player.RealPlayer.NextQuestTime);
        quests.CompleteQuest();
        AssertAbout(DateTime.UtcNow.AddMinutes(15), Player.RealPlayer.NextQuestTime);
    }

    [Fact]
    public void ANewGameStartsAOneSessionQuestOver()
    {
        Game.Start();
        Player.RealPlayer.MoneySpend = 30;
        QuestManager.Instance.LoadQuest(3, true);
        // 30 spent plus 50 gives 80. After ResetGame the start is 0 and the target 0 + 50 = 50, so
        // the target follows the start.
        Assert.Equal(80, QuestManager.Instance.TargetValue);
        Help.ResetGame();
        Assert.Equal(0, QuestManager.Instance.StartingValue);
        Assert.Equal(50, QuestManager.Instance.TargetValue);
    }
}
