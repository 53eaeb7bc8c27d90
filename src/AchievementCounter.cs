/*
 * Counts the player's finished tasks and completed levels against the active profile and grants
 * achievements when thresholds are reached. Start builds the localized description table, caches
 * the profile and level config, and subscribes to task-queue events and the static level-completed
 * event. OnDestroy removes both subscriptions. Finished tasks raise per-category counters on the
 * profile, and level completion checks chapter results and accumulated money. Every grant goes
 * through CompleteAchievement, which skips keys the profile already holds, raises
 * AchievementCompleteHandler, and queues the key so the level-end window can list everything
 * unlocked while this component lived.
 */
using Profile;
using Belmera.Common.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Game.Level;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;
using Level;

public class AchievementCounter : MonoBehaviour
{
    /// <summary>
    /// Static map from each achievement to its localized description, rebuilt by InitDictionary.
    /// The text is read when the map is built, so it holds the language active at that moment.
    /// Being static, it is shared by every instance and can be read without one.
    /// </summary>
    public static Dictionary<Achievements, string> Dictionary;
    /// <summary>
    /// Inspector-assigned task assets per category. OnTaskEvent matches a finished task against
    /// each list with Contains, and a task placed in several lists counts toward each of them.
    /// </summary>
    [SerializeField] private List<Task> putOutFiresTasks;
    [SerializeField] private List<Task> arrestMarauderTasks;
    [SerializeField] private List<Task> getOutRubbleVictimsTasks;
    [SerializeField] private List<Task> rescueVictimsFromWaterTasks;
    [SerializeField] private List<Task> buildManufactureBuildingsTasks;
    [SerializeField] private List<Task> level10epicTasks;
    [SerializeField] private List<Task> animalsTasks;

    /// <summary>
    /// Raised once per newly granted achievement, before the key is stored on the profile;
    /// AchievementPopupWindow listens to it.
    /// </summary>
    public static event Action<Achievements> AchievementCompleteHandler;
    /// <summary>
    /// Keys granted since Start, in grant order. The whole queue is handed to the achievement
    /// window at level end, and nothing here dequeues from it.
    /// </summary>
    private Queue<string> completedAchievements;

