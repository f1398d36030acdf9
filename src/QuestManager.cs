using System;
using Alpha;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    private static QuestManager _instance;

    /// <summary>
    /// Created lazily on the quest button's object, which is kept across level loads; on first
    /// launch quest 27 is given directly, otherwise the saved quest is restored.
    /// </summary>
    public static QuestManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = QuestControl.Instance.gameObject.AddComponent<QuestManager>();

                // Впервые запускаем, мы даём вот это задание! Все остальное - потом!
                if (Player.RealPlayer.FirstLaunch)
                    _instance.LoadQuest(27, true);
                else
                    _instance.LoadProgress();
            }

            return _instance;
        }
    }

    public Quest CurrentQuest;

    private int _startingValue;

    public int StartingValue
    {
        get { return _startingValue; }
        set
        {
            _startingValue = value;
            CurrentValue = value;
        } // установка начального значения квеста -> установка текущего значения
    }

    public int TargetValue;
    public int CurrentValue;
    public bool QuestCompleted;
    public bool NewQuestCreated;
    public TimeSpan TimeLeft;

    public void CheckQuest()
    {
        if (CurrentQuest != null)
            CurrentQuest.Target();
    }

    public Quest FindQuest(int id)
    {
        // Проверка под ошибки. В идеальном мире - ошибок не возникает!
        foreach (Quest quest in Quests.All)
            if (quest.Id == id)
                return quest;

        // Квест не был найден. Пробуем загрузить случайный
        // И выдаем предупреждение
        Debug.Log(string.Format("Quest {0} not found!", id));
        // Unknown id falls back to a random quest and saves it, so the bad id is not read again.
        CurrentQuest = Quests.All[Help.Random.Next(Quests.All.Length)];

        // Единожды за сессию квесты могут иметь предустановки
        if (CurrentQuest.Preset != null)
            CurrentQuest.Preset();

        SaveProgress();
        return CurrentQuest;
    }

    public void RefreshQuest()
    {
        // Если квест одноразовый, пред-загружаем его значения для следующей игровой сессии
        if (CurrentQuest != null)
        {
            if (CurrentQuest.OneSession)
            {
                // Preset is called without a null check, so a OneSession quest must have one.
                CurrentQuest.Preset();
            }
        }
    }

    public void CompleteQuest()
    {
        // A completed quest pays once, until a new quest is set
        if (QuestControl.Instance.CurrentStatus == QuestControl.Status.Completed)
            return;

        Debug.Log("Quest completed!");

        // Выдаём награду
        Player.RealPlayer.Consul += CurrentQuest.Reward;

        // Задерживаем выдачу нового квеста
        if (AssemblySettings.Instance.CheatMode) Player.RealPlayer.NextQuestTime = Player.RealPlayer.SafeUtcNow.AddMinutes(15);
        else Player.RealPlayer.NextQuestTime = Player.RealPlayer.SafeUtcNow.AddDays(1);

        // Помечаем, что квест был выполнен
        QuestCompleted = true;
        QuestControl.Instance.CurrentStatus = QuestControl.Status.Completed;

        // Добавляем ачивку
        AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Performer"), 1);
    }

    public void LoadQuest(int id = -1, bool dontLoad = false)
    {
        // dontLoad forces creating the quest with the given id instead of loading it.
        if (id < 0 || dontLoad)
        {
            Debug.Log("Creating new quest...");

            // Нужно создать новый квест
            if (!dontLoad)
                id = Help.Random.Next(Quests.All.Length);

            CurrentQuest = Quests.All[id];

            // задержка выдачи
            if (AssemblySettings.Instance.CheatMode) Player.RealPlayer.NextQuestTime = Player.RealPlayer.SafeUtcNow.AddHours(1);
            else Player.RealPlayer.NextQuestTime = Player.RealPlayer.SafeUtcNow.AddDays(1);

            // Единожды за сессию квесты могут иметь предустановки
            if (CurrentQuest.Preset != null)
                CurrentQuest.Preset();

            NewQuestCreated = true;
            QuestControl.Instance.CurrentStatus = QuestControl.Status.Set;
        }
        else
        {
            // Нужно загрузить сохраненный квест
            Debug.Log("Loading saved quest...");
            CurrentQuest = FindQuest(id);
        }
    }

    public void SaveProgress()
    {
        Player.RealPlayer.DataRoot.SetInt32("Quest.CurrentQuest", CurrentQuest == null ? -1 : CurrentQuest.Id, true);
        Player.RealPlayer.DataRoot.SetInt32("Quest.StartingValue", StartingValue, true);
        Player.RealPlayer.DataRoot.SetInt32("Quest.TargetValue", TargetValue, true);
    }

    public void LoadProgress()
    {
        int currentQuestId = Player.RealPlayer.DataRoot.GetInt32("Quest.CurrentQuest", -1);

        if (currentQuestId >= 0)
        {
            // Loading runs the preset, which resets the values; the saved ones are written back
            // right after.
            LoadQuest(currentQuestId);

            StartingValue = Player.RealPlayer.DataRoot.GetInt32("Quest.StartingValue", 0);
            TargetValue = Player.RealPlayer.DataRoot.GetInt32("Quest.TargetValue", 0);

            // Реагируем на выполненный квест
            if (QuestControl.Instance.CurrentStatus == QuestControl.Status.Set)
                CurrentQuest.Target();
        }
    }

    public void Update()
    {
        TimeLeft = Player.RealPlayer.NextQuestTime - Player.RealPlayer.SafeUtcNow;

        // Once the wait has passed a random new quest is created, which also pushes NextQuestTime
        // forward so this does not repeat every frame.
        if (TimeLeft.TotalSeconds < 0)
            LoadQuest();
    }
}
