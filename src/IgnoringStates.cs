/*
 * Holds state names chosen in the inspector; the property hands out the list itself, not a copy.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject;
using UnityEngine;

public class IgnoringStates : MonoBehaviour
{
    [StatesListSelector]
    [SerializeField]
    private List<string> states;
    public List<string> States => states;
}
