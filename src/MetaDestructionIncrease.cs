using UnityEngine;
using System.Linq;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.Resources;

public class MetaDestructionIncrease : MonoBehaviour
{
    private void Start()
    {
        int dozer = ResourceMarket.GetPersistentResource("MetaSign");
        var works = GetComponent<WorkComponent>().GetResourcesForWorker("Destroy");
        foreach (var workers in works.ToList())
        {
            switch (dozer)
            {
                case 1:
                    workers.Count = Mathf.Ceil(workers.Count * 1.2f);
                    break;
                case 2:
                    workers.Count = Mathf.Ceil(workers.Count * 1.35f);
                    break;
                case 3:
                    workers.Count = Mathf.Ceil(workers.Count * 1.5f);
                    break;
            }
        }
    }
}
