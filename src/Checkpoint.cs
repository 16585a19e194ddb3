/*
 * Checkpoints form a chain through next, and each one links its successor back to itself at Awake.
 * At Start, a checkpoint that no other lists as next makes itself the shared current. A player
 * entering a checkpoint whose state is still true passes it; when requirePlayerToLand is set, the
 * player must instead stay on it with every wheel grounded. Passing turns state false and moves
 * current to next. Update restyles the listed renderers, objects and particles only when state or
 * current has changed, and passing the last checkpoint eases time to a stop.
 */
using UnityEngine;
using System.Collections;
using rnd = UnityEngine.Random;

public class Checkpoint : MonoBehaviour
{
	public Checkpoint next;
	public float startThrottle = 0.5f;
	public string caption = string.Empty;
	public float textDelay = 0.2f;
	public Color normalColor;
	public Color activeColor;
	public Color inactiveColor;
	public bool requirePlayerToLand;

	public AudioClip music;
	public int exitTipTouch = -1;
	public int exitTipTilt = -1;
	public bool isTerminator;

	public bool deactivateNext;

	public Renderer[] colorRends;
	public Renderer[] switchRends;
	public GameObject[] switchObjects;
	public ParticleSystem[] colorParticles;
	public Transform startOff;

	protected Checkpoint previous;
	protected bool state = true;


	public static Checkpoint current = null;


	public bool isCurrent
	{
		get
		{
			return current == this;
		}
	}


	#region Mono
	private void Awake()
	{
		AwakeCheckpoint();
	}
	
	private void Start()
	{
		StartCheckpoint();
	}
	
	private void OnDisable()
	{
		DisableCheckpoint();
	}
	
	private void OnEnable()
	{
		EnableCheckpoint();
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		OnEnter(col);
	}
	
	public virtual void OnTriggerStay(Collider col)
	{
		OnStay(col);
	}

	private void Update()
	{
		HandleRendering();
	}
	#endregion




	#region Protected
	protected void AwakeCheckpoint()
	{
		if(next != null)
		{
			next.previous = this;
		}
	}

