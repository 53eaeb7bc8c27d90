/*
 * Shows or hides a set of objects depending on the level object's animator state, using a bitmask
 * over a list of state names.
 */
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
        int index = System.Array.IndexOf(states, stateName);
        // Bit i of mask selects states[i]. With states {A, B, C} and mask 5 (binary 101), A and C
        // show the objects and B hides them. An unknown name gives index -1 and hides them.
        bool chosen = index >= 0 && (mask & (1 << index)) != 0;
        foreach (var item in _targetObjects)
        {
            item.SetActive(chosen);
        }
    }
}
