using UnityEngine;

public class Airdrop : TriggeredLevelObject
{
    [SerializeField]
    private Transform spawnPoint;
    [SerializeField]
    private GameObject foodPrefab;
    [SerializeField]
    private GameObject foodPrefab15;
    [SerializeField]
    private GameObject foodPrefab20;
    [SerializeField]
    private GameObject foodPrefab25;
    private SpawnableObject spawnableObject;
    public void Spawn()
    {
        int num = ResourceMarket.GetPersistentResource("MetaHeli");
        GameObject gameObject = null;
        switch (num) {
            case 1:
                gameObject = foodPrefab15;
                break;
            case 2:
                gameObject = foodPrefab20;
                break;
            case 3:
                gameObject = foodPrefab25;
                break;
            default:
                gameObject = foodPrefab;
                break;
        }
        GameObject gameObject2 = Object.Instantiate(gameObject, spawnPoint.position, Quaternion.identity);
        spawnableObject = gameObject2.GetComponent<SpawnableObject>();
        spawnableObject.DestroyHandler += new System.Action(OnObjectDestroyed);
    }

    private System.Collections.IEnumerator WaitForAnimationEnding()
    {
        while (levelObject.CurrentStateName != "Idle")
        {
            yield return new WaitForSecondsRealtime(0.2f);
        }
        levelObject.CurrentStateName = "Working";
    }

    private void OnObjectDestroyed()
    {
        spawnableObject.DestroyHandler -= new System.Action(OnObjectDestroyed);
        if (levelObject.CurrentStateName == "Idle")
        {
            levelObject.CurrentStateName = "Working";
        }
        else 
        {
            StartCoroutine(WaitForAnimationEnding());
        }
    }
}
