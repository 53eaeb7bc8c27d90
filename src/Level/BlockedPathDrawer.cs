/*
 * Scene singleton that animates the route from a base nav point to a work component's nearest free
 * waypoint as a trail of pooled UI icons. It uses free icons until a blocked marker appears in the
 * path, then blocked icons, with a cross icon at the first dot after the marker. One dot appears
 * every 0.02 s, spaced 0.5 world units along the path. The dots are then removed oldest first at
 * the same pace, after which BlockedPathEvent NO_PATH is dispatched. Show always restarts the
 * animation from a clear state.
 */
using System.Collections;
using System.Collections.Generic;
using Level.ContextMenu;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level
{
    public class BlockedPathDrawer : SceneSingleton<BlockedPathDrawer>
    {
        [SerializeField] private GameObject _blockedIcon;
        [SerializeField] private GameObject _crossIcon;
        [SerializeField] private GameObject _freeIcon;

        private List<CachablePrefab> _points;
        private Coroutine _pointsCoroutine;
        private CachablePrefab _blockedIconCachable;
        private CachablePrefab _crossIconCachable;
        private CachablePrefab _freeIconCachable;
        
        private Stack<Vector2> _pathStack;

        protected override void Init()
        {
            _blockedIconCachable = _blockedIcon.GetComponent<CachablePrefab>();
            _crossIconCachable = _crossIcon.GetComponent<CachablePrefab>();
            _freeIconCachable = _freeIcon.GetComponent<CachablePrefab>();
            
            // Registers each icon prefab with the shared PrefabsCache before any instances are
            // requested from it.
            SceneSingleton<PrefabsCache>.Instance.CheckPrefabForCache(_blockedIconCachable, 1);
            SceneSingleton<PrefabsCache>.Instance.CheckPrefabForCache(_crossIconCachable, 1);
            SceneSingleton<PrefabsCache>.Instance.CheckPrefabForCache(_freeIconCachable, 1);
            
            _points = new List<CachablePrefab>();
            _pathStack = new Stack<Vector2>();
        }

        public void Show(WorkComponent workComponent, NavGraphPoint basePoint)
        {
            if (_pointsCoroutine != null)
            {
                // _pointsCoroutine holds either the drawing or the hiding coroutine, so a new Show
                // stops whichever is running. If the hiding coroutine is stopped, no NO_PATH event
                // is sent for the earlier route.
                StopCoroutine(_pointsCoroutine);
            }
            
            ClearPoints();
            _pointsCoroutine = StartCoroutine(ShowPoints(workComponent, basePoint));
        }

        private IEnumerator ShowPoints(WorkComponent workComponent, NavGraphPoint basePoint)
        {
            WaitForSeconds wait = new WaitForSeconds(0.02f);
            var endPoint = workComponent.GetNearestFreeWaypointWithDistance(basePoint.AffectedEdges, true);
            SceneSingleton<NavGraph>.Instance.GetPath(basePoint.AffectedEdges, endPoint.Item1, _pathStack, true);
            // The nullable type lets null mark the end of the path. The marker check happens only
            // on later pops, not on this first point.
            Vector2? nextPoint = _pathStack.Pop();

            Vector2 oldPointPosition = basePoint.transform.position;
            var nowPathIsBlocked = false;
            var cross = false;

            while (nextPoint.HasValue)
            {
                float delta = 0.5f;
                // Walks along the path in steps until 0.5 units have been covered. When a segment
                // ends before the step is used up, the leftover carries into the next segment.
                do
                {
                    delta = PlacePoint(nextPoint.Value, delta, ref oldPointPosition);
                    if (delta >= float.Epsilon)
                    {
                        if (_pathStack.Count > 0)
                        {
                            nextPoint = _pathStack.Pop();
                            // A point whose x equals float.MaxValue marks where the path becomes
                            // blocked. It is skipped, and every later dot uses the blocked icon.
                            if (Mathf.Abs(nextPoint.Value.x - float.MaxValue) < float.Epsilon)
                            {
                                nowPathIsBlocked = true;
                                cross = true;
                                nextPoint = _pathStack.Pop();
                            }
                        }
                        else
                        {
                            // When the path runs out mid-step, no dot is placed for that
                            // remainder, so the endpoint gets no dot unless it lies exactly on the
                            // 0.5 spacing.
                            nextPoint = null;
                        }
                    }
                } while (delta > float.Epsilon && nextPoint.HasValue);

                if (delta <= float.Epsilon)
                {
                    var go = nowPathIsBlocked ?
                        cross ? 
                            SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_crossIconCachable) 
                            : SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_blockedIconCachable) 
                        : SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_freeIconCachable);
                    
                    // The cross applies only to the first dot placed after the marker.
                    cross = false;
                    go.transform.SetParent(transform, false);
                    // Converts the world position to screen coordinates for the icon under this
                    // object.
                    go.transform.position = Camera.main.WorldToScreenPoint(oldPointPosition);

                    _points.Add(go.GetComponent<CachablePrefab>());
                }
                
                yield return wait;
            }

            yield return wait;
            _pointsCoroutine = StartCoroutine(HidePoints());

            yield return null;
        }

        private float PlacePoint(Vector2 target, float delta, ref Vector2 oldPosition)
        {
            // Moves oldPosition up to delta toward target and returns the unused part of the step.
            // Example: with delta 0.5 and distance 0.3, the point reaches the target and 0.2 is
            // returned for the next segment. With delta 0.2 and distance 1.0, the point moves 0.2
            // and -0.8 is returned, which places a dot.
            var distance = Vector2.Distance(oldPosition, target);
            oldPosition = Vector2.MoveTowards(oldPosition, target, delta);
            return delta - distance;
        }

        private IEnumerator HidePoints()
        {
            WaitForSeconds wait = new WaitForSeconds(0.02f);

            while (_points.Count > 0)
            {
                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(_points[0]);
                _points.RemoveAt(0);
                
                yield return wait;
            }
            
            // This is dispatched after every completed trail, whether or not the route was
            // blocked.
            SceneSingleton<EventManager>.Instance.DispatchEvent(new BlockedPathEvent(BlockedPathEventType.NO_PATH));

            yield return null;
        }

        private void ClearPoints()
        {
            // Frees the icons at once, without the hide animation and without dispatching the
            // event.
            while (_points.Count > 0)
            {
                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(_points[0]);
                _points.RemoveAt(0);
            }
        }
    }
}
