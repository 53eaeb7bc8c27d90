/*
 * Creates a single instance of a prefab as a child of this object on request.
 */
using UnityEngine;

public class SpecialSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject _prefab;

    private GameObject _gameObject;

    public void Spawn()
    {
        // A destroyed instance tests as false, so a new one can be spawned after the previous one
        // is gone.
        if (_gameObject)
        {
            return;
        }

        _gameObject = Instantiate(_prefab, transform);
    }
}