    /// <summary>
    /// Cached active profile; each handler fetches it again from ProfileManager before use, so
    /// counters land on whichever profile is active at that time.
    /// </summary>
    private EmergencyCrewPlayerProfile profile;
    private EmergencyCrewLevelConfig levelConfig;
    private void Start()
    {
        InitDictionary();
        profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();
        
        // Null when no Level singleton exists or its config is another type. OnLevelCompleted
        // reads LevelNum from it, so a completion event needs a level present.
        levelConfig = SceneSingleton<Belmera.Game.Level.Level>.Instance?.LevelConfig as EmergencyCrewLevelConfig;
        completedAchievements = new Queue<string>();
        SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskEvent);
        // LevelCompletedHandler is static, so this subscription would keep the component
        // referenced after destruction if OnDestroy did not remove it.
        EmergencyCrewLevel.LevelCompletedHandler += OnLevelCompleted;
    }

    /// <summary>
    /// Builds one entry per achievement, 16 in all, each description fetched from
    /// LocalizationManager under the enum name followed by "_descr". The LocalizationManager
    /// singleton must exist when this runs.
    /// </summary>
    public static void InitDictionary()
    {
        Dictionary = new Dictionary<Achievements, string>
        {
            {
                Achievements.achievement_chapter1, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_chapter1_descr")
            },
            {
                Achievements.achievement_chapter2, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_chapter2_descr")
            },
            {
                Achievements.achievement_chapter3, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_chapter3_descr")
            },
            {
                Achievements.achievement_chapter4, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_chapter4_descr")
            },
            {
                Achievements.achievement_chapter5, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_chapter5_descr")
            },
            {
                Achievements.achievement_chapter6, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_chapter6_descr")
            },
            {
                Achievements.achievement_100buildings, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_100buildings_descr")
            },
            {
                Achievements.achievement_money100, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_money100_descr")
            },
            {
                Achievements.achievement_money200, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_money200_descr")
            },
            {
                Achievements.achievement_money300, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_money300_descr")
            },
            {
                Achievements.achievement_level10_epic, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_level10_epic_descr")
            },
            {
                Achievements.achievement_20fire, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_20fire_descr")
            },
            {
                Achievements.achievement_20marauders, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_20marauders_descr")
            },
            {
                Achievements.achievement_20dog, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_20dog_descr")
            },
            {
                Achievements.achievement_20boat, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_20boat_descr")
            },
            {
                Achievements.achievement_20animals, SceneSingleton<LocalizationManager>.Instance
                    .GetString("achievement_20animals_descr")
            }
        };
    }

    /// <summary>
    /// Receives the star count from the level, grants chapter and money achievements, adds the
    /// level's money to the profile and opens the achievement window with everything queued.
    /// </summary>
    private void OnLevelCompleted(int starsCount)
    {
        profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();
        // In game mode 0 the star count passed to the window is forced to 3, whatever the level
        // reported.
        if (profile.GameMode == 0)
        {
            starsCount = 3;
        }

        var number = levelConfig.LevelNum;
        var levelName = SceneManager.GetActiveScene().name;
        var level = SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig;
        var time = SceneSingleton<Belmera.Game.Level.Level>.Instance.CurrentLevelTime;

        // With achievements switched off only the win menu is shown. Returning here also skips
        // adding the level's money to the profile and re-selecting the profile below.
        if (!Settings.AchievementIsOn)
        {
            FindObjectOfType<WinMenu>()?.Show();
            return;
        }

        // Each chapter achievement is granted when the profile reports exactly 10 for that
        // chapter. All six chapters are checked on every completion, and ones already held are
        // dropped inside CompleteAchievement.
        if (profile.GetChapterResultThreeStars(1) == 10)
        {
            CompleteAchievement(Achievements.achievement_chapter1);
        }

        if (profile.GetChapterResultThreeStars(2) == 10)
        {
            CompleteAchievement(Achievements.achievement_chapter2);
        }

        if (profile.GetChapterResultThreeStars(3) == 10)
        {
            CompleteAchievement(Achievements.achievement_chapter3);
        }

        if (profile.GetChapterResultThreeStars(4) == 10)
        {
            CompleteAchievement(Achievements.achievement_chapter4);
        }

        if (profile.GetChapterResultThreeStars(5) == 10)
        {
            CompleteAchievement(Achievements.achievement_chapter5);
        }

        if (profile.GetChapterResultThreeStars(6) == 10)
        {
            CompleteAchievement(Achievements.achievement_chapter6);
        }

        // The level's Money resource is cast to int, so any fraction is cut off before it is added
        // to the lifetime total.
        var moneyInLevel =
            (int)SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(ResourceMarket.GetResourceInGame("Money"));

        profile.Money += moneyInLevel;

        // Thresholds are cumulative and checked independently: 150 saved plus 80 earned gives 230,
        // which tries money100 and money200 in the same pass.
        if (profile.Money >= 100)
        {
            CompleteAchievement(Achievements.achievement_money100);
        }

        if (profile.Money >= 200)
        {
            CompleteAchievement(Achievements.achievement_money200);
        }

        if (profile.Money >= 300)
        {
            CompleteAchievement(Achievements.achievement_money300);
        }

        // Re-selects the active profile by its own player name after the counters and money were
        // changed above.
        SceneSingleton<ProfileManager>.Instance
            .SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance
                .GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
        
        var windowController = FindObjectOfType<AchievementWindowsController>();

        // The queue holds every key granted since Start, including those from task events during
        // the level; starsCount is the possibly overridden value.
        windowController.ShowAchievements(completedAchievements, starsCount);
    }

    /// <summary>
    /// Ignores every task-queue event except Finish.
    /// </summary>
    private void OnTaskEvent(TaskInQueueEvent obj)
    {
        if (obj.EventSubtype != TaskManagerEventType.Finish)
        {
            return;
        }

        profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();
        // Each category below is tested separately, so one finished task can advance several
        // counters in a single event.
        if (putOutFiresTasks.Contains(obj.Target.Task))
        {
            profile.PutOutFiresCount++;
            // The counter keeps rising past 20 on later finishes; repeated grant attempts stop at
            // the IsAchievementComplete check.
            if (profile.PutOutFiresCount >= 20)
            {
                CompleteAchievement(Achievements.achievement_20fire);
            }
        }

        if (arrestMarauderTasks.Contains(obj.Target.Task))
        {
            profile.ArrestMarauderCount++;
            if (profile.ArrestMarauderCount >= 20)
            {
                CompleteAchievement(Achievements.achievement_20marauders);
            }
        }

        if (getOutRubbleVictimsTasks.Contains(obj.Target.Task))
        {
            profile.GetOutRubbleVictimsCount++;
            if (profile.GetOutRubbleVictimsCount >= 20)
            {
                CompleteAchievement(Achievements.achievement_20dog);
            }
        }

        if (buildManufactureBuildingsTasks.Contains(obj.Target.Task))
        {
            profile.BuildManufactureBuildingsCount++;
            // The building achievement needs 100 finished tasks rather than 20.
            if (profile.BuildManufactureBuildingsCount >= 100)
            {
                CompleteAchievement(Achievements.achievement_100buildings);
            }
        }

        // This achievement has no counter: a single finish of any listed task grants it.
        if (level10epicTasks.Contains(obj.Target.Task))
        {
            CompleteAchievement(Achievements.achievement_level10_epic);
        }

        if (animalsTasks.Contains(obj.Target.Task))
        {
            profile.AnimalsSaved++;
            if (profile.AnimalsSaved >= 20)
            {
                CompleteAchievement(Achievements.achievement_20animals);
            }
        }

        if (rescueVictimsFromWaterTasks.Contains(obj.Target.Task))
        {
            profile.RescueVictimsFromWaterCount++;
            if (profile.RescueVictimsFromWaterCount >= 20)
            {
                CompleteAchievement(Achievements.achievement_20boat);
            }
        }
    }

    /// <summary>
    /// Uses the enum name as the profile key and exits early if the profile already holds that key,
    /// so the event and the queue see a key only while the profile does not report it complete. The
    /// check reads the cached profile field, which each caller refreshed just before.
    /// </summary>
    private void CompleteAchievement(Achievements achieve)
    {
        var key = achieve.ToString();
        if (profile.IsAchievementComplete(key))
        {
            return;
        }

        // Listeners are notified before the key is stored on the profile.
        AchievementCompleteHandler?.Invoke(achieve);
        CompleteAchievement(key);
    }

    /// <summary>
    /// Records a grant without any duplicate check; the enum overload does that check first.
    /// </summary>
    private void CompleteAchievement(string key)
    {
        // Fetches the active profile again before writing to it.
        profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();
        completedAchievements.Enqueue(key);
        profile.CompleteAchievement(key);
        Debug.Log($"Achievement {key} completed!");
    }

    private void OnDestroy()
    {
        // The null-conditional allows for the EventManager singleton being gone during teardown.
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskEvent);
        EmergencyCrewLevel.LevelCompletedHandler -= OnLevelCompleted;
    }
}
