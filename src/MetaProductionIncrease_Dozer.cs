/*
 * Once at Start, sets every Work 2 resource count from the saved MetaDozer level: 15, 20 or 25 for
 * levels 1 to 3.
 */
using UnityEngine;
using System.Linq;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.Resources;

public class MetaProductionIncrease_Dozer : MonoBehaviour
{
    private void Start()
    {
        int dozer = ResourceMarket.GetPersistentResource("MetaDozer");
        var works = GetComponent<WorkComponent>().GetResourcesForWorker("Work 2");
        foreach (var resource in works.ToList())
        {
            switch (dozer)
            {
                case 1:
                    resource.Count = 15;
                    break;
                case 2:
                    resource.Count = 20;
                    break;
                case 3:
                    resource.Count = 25;
                    break;
                // Level 0 and any other value set the counts to 10, so the result never depends on
                // what the count was before.
                default:
                    resource.Count = 10;
                    break;
            }
        }
    }
}
