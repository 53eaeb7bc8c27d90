/*
 * A win condition that also carries the localization key of the goal text shown for it.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using UnityEngine;

namespace Level {
	[Serializable]
	public class LevelGoal : CancelableLevelCondition {
		[SerializeField] [LocalizationKey] private string _goalDescription;

		public string GoalDescription => _goalDescription;
	}
}
