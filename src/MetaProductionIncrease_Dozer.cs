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
        foreach (var workers in works.ToList())
        {
            switch (dozer)
            {
                case 1:
                    workers.Count = 15;
                    break;
                case 2:
                    workers.Count = 20;
                    break;
                case 3:
                    workers.Count = 25;
                    break;
                default:
                    workers.Count = 10;
                    break;
            }
        }
    }
}
