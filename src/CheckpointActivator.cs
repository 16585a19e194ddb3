/*
 * Activates toActivate on the frame the checkpoint on this object becomes current; nothing here
 * switches it off again when current moves on.
 */
using UnityEngine;

public class CheckpointActivator : MonoBehaviour 
{
	public GameObject toActivate;

	private Checkpoint checkpoint;
	private bool lastCurrent;

	private void Start()
	{
		checkpoint = GetComponent<Checkpoint>();
	}

	private void Update()
	{
		if(lastCurrent != checkpoint.isCurrent)
		{
			if(lastCurrent == false)
			{
				toActivate.SetActive(true);
			}
			lastCurrent = checkpoint.isCurrent;
		}
	}
}
