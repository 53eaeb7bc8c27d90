/*
 * Rebuilds the list of goal entries each time it is enabled. It first returns any CachablePrefab
 * found under the container to the PrefabsCache. Then, for each win condition in the current level
 * config, it takes a cached instance of the goal prefab, binds the condition through LevelGoalUI
 * and parents the instance under the container.
 */
using Belmera.Game.Level;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level {
	public class LevelGoalsContainer : MonoBehaviour {
		[SerializeField] private GameObject _levelGoal;
		[SerializeField] private RectTransform _container;
		
		private CachablePrefab _levelGoalCachable;

		private void OnEnable() {
			_levelGoalCachable = _levelGoal.GetComponent<CachablePrefab>();
			foreach (var goal in _container.GetComponentsInChildren<CachablePrefab>()) {
				SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(goal);
			}
			
			foreach (var condition in SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.WinConditions) {
				var instance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_levelGoalCachable);
				instance.GetComponent<LevelGoalUI>().LevelCondition = condition;
				// With worldPositionStays false, the instance keeps its prefab layout values
				// relative to the container.
				instance.transform.SetParent(_container, false);
			}
		}
	}
}
