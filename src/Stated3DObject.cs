using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Stated3DObjectsGroup))]
public class Stated3DObject : MonoBehaviour
{
    [SerializeField] List<GameObject> _targetObjects;

    [SerializeField, HideInInspector] internal string[] states;
    [SerializeField, HideInInspector] internal int mask = 1;

    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void CheckState(string stateName)
    {
        foreach (var item in _targetObjects)
        {
        }
    }
}
