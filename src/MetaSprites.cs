using System.Collections.Generic;
using UnityEngine;

public class MetaSprites : MonoBehaviour
{
    [SerializeField] private string _name;
    [SerializeField] private List<GameObject> _sprites;
    private void OnEnable()
    {
    }
}
