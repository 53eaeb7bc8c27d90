/*
 * When its own LevelObject changes state to "Avalanching", this component spawns a new crate from
 * the prefab at each existing crate's position. After 15 seconds it destroys the old crates,
 * stores the new ones in their slots and sets the state back to "Waiting". Events for other
 * objects, other subtypes or other states are ignored.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using UnityEngine;

namespace Level
{
    public class Avalanche : MonoBehaviour
    {
        [SerializeField] private GameObject[] crates;
        [SerializeField] private GameObject cratesPrefab;

        private LevelObject _levelObject;
        private GameObject[] newCrates;
        
        private void OnEnable()
        {
            _levelObject = GetComponent<LevelObject>();
            newCrates = new GameObject[crates.Length];
            Belmera.Utils.Singleton.SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnEvent);
        }

        private void OnDisable()
        {
            Belmera.Utils.Singleton.SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnEvent);
        }

        private void OnEvent(LevelObjectEvent e)
        {
            if (e.Target != _levelObject)
            {
                return;
            }
            
            if (e.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }

            if (e.Target.CurrentState.Name != "Avalanching")
            {
                return;
            }
            
            StartCoroutine(DoAvalanche());
        }

        private IEnumerator DoAvalanche()
        {
            for (int i = 0; i < crates.Length; ++i)
            {
                // Unity objects that are destroyed compare as false, so empty or already destroyed
                // slots get no replacement.
                if (!crates[i])
                {
                    newCrates[i] = null;
                    continue;
                }
                
                // The new crates spawn immediately, so old and new crates overlap during the wait.
                newCrates[i] = Instantiate(cratesPrefab, crates[i].transform.position, Quaternion.identity);
            }

            yield return new WaitForSeconds(15);
            
            for (int i = 0; i < crates.Length; ++i)
            {
                // Slots are replaced only if the old crate still exists when the wait ends.
                if (crates[i])
                {
                    Destroy(crates[i].gameObject);
                    crates[i] = newCrates[i];
                }
            }
            
            // Any state event raised by this change is ignored by OnEvent, because only
            // "Avalanching" starts a run.
            _levelObject.CurrentStateName = "Waiting";
        }
    }
}
