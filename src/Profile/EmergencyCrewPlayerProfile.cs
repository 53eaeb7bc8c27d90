/*
 * Holds a player profile: level results, named persistent resource counts, achievement names,
 * consumed stars, difficulty and stat counters. Unity calls Initialize at load. It points
 * ProfileManager at a per-user folder and, if no profile is active yet, activates one with an
 * empty name. Lookups are linear scans over the lists. GetLevelResult and
 * SavePersistentResourceCount add an entry when none matches, so callers always get a record.
 * Chapter star counts first reassign chapters from level names.
 */
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


namespace Profile
{
	/// <summary>
	/// A serializable record for one level; Chapter stays 0 until something sets it.
	/// </summary>
	[System.Serializable]
	public class LevelResult
	{
		private string _levelName;
		private bool _complete;
		private int _starsCount;
		private int _chapter;
		public string LevelName { get => _levelName; set => _levelName = value; }
		public bool Complete { get => _complete; set => _complete = value; }
		public int StarsCount { get => _starsCount; set => _starsCount = value; }
		public int Chapter { get => _chapter; set => _chapter = value; }
	}


	[System.Serializable]
	public class EmergencyCrewPlayerProfile : PlayerProfile
	{
		/// <summary>
		/// Used as the last folder of the profile path on every platform.
		/// </summary>
		private const string postfix = "CE";

		/// <summary>
		/// Only ConsumeStars changes this; the public property has no setter.
		/// </summary>
		private int _starsConsumed;

		/// <summary>
		/// Holds a ProjectConstant.Difficulty value cast to int; a new profile starts at 1.
		/// </summary>
		private int _gameMode;
		private List<LevelResult> _levelResults;
		private List<PeristentResource> _peristentResources;
		private List<string> _achievements;

		// stats
		private int _money;
		private int _putOutFiresCount;
		private int _arrestMarauderCount;
		private int _getOutRubbleVictimsCount;
		private int _rescueVictimsFromWaterCount;
		private int _buildManufactureBuildingsCount;
		private int _fedPeopleInCampCount;
		private int _stars;
		private int _metaMoney;
		private int _animalsSaved;
		/// <summary>
		/// Static, so the guard in Initialize is shared by all profiles.
		/// </summary>
		private static bool _initialized;

		public int Money { get => _money; set => _money = value; }
		public int PutOutFiresCount { get => _putOutFiresCount; set => _putOutFiresCount = value; }
		public int ArrestMarauderCount { get => _arrestMarauderCount; set => _arrestMarauderCount = value; }
		public int GetOutRubbleVictimsCount { get => _getOutRubbleVictimsCount; set => _getOutRubbleVictimsCount = value; }
		public int RescueVictimsFromWaterCount { get => _rescueVictimsFromWaterCount; set => _rescueVictimsFromWaterCount = value; }
		public int BuildManufactureBuildingsCount { get => _buildManufactureBuildingsCount; set => _buildManufactureBuildingsCount = value; }
		public int FedPeopleInCampCount { get => _fedPeopleInCampCount; set => _fedPeopleInCampCount = value; }
		public int Stars { get => _stars; set => _stars = value; }
		public int MetaMoney { get => _metaMoney; set => _metaMoney = value; }
		public int AnimalsSaved { get => _animalsSaved; set => _animalsSaved = value; }

