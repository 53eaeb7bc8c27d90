/*
 * Spawns a food object at spawnPoint, picking its prefab from the persistent MetaHeli resource
 * level, and sets the level object's state to Working once that food object is destroyed. If the
 * state is not Idle at that moment, a coroutine keeps checking until it is, so Working is only
 * ever set from Idle.
 */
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
        int heliLevel = ResourceMarket.GetPersistentResource("MetaHeli");
        GameObject prefab;
        // Levels 1, 2 and 3 pick the 15, 20 and 25 prefabs; 0 or any other value falls back to
        // foodPrefab.
        switch (heliLevel) {
            case 1:
                prefab = foodPrefab15;
                break;
            case 2:
                prefab = foodPrefab20;
                break;
            case 3:
                prefab = foodPrefab25;
                break;
            default:
                prefab = foodPrefab;
                break;
        }
        spawnableObject = Object.Instantiate(prefab, spawnPoint.position, Quaternion.identity).GetComponent<SpawnableObject>();
        spawnableObject.DestroyHandler += OnObjectDestroyed;
    }

    private System.Collections.IEnumerator WaitForAnimationEnding()
    {
        while (levelObject.CurrentStateName != "Idle")
        {
            // Real-time waits keep polling even while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(0.2f);
        }
        levelObject.CurrentStateName = "Working";
    }

    private void OnObjectDestroyed()
    {
        // Detaching first means a later object spawned by Spawn is not tied to this handler twice.
        spawnableObject.DestroyHandler -= OnObjectDestroyed;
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
