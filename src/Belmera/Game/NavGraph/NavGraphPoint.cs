using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    public class NavGraphPoint : MonoBehaviour
    {
        // The graph's edges, to be searched from this point.
        public NavGraphEdges AffectedEdges => new NavGraphEdges(this, SceneSingleton<NavGraph>.Instance.Edges);
    }
}
