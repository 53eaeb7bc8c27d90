/*
 * Asset that holds one level's data: its number label and localization key, three star time
 * thresholds, win goals, restricted bonuses, dialogs, tutorials, start and end triggers, setting
 * and chapter. It overrides the base LevelConfig so resources are never limited, there are no loss
 * conditions, and cheat resources come from a fixed name list. Other scripts reach these extra
 * values by casting the Level's LevelConfig to this type, as LevelNumberText does.
 */
using System.Collections.Generic;
using EasyButtons;
using Level.Dialogs;
using Level.Tutorial;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using UnityEngine;

namespace Level {
	[CreateAssetMenu(menuName = "EmergencyCrew/LevelConfig")]
	public class EmergencyCrewLevelConfig : LevelConfig {
		/// <summary>
		/// Fixed resource names exposed unchanged through CheatResourcesNames.
		/// </summary>
		private readonly string[] _debugCheatResourcesNames = {"Debris", "Dog Food", "Fuel", "Girders", "Hot Food", "Money", "MRE", "Wood"};

		[SerializeField] [LocalizationKey] private string _levelPrefixKey;
		[SerializeField] private string _levelNum;
		[SerializeField] private float _threeStarsTime;
		[SerializeField] private float _twoStarsTime;
		[SerializeField] private float _oneStarTime;
		[SerializeField] private List<LevelGoal> _winConditions;
		[SerializeField] private Bonus[] _restrictedBonuses;
		[SerializeField] private List<Dialog> _dialogs;
		[SerializeField] private List<Tutorial.Tutorial> _tutorials;
		[SerializeField] private BaseTrigger _levelStartTrigger;
		[SerializeField] private BaseTrigger _levelEndTrigger;
		[SerializeField] private Setting _setting;
		[SerializeField] private int _chapter;
		
		public override bool ResourcesAreLimited => false;
		
		public override IEnumerable<string> CheatResourcesNames => _debugCheatResourcesNames;
		
		public override IEnumerable<LevelCondition> WinConditions => _winConditions;
		
		/// <summary>
		/// A new empty list is built on every read, so no condition can make this level type lost.
		/// </summary>
		public override IEnumerable<LevelCondition> LooseConditions => new List<LevelCondition>();
		
		public override IEnumerable<LevelCondition> Dialogs => _dialogs;

		public override IEnumerable<LevelCondition> Tutorials => _tutorials;

		public float ThreeStarsTime => _threeStarsTime;

		public float TwoStarsTime => _twoStarsTime;

		public float OneStarTime => _oneStarTime;

		public string LevelPrefixKey => _levelPrefixKey;

		public string LevelNum => _levelNum;

		public Bonus[] RestrictedBonuses => _restrictedBonuses;

		public BaseTrigger LevelStartTrigger => _levelStartTrigger;

		public BaseTrigger LevelEndTrigger => _levelEndTrigger;

		public Setting Setting => _setting;

		/// <summary>
		/// Chapter is the only value here that code can change at runtime; every other value comes
		/// from the asset.
		/// </summary>
		public int Chapter {
			get => _chapter;
			set => _chapter = value;
		}
	}
}
