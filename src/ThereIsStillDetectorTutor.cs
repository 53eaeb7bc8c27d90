/*
 * Only holds a GameObject reference set in the Inspector and has no behavior.
 */
using UnityEngine;

public class ThereIsStillDetectorTutor : MonoBehaviour
{
    public GameObject thereIsStill;
}
