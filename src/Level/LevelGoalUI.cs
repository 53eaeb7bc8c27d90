/*
 * Shows one level goal as a text line and sets the animator's "GoalComplete" flag. Assigning
 * LevelCondition binds it: the setter gets the text component, writes the localized description,
 * refreshes the animator and text, and subscribes to condition events. The handler ignores events
 * for other conditions. The bound condition must be a LevelGoal, because every text update casts
 * it to that type.
 */
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;
using TMPro;

namespace Level {
	public class LevelGoalUI : MonoBehaviour {
		[SerializeField] private AudioData _completeSound;

		private TextMeshProUGUI _description;
		private LevelCondition _levelCondition;
		private Animator _animator;

		public LevelCondition LevelCondition {
			set {
				// The text component is fetched here, when a condition is bound, and every later
				// update reuses it.
				_description = GetComponentInChildren<TextMeshProUGUI>();
				_levelCondition = value;
				if (_levelCondition.NeededCount > 1) {
					_description.text = string.Format("{0} ({1} / {2})", SceneSingleton<LocalizationManager>.Instance.GetString(((LevelGoal)_levelCondition).GoalDescription)
						, _levelCondition.CurrentCount, _levelCondition.NeededCount);
				}
				else {
					_description.text = SceneSingleton<LocalizationManager>.Instance.GetString(((LevelGoal)_levelCondition).GoalDescription);
				}
				UpdateGoal();
				UpdateText();
				SceneSingleton<EventManager>.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
			}
		}
		
		private void Awake() {
			_animator = GetComponent<Animator>();
		}
		
		private void OnDestroy() {
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
		}

		private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent) {
			if (levelConditionEvent.Target != _levelCondition) {
				return;
			}

			UpdateText();
			if (_levelCondition.IsComplete) {
				// The sound plays on any event for this condition that arrives while it is
				// complete.
				SceneSingleton<AudioManager>.Instance?.PlaySound(null, _completeSound);
			}
			UpdateGoal();
		}

		private void UpdateGoal() {
			_animator.SetBool("GoalComplete", _levelCondition.IsComplete);
		}
		
		private void UpdateText() {
			// Counted goals show progress; for example, NeededCount 3 and CurrentCount 1 give
			// "description (1 / 3)".
			if (_levelCondition.NeededCount > 1) {
				_description.text = string.Format("{0} ({1} / {2})", SceneSingleton<LocalizationManager>.Instance.GetString(((LevelGoal)_levelCondition).GoalDescription)
					, _levelCondition.CurrentCount, _levelCondition.NeededCount);
			}
			else {
				// A single goal tied to a resource shows the Level's current amount against the
				// target; for example, 20 held and a target of 50 give "description (20 / 50)".
				// Any other single goal keeps the plain text set when it was bound.
				if (_levelCondition.Trigger is ResourceValueTrigger) {
					var resourceValueTrigger = _levelCondition.Trigger as ResourceValueTrigger;
					_description.text = string.Format("{0} ({1} / {2})", SceneSingleton<LocalizationManager>.Instance.GetString(((LevelGoal)_levelCondition).GoalDescription), SceneSingleton<Belmera.Game.Level.Level>.Instance.
						GetResourceCount(resourceValueTrigger.Resource), resourceValueTrigger.ResourceCount);
				}
			}
		}
	}
}
