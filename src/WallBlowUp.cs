/*
 * Deactivates this wall's game object when a BlowUp message arrives.
 */
using UnityEngine;

public class WallBlowUp : MonoBehaviour 
{
	void BlowUp()
	{
        gameObject.SetActive(false);
	}
}
