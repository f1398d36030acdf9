/*
 * Keeps the player's saved state. RealPlayer loads it lazily from Player.json in Unity's
 * persistent data folder with System.Text.Json. SaveToFile writes the whole object back, including
 * the nested DataNode, Achievements and Leaderboards. The game changes counters, audiences and
 * progress in memory; they reach disk only when SaveToFile is called. Synchronize sends pending
 * leaderboard bests and achievement progress to GameCenter and clears their pending marks only on
 * success, so a failed submission is sent again on a later call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Alpha.Bindings;
using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// The player's progress and settings, written to the data folder and read back at the next
    /// start.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// IncludeFields is needed because the state lives in public fields, which System.Text.Json
        /// skips by default. IgnoreReadOnlyProperties keeps FirstLaunch and SafeUtcNow out of the
        /// file.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };
        private static Player _realPlayer;
        private bool _firstLaunch;

        public static Player RealPlayer
        {
            get
            {
                // The first access reads the file. Every later access returns the same object, so
                // changes made anywhere are shared.
                if (_realPlayer == null)
                    _realPlayer = Load();
                return _realPlayer;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Player.json"); }
        }

        private static Player Load()
        {
            // An existing but malformed file makes Deserialize throw here instead of giving a
            // fresh player.
            if (File.Exists(FilePath))
                return JsonSerializer.Deserialize<Player>(File.ReadAllText(FilePath), Options);
            Player player = new Player();
            // This private field is never written to JSON, so a loaded player always has it false.
            // It is true only in the run that found no file.
            player._firstLaunch = true;
            return player;
        }

        public void SaveToFile()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this, Options));
            Debug.Log(string.Format("Player saved to {0}", FilePath));
        }

        // True for the whole of the first run, when no saved player was found
        public bool FirstLaunch
        {
            get { return _firstLaunch; }
        }

        public DateTime SafeUtcNow
        {
            get { return DateTime.UtcNow; }
        }

        public int Consul;
        public DateTime NextQuestTime;
        public bool SimpleGraphic;
        public bool IsApplicationRated;
        public string FbAccessToken;

        public int TotalTurns;
        public int MoneySpend;
        public int TotalMoneySpend;
        public int PlotsCount;
        public int TotalPlotsCount;
        public int RedFactionsCount;
        // Audiences given to each faction (by KeyName), in this game and in all
        public Dictionary<string, int> Audiences = new Dictionary<string, int>();
        public Dictionary<string, int> TotalAudiences = new Dictionary<string, int>();

        public DataNode DataRoot = new DataNode();
        public Achievements Achievements = new Achievements();
        public Leaderboards Leaderboards = new Leaderboards();

        public int GetAudienceCount(Faction faction)
        {
            return Count(Audiences, faction);
        }

        public int GetTotalAudienceCount(Faction faction)
        {
            return Count(TotalAudiences, faction);
        }

        /// <summary>
        /// TryGetValue leaves count at 0 for a missing key, so a faction with no audiences yet
        /// gives 0.
        /// </summary>
        private static int Count(Dictionary<string, int> audiences, Faction faction)
        {
            int count;
            audiences.TryGetValue(faction.KeyName, out count);
            return count;
        }

        /// <summary>
        /// Hands the best leaderboard values and the achievement progress to GameCenter; what it
        /// does not accept stays pending for the next time.
        /// </summary>
        public void Synchronize()
        {
            // A copy is iterated because the callback removes entries from Pending, possibly
            // before this loop ends if the answer comes synchronously.
            foreach (string board in Leaderboards.Pending.ToArray())
            {
                string leaderboardId = board;
                // The Best lookup does not fail here, because UpdateLeaderboard always stores a
                // value before it adds the id to Pending.
                GameCenter.Instance.SubmitPlayerScore(leaderboardId, Leaderboards.Best[leaderboardId], succeeded =>
                {
                    if (succeeded)
                        Leaderboards.Pending.Remove(leaderboardId);
                });
            }

            // The callback clears exactly the achievements gathered here, not ones marked pending
            // after this point.
            List<AchievementProgress> pending = Achievements.All.FindAll(achievement => achievement.Pending);
            if (pending.Count == 0)
                return;
            GameCenterAchievement[] progress = new GameCenterAchievement[pending.Count];
            for (int i = 0; i < pending.Count; i++)
            {
                progress[i] = new GameCenterAchievement(AssemblySettings.Instance.GetAchievementId(pending[i].Name));
                // The cast avoids integer division. For example, Value 3 and Target 10 give 0.3,
                // not 0. A Value above Target gives more than 1.
                progress[i].Progress = (float)pending[i].Value / pending[i].Target;
            }
            GameCenter.Instance.SubmitPlayerAchievements(progress, succeeded =>
            {
                if (succeeded)
                    pending.ForEach(achievement => achievement.Pending = false);
            });
        }
    }

    /// <summary>
    /// Named whole numbers kept with the player.
    /// </summary>
    public class DataNode
    {
        public Dictionary<string, int> Values = new Dictionary<string, int>();

        public int GetInt32(string key, int defaultValue)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        // A value already there is replaced only with overwrite.
        public void SetInt32(string key, int value, bool overwrite)
        {
            // For example, a missing key is always set. An existing key is kept when overwrite is
            // false and replaced when it is true.
            if (overwrite || !Values.ContainsKey(key))
                Values[key] = value;
        }
    }

    public class AchievementProgress
    {
        public string Name;
        public int Value;
        public int Target;
        // Set until GameCenter accepts the progress
        public bool Pending;

        public static void IncreaseBy(AchievementProgress achievement, int amount)
        {
            achievement.Value += amount;
            // Marks the achievement so the next Synchronize sends it.
            achievement.Pending = true;
        }
    }

    public class Achievements
    {
        public List<AchievementProgress> All = new List<AchievementProgress>
        {
            new AchievementProgress { Name = "Performer", Target = 10 }
        };

        public AchievementProgress FindAchievement(string name)
        {
            // Gives null for a name not in the list.
            return All.Find(achievement => achievement.Name == name);
        }
    }

    /// <summary>
    /// The best value of each leaderboard; a board stays pending until GameCenter accepts it.
    /// </summary>
    public class Leaderboards
    {
        public Dictionary<string, long> Best = new Dictionary<string, long>();
        public List<string> Pending = new List<string>();

        public void UpdateLeaderboard(string leaderboardId, long value)
        {
            long best;
            // Only a strictly higher value counts. With a best of 50, a value of 50 is ignored,
            // while 60 is stored and the board is queued once.
            if (Best.TryGetValue(leaderboardId, out best) && best >= value)
                return;
            Best[leaderboardId] = value;
            if (!Pending.Contains(leaderboardId))
                Pending.Add(leaderboardId);
        }
    }

    public class Faction
    {
        public string KeyName;
    }

    public class Factions
    {
        private static Factions _instance;

        public static Factions Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Factions();
                return _instance;
            }
        }

        public readonly Faction[] All =
        {
            new Faction { KeyName = "Army" },
            new Faction { KeyName = "Church" },
            new Faction { KeyName = "People" },
            new Faction { KeyName = "Oligarchs" }
        };
    }
}
