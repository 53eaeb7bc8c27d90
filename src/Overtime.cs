/*
 * Adds no behavior: its only method, Start, is empty.
 */
using UnityEngine;

public class Overtime : MonoBehaviour
{
        private void Start()
        {
                
        }
}
