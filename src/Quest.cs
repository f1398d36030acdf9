/*
 * Describes one quest (its reward, the amount to gain and its callbacks); the static helpers set
 * the manager's start and goal, then record progress and complete the quest once the goal is
 * reached.
 */
using System;

public class Quest
{
    public int Id;
    public int Reward;
    public int TargetValue;
    public bool OneSession;
    public Action Preset;
    public Action Target;
    public string Key;
    public string Separator;

    public static void StdPreset(int value)
    {
        QuestManager.Instance.StartingValue = value;
        // Goal is start plus the quest's amount, e.g. start 40 and TargetValue 10 give 50.
        QuestManager.Instance.TargetValue = QuestManager.Instance.StartingValue + QuestManager.Instance.CurrentQuest.TargetValue;
    }

    public static void StdTarget(int value)
    {
        QuestManager.Instance.CurrentValue = value;
        if (QuestManager.Instance.CurrentValue >= QuestManager.Instance.TargetValue)
            QuestManager.Instance.CompleteQuest();
    }
}
