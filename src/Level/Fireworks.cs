/*
 * Shows a fireworks effect once the level is won and every dialog has been shown. Awake detaches
 * the first child, moves it under the scene's Level, hides it and subscribes to level events. A
 * Success event starts a coroutine that checks DialogsUI every 0.1 s, then plays the sound and
 * shows the effect. OnDestroy stops the sound and the coroutine and unsubscribes.
 */
using System.Collections;
using Level.Dialogs;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level {
	public class Fireworks : MonoBehaviour {
		[SerializeField] private AudioData _fireworksSound;
		
		private AudioSource _fireworksAudioSource;
		[SerializeField] private DialogsUI _dialogs;
		private Coroutine _coroutine;

		private Transform _firework;
		
		private void Awake() {
			_firework = transform.GetChild(0);
			// With worldPositionStays false, the child keeps its local position, rotation and
			// scale under the Level transform.
			_firework.SetParent(SceneSingleton<Belmera.Game.Level.Level>.Instance.transform, false);
			_firework.gameObject.SetActive(false);
			SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
		}

		private void OnDestroy() {
			if (_fireworksAudioSource != null) {
				SceneSingleton<AudioManager>.Instance.StopSound(_fireworksAudioSource);
			}

			if (_coroutine != null) {
				StopCoroutine(_coroutine);
			}
			// The null-conditional lets teardown finish even if the EventManager instance no
			// longer exists.
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
		}

		private void OnLevelEvent(LevelEvent levelEvent) {
			if (levelEvent.EventSubtype == LevelEventType.Success) {
				_coroutine = StartCoroutine(WaitForShow());
			}
		}
		
		private IEnumerator WaitForShow() {
			var wait = new WaitForSeconds(0.1f);
			yield return wait;

			while (!_dialogs.IsAllDialogsShown()) {
				yield return wait;	
			}

			_fireworksAudioSource = SceneSingleton<AudioManager>.Instance.PlaySound(null, _fireworksSound);
			_firework.gameObject.SetActive(true);
		}
	}
}
