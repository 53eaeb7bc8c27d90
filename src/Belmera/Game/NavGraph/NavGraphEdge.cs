using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    [Serializable]
    public class NavGraphEdge
    {
        [SerializeField] private NavGraphPoint _from;
        [SerializeField] private NavGraphPoint _to;
        [SerializeField] private bool _blocked;

        public bool Blocked => _blocked;

        internal float Length => Vector2.Distance(_from.transform.position, _to.transform.position);

        // The other end of the edge, or null when the edge does not touch the point.
        internal NavGraphPoint Other(NavGraphPoint point)
        {
            return point == _from ? _to : point == _to ? _from : null;
        }
    }

    // The edges a search runs over, and the point it starts from.
    public class NavGraphEdges
    {
        internal NavGraphEdges(NavGraphPoint origin, IReadOnlyList<NavGraphEdge> edges)
        {
            Origin = origin;
            Edges = edges;
        }

        public NavGraphPoint Origin { get; }

        public IReadOnlyList<NavGraphEdge> Edges { get; }
    }
}
