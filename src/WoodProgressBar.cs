/*
 * An empty MonoBehaviour: its Start and Update methods do nothing.
 */
using UnityEngine;

public class WoodProgressBar : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
