/*
 * Once at Start, scales every Destroy resource of the WorkComponent by the saved MetaSign level
 * and rounds the result up.
 */
using UnityEngine;
using System.Linq;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.Resources;

public class MetaDestructionIncrease : MonoBehaviour
{
    private void Start()
    {
        int signLevel = ResourceMarket.GetPersistentResource("MetaSign");
        var works = GetComponent<WorkComponent>().GetResourcesForWorker("Destroy");
        foreach (var resource in works.ToList())
        {
            // Levels 1 to 3 multiply by 1.2, 1.35 and 1.5. For example, 10 at level 2 becomes 13.5
            // and then 14. Any other level leaves the counts as they are.
            switch (signLevel)
            {
                case 1:
                    resource.Count = Mathf.Ceil(resource.Count * 1.2f);
                    break;
                case 2:
                    resource.Count = Mathf.Ceil(resource.Count * 1.35f);
                    break;
                case 3:
                    resource.Count = Mathf.Ceil(resource.Count * 1.5f);
                    break;
            }
        }
    }
}