	protected void StartCheckpoint()
	{
		if(previous == null)
		{
			current = this;
		}

		if(deactivateNext && next != null)
		{
			// Hiding next runs its OnDisable, which hides its own next in turn, so the chain goes
			// dark up to a terminator.
			next.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// These hold the current and state seen on the last Update; lastState starts false against
	/// state's true, so the first Update always applies the on look.
	/// </summary>
	Checkpoint lastCurrent;
	bool lastState;

	protected void HandleRendering()
	{
		if(lastState != state)
		{
			if(state)
			{
				for(int i = 0; i < switchRends.Length; i++)
				{
					switchRends[i].enabled = true;
					// Colliders on the switch renderers follow them, so a passed checkpoint's
					// switched parts stop colliding.
					if(switchRends[i].GetComponent<Collider>() != null)
					{
						switchRends[i].GetComponent<Collider>().enabled = true;
					}
				}

				for(int i = 0; i < switchObjects.Length; i++)
				{
					switchObjects[i].SetActive(true);
				}

				for(int i = 0; i < colorRends.Length; i++)
				{
					colorRends[i].material.SetColor("_TintColor", normalColor);
				}

				for(int i = 0; i < colorParticles.Length; i++)
				{
					colorParticles[i].startColor = normalColor;
				}
			}
			else
			{
				for(int i = 0; i < switchRends.Length; i++)
				{
					switchRends[i].enabled = false;
					if(switchRends[i].GetComponent<Collider>() != null)
					{
						switchRends[i].GetComponent<Collider>().enabled = false;
					}
				}

				for(int i = 0; i < switchObjects.Length; i++)
				{
					switchObjects[i].SetActive(false);
				}
				
				for(int i = 0; i < colorRends.Length; i++)
				{
					colorRends[i].material.SetColor("_TintColor", inactiveColor);
				}

				for(int i = 0; i < colorParticles.Length; i++)
				{
					colorParticles[i].startColor = inactiveColor;
				}
			}

			lastState = state;
		}

		// This runs after the state block so its colors win; the current checkpoint gets
		// activeColor and its switch parts shown, while colliders keep what the state block set.
		if(lastCurrent != current)
		{
			if(isCurrent)
			{
				for(int i = 0; i < switchRends.Length; i++)
				{
					switchRends[i].enabled = true;
				}
				
				for(int i = 0; i < switchObjects.Length; i++)
				{
					switchObjects[i].SetActive(true);
				}

				for(int i = 0; i < colorRends.Length; i++)
				{
					colorRends[i].material.SetColor("_TintColor", activeColor);
				}

				for(int i = 0; i < colorParticles.Length; i++)
				{
					colorParticles[i].startColor = activeColor;
				}
			}
			else if(state)
			{
				for(int i = 0; i < colorRends.Length; i++)
				{
					colorRends[i].material.SetColor("_TintColor", normalColor);
				}

				for(int i = 0; i < colorParticles.Length; i++)
				{
					colorParticles[i].startColor = normalColor;
				}
			}
			else
			{
				for(int i = 0; i < colorRends.Length; i++)
				{
					colorRends[i].material.SetColor("_TintColor", inactiveColor);
				}

				for(int i = 0; i < colorParticles.Length; i++)
				{
					colorParticles[i].startColor = inactiveColor;
				}
			}
			
			lastCurrent = current;
		}
	}

	protected void DisableCheckpoint()
	{
		// Enabling or disabling next triggers the same handler there, so the change walks down the
		// chain until a terminator or the end.
		if(next != null)
		{
			if(!isTerminator)
			{
				next.gameObject.SetActive(false);
			}
		}
	}
	
	protected void EnableCheckpoint()
	{
		if(next != null)
		{
			if(!isTerminator)
			{
				next.gameObject.SetActive(true);
			}
		}
	}

	private IEnumerator EndLevel()
	{
		yield return new WaitForSeconds(1f);
		Debug.Log("Ending level");
		StartCoroutine(StopTime());
	}

	private IEnumerator StopTime()
	{
		while(Time.timeScale > 0)
		{
			// Scaled deltaTime divided by timeScale is about the real frame time, so at 60 frames
			// per second each step takes roughly 0.017 off and the scale reaches zero in about one
			// real second.
			Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0f, Time.deltaTime * 1f / Time.timeScale);
			yield return null;
		}
	}

	public bool GetState()
	{
		return state;
	}

	#endregion

	public virtual void OnDrawGizmos()
	{
		if(Application.isEditor)
		{
			Gizmos.color = Color.blue;
			
			// A blue line and small sphere join a checkpoint to its next; a larger red sphere
			// marks the last, and both spheres are sized by the local x scale.
			if(next != null)
			{
				Gizmos.DrawLine(transform.position, next.transform.position);
				Gizmos.DrawSphere(transform.position, 5f * transform.localScale.x);
			}
			else
			{
				Gizmos.color = Color.red;
				Gizmos.DrawSphere(transform.position, 10f * transform.localScale.x);
			}
		}
	}

 	protected void OnEnter(Collider col)
	{
		if(state)
		{
			if(col.tag == "PLAYER")
			{
				if(!requirePlayerToLand)
				{
					Pass();
				}
			}
		}
	}

	protected void OnStay(Collider col)
	{
		// It passes only on a physics step with every wheel of the player's vehicle grounded; a
		// wheel in the air returns and waits for the next step.
		if(state && requirePlayerToLand && col.tag == "PLAYER")
		{
			foreach(EVP.WheelData wheelData in col.GetComponent<EVP.VehicleController>().wheelData)
			{
				if(!wheelData.wheel.wheelCollider.isGrounded)
				{
					return;
				}
			}

			Pass();
		}
	}

	/// <summary>
	/// The player passes this checkpoint: it goes off and the next one becomes current. Passing
	/// the last one ends the level.
	/// </summary>
	private void Pass()
	{
		state = false;
		// Every checkpoint sees current change on its next Update and restyles; after the last one
		// is passed, current is null and none shows activeColor.
		current = next;

		if(next == null)
		{
			StartCoroutine(EndLevel());
		}
	}
}
