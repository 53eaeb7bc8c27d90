/*
 * On Start, writes the current level's number into the text field; the Level's config must be an
 * EmergencyCrewLevelConfig, or the cast throws.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

namespace Level {
	public class LevelNumberText : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI _number;

		private void Start() {
			var numText = SceneSingleton<LocalizationManager>.Instance.GetString(((EmergencyCrewLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig).LevelPrefixKey);

			_number.text = ((EmergencyCrewLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig).LevelNum;
		}
	}
}
