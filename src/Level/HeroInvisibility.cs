/*
 * Hides every renderer under this object while it overlaps a 2D trigger tagged "Invisibility" and
 * shows them again on exit; renderers are collected only once, in Awake.
 */
using UnityEngine;

namespace Level {
	public class HeroInvisibility : MonoBehaviour {
		private Renderer[] _renderers;
                
		private void Awake() {
			_renderers = GetComponentsInChildren<Renderer>();
		}
                
		private void OnTriggerEnter2D(Collider2D other) {
			if (!other.CompareTag("Invisibility")) {
				return;
			}
			foreach (var renderer in _renderers) {
				renderer.enabled = false;
			}
		}

		private void OnTriggerExit2D(Collider2D other) {
			if (!other.CompareTag("Invisibility")) {
				return;
			}
			foreach (var renderer in _renderers) {
				renderer.enabled = true;
			}
		}
	}
}
