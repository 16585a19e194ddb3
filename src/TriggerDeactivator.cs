/*
 * Deactivates toActivate delay seconds after a PLAYER-tagged object enters; each entry starts its
 * own timer.
 */
using UnityEngine;
using System.Collections;

public class TriggerDeactivator : MonoBehaviour 
{
	public GameObject toActivate;
	public float delay = 0.2f;

	private void OnTriggerEnter(Collider col)
	{
		if(col.tag == "PLAYER")
		{
			StartCoroutine(Disable(delay));
		}
	}

	private IEnumerator Disable(float time)
	{
		// A delay of zero or less deactivates in the same frame, without waiting.
		if(time > 0)
		{
			yield return new WaitForSeconds(time);
		}

		toActivate.SetActive(false);
	}
}
