/*
 * For duration seconds this hides the player, found by tag, and disables the game camera every
 * frame, then restores both and destroys itself; the player is found on one frame and hidden from
 * the next.
 */
using UnityEngine;

public class Cutscene : MonoBehaviour 
{
	public float duration = 5f;

	private float startTime;
	private GameObject player;

	private void Start()
	{
		startTime = Time.time;
	}

	private void Update()
	{
		if(player != null)
		{
			player.SetActive(false);
		}
		else
		{
			player = GameObject.FindWithTag("PLAYER");
		}

		if(GameCamera.main != null)
		{
			GameCamera.main.enabled = false;
		}

		if(Time.time - startTime > duration)
		{
			if(GameCamera.main != null)
			{
				GameCamera.main.enabled = true;
			}

			if(player != null)
			{
				player.SetActive(true);
			}

			Destroy(gameObject);
		}
	}
}
