using System;
using Belmera.Game.NavGraph;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    // Where a worker stands to work: a spot joined to a graph point (the point itself when no spot is set).
    [Serializable]
    public class WorkWaypoint
    {
        [SerializeField] private NavGraphPoint _point;
        [SerializeField] private Transform _spot;

        public NavGraphPoint Point => _point;

        public Vector2 Position => _spot != null ? _spot.position : _point.transform.position;

        internal bool Occupied { get; set; }
    }
}
