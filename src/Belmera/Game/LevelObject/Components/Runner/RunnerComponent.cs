/*
 * Moves its object along a list of points in a coroutine, at the NavGraphAgent's speed times its
 * speed bonus, and only while the level runs. Points reached are recorded so RunBack can retrace
 * them to a home point. The backpack holds copies of loaded resources until Unload adds them to
 * the level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    // Runs through points at its NavGraphAgent's speed and carries resources home.
    public class RunnerComponent : MonoBehaviour
    {
        /// <summary>
        /// Holds copies, so later changes to the values given to Load do not change what is
        /// delivered.
        /// </summary>
        private readonly List<ResourceValue> _backpack = new List<ResourceValue>();
        private readonly List<Vector2> _passed = new List<Vector2>();
        private Coroutine _run;

        public LevelObject LevelObject => GetComponent<LevelObject>();

        internal bool Running => _run != null;

        internal void Run(List<Vector2> points)
        {
            if (_run != null)
            {
                StopCoroutine(_run);
            }
            _run = StartCoroutine(RunThrough(points));
        }

        // Back through the points passed on the last run, then home.
        internal void RunBack(Vector2 home)
        {
            // Enumerable.Reverse yields a reversed copy and leaves _passed intact, which matters
            // because the new run clears it. Passed points A, B, C and home H give C, B, A, H.
            List<Vector2> points = Enumerable.Reverse(_passed).ToList();
            points.Add(home);
            Run(points);
        }

        internal void Load(IEnumerable<ResourceValue> resources)
        {
            // Loads add up; two loads of one resource give two entries, and each is delivered.
            _backpack.AddRange(resources.Select(resource => new ResourceValue { Resource = resource.Resource, Count = resource.Count }));
        }

        internal void Unload()
        {
            foreach (ResourceValue resource in _backpack)
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(resource);
            }
            _backpack.Clear();
            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerBackpackEvent(RunnerBackpackEventType.Delivered, this));
        }

        private IEnumerator RunThrough(List<Vector2> points)
        {
            _passed.Clear();
            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.Started, this));
            var agent = GetComponent<NavGraphAgent>();
            foreach (Vector2 point in points)
            {
                // MoveTowards lands exactly on the point once a step covers the remaining
                // distance, so the distance reaches 0 and the loop ends.
                while (Vector2.Distance(transform.position, point) > 0f)
                {
                    if (SceneSingleton<Level.Level>.Instance.IsRunning)
                    {
                        Vector2 position = Vector2.MoveTowards(transform.position, point, agent.Speed * agent.SpeedBonus * Time.deltaTime);
                        transform.position = new Vector3(position.x, position.y, transform.position.z);
                    }
                    yield return null;
                }
                _passed.Add(point);
            }
            // Cleared before Arrived, so a listener may start the next run at once.
            _run = null;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.Arrived, this));
        }
    }
}
