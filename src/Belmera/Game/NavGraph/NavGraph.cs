using System.Collections.Generic;
using System.Linq;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    // The level's ways: graph points joined by edges, some of them blocked.
    public class NavGraph : SceneSingleton<NavGraph>
    {
        [SerializeField] private List<NavGraphEdge> _edges = new List<NavGraphEdge>();

        internal IReadOnlyList<NavGraphEdge> Edges => _edges;

        // Fills path so that Pop gives the points from the edges' origin to the waypoint; a point
        // with x == float.MaxValue comes before the first point reached through a blocked edge.
        // An unreachable waypoint leaves the origin alone.
        public void GetPath(NavGraphEdges edges, WorkWaypoint target, Stack<Vector2> path, bool passBlocked)
        {
            path.Clear();
            Dictionary<NavGraphPoint, Step> steps = Search(edges, passBlocked);
            var points = new List<Vector2>();
            if (target != null && steps.TryGetValue(target.Point, out Step last))
            {
                points.Add(target.Position);
                int marker = -1;
                NavGraphPoint point = target.Point;
                for (Step step = last; step.From != null; step = steps[step.From])
                {
                    points.Add(point.transform.position);
                    if (step.Edge.Blocked)
                    {
                        marker = points.Count;
                    }
                    point = step.From;
                }
                if (marker >= 0)
                {
                    points.Insert(marker, new Vector2(float.MaxValue, 0f));
                }
            }
            points.Add(edges.Origin.transform.position);
            foreach (Vector2 point in points)
            {
                path.Push(point);
            }
        }

        // Shortest distances from the edges' origin over the edges (Dijkstra).
        internal Dictionary<NavGraphPoint, Step> Search(NavGraphEdges edges, bool passBlocked)
        {
            var steps = new Dictionary<NavGraphPoint, Step> { [edges.Origin] = new Step(0f, null, null) };
            var open = new List<NavGraphPoint> { edges.Origin };
            while (open.Count > 0)
            {
                NavGraphPoint point = open.OrderBy(p => steps[p].Distance).First();
                open.Remove(point);
                foreach (NavGraphEdge edge in edges.Edges)
                {
                    NavGraphPoint next = edge.Other(point);
                    if (next == null || edge.Blocked && !passBlocked)
                    {
                        continue;
                    }
                    float distance = steps[point].Distance + edge.Length;
                    if (steps.TryGetValue(next, out Step known) && known.Distance <= distance)
                    {
                        continue;
                    }
                    steps[next] = new Step(distance, point, edge);
                    if (!open.Contains(next))
                    {
                        open.Add(next);
                    }
                }
            }
            return steps;
        }

        // How a point is reached: its distance, the point before it and the edge between them.
        internal class Step
        {
            public Step(float distance, NavGraphPoint from, NavGraphEdge edge)
            {
                Distance = distance;
                From = from;
                Edge = edge;
            }

            public float Distance { get; }

            public NavGraphPoint From { get; }

            public NavGraphEdge Edge { get; }
        }
    }
}
