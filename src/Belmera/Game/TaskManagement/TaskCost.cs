/*
 * One cost of a task: a resource and an amount; worker kinds mean free workers, other resources
 * are paid from level counts.
 */
using System;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [Serializable]
    public class TaskCost
    {
        [SerializeField] private Resource _resource;
        [SerializeField] private float _resourceCount;

        public Resource Resource => _resource;

        public float ResourceCount => _resourceCount;
    }
}
