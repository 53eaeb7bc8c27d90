/*
 * Shows only the object in _sprites whose index equals the saved level of resource _name; a level
 * outside the list shows none.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetaSprites : MonoBehaviour
{
    [SerializeField] private string _name;
    [SerializeField] private List<GameObject> _sprites;
    private void OnEnable()
    {
        int level = ResourceMarket.GetPersistentResource(_name);
        for (int i = 0; i < _sprites.Count; i++)
        {
            _sprites[i].SetActive(i == level);
        }
    }
}
