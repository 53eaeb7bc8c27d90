/*
 * A window for naming the player. On Start, if the active profile has no name and is not marked
 * corrupted, it waits for the preloader to hide and then shows itself. OK is enabled only for a
 * non-blank name that differs, ignoring case under the current culture, from every existing
 * profile name. CreatePlayer names or switches the profile, stores the "tutorial" resource and
 * then opens the difficulty window.
 */
using DG.Tweening;
using Profile;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
	public class NewPlayerWindow : Window
	{
		[SerializeField]
		private TMP_InputField _inputField;
		[SerializeField]
		private Button _cancelButton;
		[SerializeField]
		private Button _okButton;
		[SerializeField]
		private Window _difficultWIndow;

		private void Start()
		{
			if (string.IsNullOrEmpty(SceneSingleton<ProfileManager>.Instance.ActiveProfileName) && !ProfileManager.CurrentProfileCorrupted)
			{
				StartCoroutine(DelayedShow());
			}
		}

		private IEnumerator DelayedShow()
		{
			// Checks every 0.1 s while the preloader object is active, then waits a further 0.3 s
			// before showing.
			while (SceneSingleton<Preloader>.Instance.gameObject.activeInHierarchy)
			{
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(0.3f);
			Show();
		}

		public override void Show()
		{
			base.Show();
			UpdateButtons();
			// The field is prefilled with the localized "player" string only for an unnamed
			// profile; otherwise it starts empty.
			_inputField.text = string.IsNullOrEmpty(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName) ? SceneSingleton<LocalizationManager>.Instance.GetString("player") : "";
		}

		public void OnInputChange()
		{
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			// Cancel is disabled while the profile is unnamed, so the first player has to be
			// created.
			_cancelButton.interactable = !string.IsNullOrEmpty(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
			_okButton.interactable = !string.IsNullOrWhiteSpace(_inputField.text) && SceneSingleton<ProfileManager>.Instance.GetProfileNames().All(n => !string.Equals(n, _inputField.text, System.StringComparison.CurrentCultureIgnoreCase));
		}

		public void CreatePlayer()
		{
			// The unnamed profile made by Initialize is renamed rather than kept next to a new
			// one.
			if (string.IsNullOrEmpty(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName))
			{
				SceneSingleton<ProfileManager>.Instance.RenameActiveProfile(_inputField.text);
			}
			else
			{
				SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(_inputField.text);
			}
			var emergencyCrewPlayerProfile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();
			// The shown SavePersistentResourceCount ignores GameMode, so both calls update the
			// same "tutorial" entry. GameMode ends as Normal until the difficulty window changes
			// it.
			emergencyCrewPlayerProfile.GameMode = (int)ProjectConstant.Difficulty.Easy;
			emergencyCrewPlayerProfile.SavePersistentResourceCount("tutorial", 1);
			emergencyCrewPlayerProfile.GameMode = (int)ProjectConstant.Difficulty.Normal;
			emergencyCrewPlayerProfile.SavePersistentResourceCount("tutorial", 1);
			SceneSingleton<PlayerName>.Instance.UpdatePlayerName();
			Close();
			_difficultWIndow.Show();
		}
	}
}
