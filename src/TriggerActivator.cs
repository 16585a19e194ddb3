/*
 * Activates toActivate when an object tagged PLAYER enters this trigger.
 */
using UnityEngine;

public class TriggerActivator : MonoBehaviour 
{
	public GameObject toActivate;

	private void OnTriggerEnter(Collider col)
	{
		if(col.tag == "PLAYER")
		{
			toActivate.SetActive(true);
		}
	}
}
