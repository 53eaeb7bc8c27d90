/*
 * Runs a recurring special event in the areas marked by child PolygonCollider2Ds, spawning through
 * child SpecialSpawners. On enable, it either waits for the start trigger's handler to fire or
 * starts its cycle at once. Each cycle waits in real time, tries to activate and schedules the
 * next wait: 1 s after a cancelled try, otherwise _period. A try is cancelled while any "Emergency
 * Worker" touches a region; otherwise it spawns and cancels the tasks of workers whose task target
 * lies inside a region.
 */
using System.Collections;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject.Components.Animation;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level {
	public class LevelSpecialEvent : MonoBehaviour {
		[SerializeField] private BaseTrigger _startTrigger;
		[SerializeField] private float _period;
		
		private SpecialSpawner[] _spawners;
		private PolygonCollider2D[] _regions;
		private ITriggerHandler _triggerHandler;
		/// <summary>
		/// Remembers that E is held, so one press triggers only one activation.
		/// </summary>
		private bool _keyPressed;
		/// <summary>
		/// Set only when the cycle starts; until then, Activate, including from the E key, does
		/// nothing.
		/// </summary>
		private bool _isActive;
		private bool _isCancelled;

		private void OnEnable() {
			_spawners = GetComponentsInChildren<SpecialSpawner>();
			_regions = GetComponentsInChildren<PolygonCollider2D>();
			if (_startTrigger) {
				StartListen();
			} else {
				StartCycle();
			}
		}
		private void OnDisable() {
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
			// Stopping every coroutine ends the cycle; enabling again starts a new one.
			StopAllCoroutines();
		}

		private void Update()
		{
			if (Input.GetKey(KeyCode.E)) 
			{
				if (_keyPressed)
				{
					return;
				}

				_keyPressed = true;
				Activate();
			}
			else 
			{
				_keyPressed = false;
			}
		}

		private void StartListen() {
			_triggerHandler = _startTrigger.GetHandler();
			SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
			// The listener is added before the handler starts, so an event raised from Start
			// itself still reaches OnTriggerEvent.
			_triggerHandler.Start();
		}

		private void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent) {
			if(_triggerHandler != triggerHandlerEvent.Target) {
				return;
			}
			StartCycle();
		}

		private void StartCycle() {
			_isActive = true;
			StartCoroutine(ActivationCycle(_period));
		}

		private IEnumerator ActivationCycle(float time) {
			// Real-time waiting ignores Time.timeScale, so pausing the game does not delay the
			// event.
			yield return new WaitForSecondsRealtime(time);
			Activate();
			// Each pass starts the next pass as a new coroutine, so the cycle runs until the
			// coroutines are stopped.
			StartCoroutine(_isCancelled ? ActivationCycle(1) : ActivationCycle(_period));
		}

		private void Activate() {
			if (!_isActive) return;
					print("Special Event is trying to happen!");
					GameObject[] workers = GameObject.FindGameObjectsWithTag("Emergency Worker");
					foreach (Collider2D region in _regions) {
						foreach (GameObject worker in workers) {
							if (region.IsTouching(worker.GetComponent<CircleCollider2D>())) { print("Special Event is canceled!"); _isCancelled = true; return; }
						}
					}
			
					print("Special Event is happening!");
					_isCancelled = false;

					foreach (var spawner in _spawners) {
						spawner.Spawn(); 
					}
					foreach (var worker in workers) {
						TaskInQueue currentTask = worker.GetComponent<WorkerComponent>().CurrentTask;
						if (currentTask != null){
							var targetPos = currentTask.Target.transform.position;
							bool cancel = false;
							foreach (Collider2D region in _regions) {
								// The test is whether the task target's position lies inside a
								// region, not whether the worker is near it.
								if (region.OverlapPoint(targetPos)) {
									cancel = true;
								}
							}

							if (cancel) {
								SceneSingleton<TaskManager>.Instance.CancelTask(currentTask);
							}
						}
					}
		}
	}
}
