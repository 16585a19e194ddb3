/*
 * Destroys toDestroy delay seconds after a PLAYER-tagged object enters; a delay of zero or less
 * destroys it at once.
 */
using UnityEngine;
using System.Collections;

public class TriggerDestroyer : MonoBehaviour 
{
	public GameObject toDestroy;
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
		if(time > 0)
		{
			yield return new WaitForSeconds(time);
		}

		Destroy(toDestroy);
	}
}