		[RuntimeInitializeOnLoadMethod]
		public static void Initialize()
		{
			if (_initialized)
			{
				return;
			}
			// On non-macOS platforms the path is the ApplicationData folder plus four nested
			// folders, the last being postfix.
			string location = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Path.Combine("solroZo", Path.Combine("TaldaRex", Path.Combine("Emergency Crew 2 Global Warming", postfix))));
			// On macOS, the path under the home folder's Library/Application Support replaces the
			// one above.
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
			{
				location = Path.Combine(
					System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
					"Library",
					"Application Support",
					"solroZo",
					"TaldaRex",
					"Emergency Crew 2 Global Warming",
					postfix);
			}
			Debug.Log(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
			Debug.Log(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Resources));
			// The path is set before the active-profile query below, so that query already runs
			// with it.
			ProfileManager.ProfilesPath = location;
			if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>() == null)
			{

				// With an empty name, NewPlayerWindow later finds PlayerName empty and renames
				// this profile instead of adding another.
				SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>("");
			}
			// The flag is set only after everything above succeeds, so a thrown exception leaves
			// Initialize able to run again.
			_initialized = true;
		}

		/// <summary>
		/// Sums stars over every stored result, complete or not; results with 3, 2 and 0 stars give
		/// 5. It is separate from the Stars field.
		/// </summary>
		public int TotalStarsCount
		{
			get
			{
				int count = 0;
				foreach (LevelResult levelResult in _levelResults)
				{
					count += levelResult.StarsCount;
				}

				return count;
			}
		}

		public int StarsConsumed
		{
			get => _starsConsumed;
		}

		public int GameMode
		{
			get => _gameMode;
			set => _gameMode = value;
		}

		/// <summary>
		/// The lists are created here so scans on a new profile never meet a null list.
		/// </summary>
		public EmergencyCrewPlayerProfile()
		{
			_gameMode = 1;
			_starsConsumed = 0;
			_achievements = new List<string>();
			_peristentResources = new List<PeristentResource>();
			_levelResults = new List<LevelResult>();

			_money = 0;
			_putOutFiresCount = 0;
			_arrestMarauderCount = 0;
			_getOutRubbleVictimsCount = 0;
			_rescueVictimsFromWaterCount = 0;
			_fedPeopleInCampCount = 0;
			_animalsSaved = 0;
			_stars = 0;
			_metaMoney = 0;
		}

		/// <summary>
		/// Keeps only completed results in the given chapter and returns a new list each call.
		/// </summary>
		public List<LevelResult> GetChapterResults(int chapter)
		{
			List<LevelResult> chapterResults = new List<LevelResult>();
			foreach (LevelResult levelResult in _levelResults)
			{
				if (levelResult.Complete && levelResult.Chapter == chapter)
				{
					chapterResults.Add(levelResult);
				}
			}

			return chapterResults;
		}

		/// <summary>
		/// FixResultChapters runs first so records added with Chapter 0 get their chapter before
		/// filtering. For example, a completed "Level 12" with 3 stars becomes chapter 2 and is
		/// counted for chapter 2.
		/// </summary>
		public int GetChapterResultThreeStars(int chapter)
		{
			FixResultChapters();
			// The lazy query is counted twice, once for the log and once for the return value.
			var achievedStars = GetChapterResults(chapter).Where(x => x.StarsCount == 3);
			Debug.Log($"In chapter {chapter} 3stars levels = {achievedStars.Count()}");
			return achievedStars.Count();
		}

		/// <summary>
		/// Matches exact names only: "Level 1" to "Level 10" become chapter 1, 11 to 20 chapter 2,
		/// and so on up to 51 to 60 as chapter 6. Any other name keeps its chapter. The stored
		/// records themselves are changed.
		/// </summary>
		private void FixResultChapters()
		{
			foreach (LevelResult levelResult in _levelResults)
			{
				switch (levelResult.LevelName)
				{
					case "Level 1":
						levelResult.Chapter = 1;
						break;
					case "Level 2":
						levelResult.Chapter = 1;
						break;
					case "Level 3":
						levelResult.Chapter = 1;
						break;
					case "Level 4":
						levelResult.Chapter = 1;
						break;
					case "Level 5":
						levelResult.Chapter = 1;
						break;
					case "Level 6":
						levelResult.Chapter = 1;
						break;
					case "Level 7":
						levelResult.Chapter = 1;
						break;
					case "Level 8":
						levelResult.Chapter = 1;
						break;
					case "Level 9":
						levelResult.Chapter = 1;
						break;
					case "Level 10":
						levelResult.Chapter = 1;
						break;
					case "Level 11":
						levelResult.Chapter = 2;
						break;
					case "Level 12":
						levelResult.Chapter = 2;
						break;
					case "Level 13":
						levelResult.Chapter = 2;
						break;
					case "Level 14":
						levelResult.Chapter = 2;
						break;
					case "Level 15":
						levelResult.Chapter = 2;
						break;
					case "Level 16":
						levelResult.Chapter = 2;
						break;
					case "Level 17":
						levelResult.Chapter = 2;
						break;
					case "Level 18":
						levelResult.Chapter = 2;
						break;
					case "Level 19":
						levelResult.Chapter = 2;
						break;
					case "Level 20":
						levelResult.Chapter = 2;
						break;
					case "Level 21":
						levelResult.Chapter = 3;
						break;
					case "Level 22":
						levelResult.Chapter = 3;
						break;
					case "Level 23":
						levelResult.Chapter = 3;
						break;
					case "Level 24":
						levelResult.Chapter = 3;
						break;
					case "Level 25":
						levelResult.Chapter = 3;
						break;
					case "Level 26":
						levelResult.Chapter = 3;
						break;
					case "Level 27":
						levelResult.Chapter = 3;
						break;
					case "Level 28":
						levelResult.Chapter = 3;
						break;
					case "Level 29":
						levelResult.Chapter = 3;
						break;
					case "Level 30":
						levelResult.Chapter = 3;
						break;
					case "Level 31":
						levelResult.Chapter = 4;
						break;
					case "Level 32":
						levelResult.Chapter = 4;
						break;
					case "Level 33":
						levelResult.Chapter = 4;
						break;
					case "Level 34":
						levelResult.Chapter = 4;
						break;
					case "Level 35":
						levelResult.Chapter = 4;
						break;
					case "Level 36":
						levelResult.Chapter = 4;
						break;
					case "Level 37":
						levelResult.Chapter = 4;
						break;
					case "Level 38":
						levelResult.Chapter = 4;
						break;
					case "Level 39":
						levelResult.Chapter = 4;
						break;
					case "Level 40":
						levelResult.Chapter = 4;
						break;
					case "Level 41":
						levelResult.Chapter = 5;
						break;
					case "Level 42":
						levelResult.Chapter = 5;
						break;
					case "Level 43":
						levelResult.Chapter = 5;
						break;
					case "Level 44":
						levelResult.Chapter = 5;
						break;
					case "Level 45":
						levelResult.Chapter = 5;
						break;
					case "Level 46":
						levelResult.Chapter = 5;
						break;
					case "Level 47":
						levelResult.Chapter = 5;
						break;
					case "Level 48":
						levelResult.Chapter = 5;
						break;
					case "Level 49":
						levelResult.Chapter = 5;
						break;
					case "Level 50":
						levelResult.Chapter = 5;
						break;
					case "Level 51":
						levelResult.Chapter = 6;
						break;
					case "Level 52":
						levelResult.Chapter = 6;
						break;
					case "Level 53":
						levelResult.Chapter = 6;
						break;
					case "Level 54":
						levelResult.Chapter = 6;
						break;
					case "Level 55":
						levelResult.Chapter = 6;
						break;
					case "Level 56":
						levelResult.Chapter = 6;
						break;
					case "Level 57":
						levelResult.Chapter = 6;
						break;
					case "Level 58":
						levelResult.Chapter = 6;
						break;
					case "Level 59":
						levelResult.Chapter = 6;
						break;
					case "Level 60":
						levelResult.Chapter = 6;
						break;
				}
			}
		}

		/// <summary>
		/// The first record whose name matches exactly (case-sensitive) is returned. Otherwise a
		/// new incomplete record with 0 stars and chapter 0 is added to the list and returned.
		/// </summary>
		public LevelResult GetLevelResult(string levelName)
		{
			foreach (LevelResult levelResult in _levelResults)
			{
				if (levelResult.LevelName == levelName)
				{
					return levelResult;
				}
			}

			var newLevelResult = new LevelResult { LevelName = levelName };
			_levelResults.Add(newLevelResult);
			return newLevelResult;
		}

		/// <summary>
		/// A missing resource returns 0, the same as a stored 0.
		/// </summary>
		public override float GetPersistentResourceCount(string resourceName)
		{
			foreach (PeristentResource persistentResource in _peristentResources)
			{
				if (persistentResource.Name == resourceName)
				{
					return persistentResource.Count;
				}
			}
			return 0;
		}

		/// <summary>
		/// Adds count as given, so StarsConsumed builds up across calls.
		/// </summary>
		public void ConsumeStars(int count)
		{
			_starsConsumed += count;
		}

		/// <summary>
		/// Updates the first entry with this name and stops; if none matches, appends a new entry.
		/// </summary>
		public override void SavePersistentResourceCount(string resourceName, float resourceCount)
		{
			bool found = false;
			foreach (PeristentResource persistentResource in _peristentResources)
			{
				if (persistentResource.Name != resourceName)
				{
					continue;
				}
				persistentResource.Count = resourceCount;
				found = true;
				break;
			}
			if (!found)
			{
				_peristentResources.Add(new PeristentResource(resourceName, resourceCount));
			}
		}

		public bool IsAchievementComplete(string achievementName)
		{
			return _achievements.Contains(achievementName);
		}

		/// <summary>
		/// The Contains check keeps each achievement name in the list once.
		/// </summary>
		public void CompleteAchievement(string achievementName)
		{
			if (!_achievements.Contains(achievementName))
			{
				_achievements.Add(achievementName);
			}
		}
	}
}
