/*
 * A pause menu window: Show mutes the LevelTimer and pauses the Level, and Close reverses both.
 * When the app loses focus outside the editor and the level is not paused, the menu opens. Focus
 * changes also set the global volume to 1 or 0 and finish every running DOTween tween, callbacks
 * included. Restart pauses the level and reloads the active scene through SceneSwitcher.
 */
using DG.Tweening;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Level {
	public class LevelMenu : Window {
		[SerializeField] private Window _optionsWindow;
		
		private void OnApplicationFocus(bool hasFocus) {
			if (!SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused && !hasFocus && !Application.isEditor) {
				Show();
			}

			if (hasFocus) {
				AudioListener.volume = 1f;
			}
			else {
				AudioListener.volume = 0;
			}
			DOTween.CompleteAll(true);
		}
		
		public override void Show() {
			base.Show();

			SceneSingleton<LevelTimer>.Instance.Mute();

			SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused = true;
		}

		public override void Close() {
			base.Close();

			SceneSingleton<LevelTimer>.Instance.UnMute();

			SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused = false;
		}

		public void Options() {
			_optionsWindow.Show();
		}
		
		public void Restart() {
			SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused = true;
			SceneSingleton<SceneSwitcher>.Instance.SwitchScene(SceneManager.GetActiveScene().name);
		}
	}
}
