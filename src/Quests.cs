/*
 * Defines the fixed quest table. Each entry pairs a localization key, a goal, a reward and whether
 * it counts within one session, with a counter that is read only when needed. The counter comes
 * from the saved player or from the current GameSession. The static constructor numbers entries by
 * position, so an Id means something only against this exact order.
 */
using System;
using Alpha;

/// <summary>
/// The quest table. A quest's Id is its index; each counts one counter of the player or of the
/// game from the value it had when the quest began.
/// </summary>
public static class Quests
{
    public static readonly Quest[] All =
    {
        Make("Quest.TotalTurns", 20, 5, false, () => Player.RealPlayer.TotalTurns),
        Make("Quest.SessionTurns", 10, 5, true, () => GameSession.Current.Turns),
        Make("Quest.TotalMoney", 100, 5, false, () => Player.RealPlayer.TotalMoneySpend),
        Make("Quest.SessionMoney", 50, 5, true, () => Player.RealPlayer.MoneySpend),
        Make("Quest.TotalPlots", 1, 5, false, () => Player.RealPlayer.TotalPlotsCount),
        Make("Quest.SessionPlots", 1, 5, true, () => Player.RealPlayer.PlotsCount),
        Make("Quest.TotalTurns", 50, 10, false, () => Player.RealPlayer.TotalTurns),
        Make("Quest.SessionTurns", 20, 10, true, () => GameSession.Current.Turns),
        Make("Quest.TotalMoney", 300, 10, false, () => Player.RealPlayer.TotalMoneySpend),
        Make("Quest.SessionMoney", 100, 10, true, () => Player.RealPlayer.MoneySpend),
        Make("Quest.TotalPlots", 3, 10, false, () => Player.RealPlayer.TotalPlotsCount),
        Make("Quest.SessionPlots", 2, 10, true, () => Player.RealPlayer.PlotsCount),
        Make("Quest.TotalTurns", 100, 15, false, () => Player.RealPlayer.TotalTurns),
        Make("Quest.SessionTurns", 30, 15, true, () => GameSession.Current.Turns),
        Make("Quest.TotalMoney", 600, 15, false, () => Player.RealPlayer.TotalMoneySpend),
        Make("Quest.SessionMoney", 200, 15, true, () => Player.RealPlayer.MoneySpend),
        Make("Quest.TotalPlots", 5, 15, false, () => Player.RealPlayer.TotalPlotsCount),
        Make("Quest.SessionPlots", 3, 15, true, () => Player.RealPlayer.PlotsCount),
        Make("Quest.TotalTurns", 200, 20, false, () => Player.RealPlayer.TotalTurns),
        Make("Quest.SessionTurns", 50, 20, true, () => GameSession.Current.Turns),
        Make("Quest.TotalMoney", 1000, 20, false, () => Player.RealPlayer.TotalMoneySpend),
        Make("Quest.SessionMoney", 400, 20, true, () => Player.RealPlayer.MoneySpend),
        Make("Quest.TotalPlots", 10, 20, false, () => Player.RealPlayer.TotalPlotsCount),
        Make("Quest.SessionPlots", 5, 20, true, () => Player.RealPlayer.PlotsCount),
        Make("Quest.SessionTurns", 75, 25, true, () => GameSession.Current.Turns),
        Make("Quest.SessionMoney", 600, 25, true, () => Player.RealPlayer.MoneySpend),
        Make("Quest.SessionPlots", 8, 25, true, () => Player.RealPlayer.PlotsCount),
        // Given on the first launch
        Make("Quest.TotalTurns", 10, 5, false, () => Player.RealPlayer.TotalTurns)
    };

    static Quests()
    {
        // Static field initializers run before this constructor body, so All is filled before the
        // numbering.
        for (int i = 0; i < All.Length; i++)
            All[i].Id = i;
    }

    /// <summary>
    /// The target argument becomes TargetValue, which is distinct from the Target delegate built
    /// from the counter.
    /// </summary>
    private static Quest Make(string key, int target, int reward, bool oneSession, Func<int> counter)
    {
        Quest quest = new Quest();
        quest.Key = key;
        quest.TargetValue = target;
        quest.Reward = reward;
        quest.OneSession = oneSession;
        // The counter is called only when Preset or Target is invoked, so building the table never
        // touches Player.RealPlayer or GameSession.Current.
        quest.Preset = () => Quest.StdPreset(counter());
        quest.Target = () => Quest.StdTarget(counter());
        return quest;
    }
}
