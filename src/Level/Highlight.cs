/*
 * Fades a shader highlight on this object's sprites in and out as the mouse enters and leaves.
 * Awake gives each renderer the highlight material and subscribes to level mouse events. The
 * handler only sets a direction, and Update moves the value toward it each frame, clamped to
 * 0–0.2, writing it to the shader. Subclasses can change which renderers are used, how start and
 * stop behave, and which targets qualify.
 */
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level {
	public class Highlight : MonoBehaviour {
		[SerializeField] private Material _highlightMaterial;

		protected SpriteRenderer[] Renderers => _renderers;

		protected Material HighlightMaterial => _highlightMaterial;
		
		private const float HighlightSpeed = 1f;

		/// <summary>
		/// The shader property ID is shared by all instances and looked up once; 0 means it has not
		/// been looked up yet.
		/// </summary>
		private static int _propertyId;

		private SpriteRenderer[] _renderers;
		private float _currentHighlight;
		/// <summary>
		/// Fade direction: 0 means idle, 1 means fading in and -1 means fading out.
		/// </summary>
		private int _destinationHighlight;
		
		protected virtual void Awake() {
			_renderers = GetRenderers();
			_destinationHighlight = 0;
			_currentHighlight = 0f;
			
			// With no renderers, no material is assigned and no listener is added, and Update
			// returns early.
			if (_renderers.Length == 0) {
				return;
			}

			if (_propertyId == 0) {
				_propertyId = Shader.PropertyToID("_hl_value");
			}

			foreach (var currentRenderer in _renderers) {
				currentRenderer.material = _highlightMaterial;
			}

			SceneSingleton<EventManager>.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);
		}

		protected virtual SpriteRenderer[] GetRenderers() {
			return GetComponentsInChildren<SpriteRenderer>();
		}
		
		private void OnDestroy() {
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);
		}
		
		private void OnLevelMouseEvent(LevelMouseEvent levelMouseEvent) {
			if (!SceneSingleton<Belmera.Game.Level.Level>.Instance.Started) {
				return;
			}
			
			var target = levelMouseEvent.Target as LevelObject;
			if (target == null) {
				return;
			}
			if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseEnter && NeedsHighlight(target)) {
				StartHighlight();
				return;
			}
			// Exit only starts a fade-out if some highlight is visible, so leaving an
			// unhighlighted object changes nothing.
			if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseExit && _currentHighlight > float.Epsilon) {
				StopHighlight();
			}
		}

		protected virtual void StartHighlight() {
			_destinationHighlight = 1;
		}

		protected virtual void StopHighlight() {
			_destinationHighlight = -1;
		}

		protected virtual bool NeedsHighlight(LevelObject targetLevelObject) {
			if (targetLevelObject.gameObject != gameObject) {
				return false;
			}
			// If CurrentState or Tasks is null, the lifted comparison null > 0 is false, so
			// nothing is highlighted.
			return targetLevelObject.CurrentState?.Tasks?.Count > 0;
		}

		private void Update() {
			if (_renderers == null || _renderers.Length == 0) {
				return;
			}
			if (_destinationHighlight == 0) {
				return;
			}

			// At HighlightSpeed 1, the value rises by deltaTime each frame; at 60 fps (about
			// 0.0167 s per frame) it reaches the 0.2 cap in about 12 frames, or 0.2 s.
			_currentHighlight += _destinationHighlight * HighlightSpeed * Time.deltaTime;
			if (_currentHighlight < 0) {
				_currentHighlight = 0;
			}

			if (_currentHighlight > 0.2f) {
				_currentHighlight = 0.2f;
			}
			
			foreach (var currentRenderer in _renderers) {
				if (currentRenderer != null)
					currentRenderer.material.SetFloat(_propertyId, _currentHighlight);
			}
			
		}
	}
}
