/*
 * Boosts along the car's forward axis while speed is under maxVelocity. Impulse mode adds value to
 * velocity once per key press, and Acceleration mode adds value per second squared on every
 * physics step the key is held.
 */
using UnityEngine;

public class VehicleNitro : MonoBehaviour 
{
	Rigidbody m_rigidbody;

	public Mode mode;

	public float value = 10f;
	public float maxVelocity = 50f;

	public KeyCode key = KeyCode.N;

	void OnEnable()
	{
		m_rigidbody = GetComponent<Rigidbody>();
	}

	void Update()
	{
		if(mode == Mode.Impulse && Input.GetKeyDown(key))
		{
			// The cap is checked before the push, so a car moving straight ahead at 45 with value
			// 10 ends near 55 after an impulse.
			if(m_rigidbody.velocity.magnitude < maxVelocity)
			{
				m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.VelocityChange);
			}
		}
	}

	void FixedUpdate()
	{
		if(mode == Mode.Acceleration && Input.GetKey(key))
		{
			if(m_rigidbody.velocity.magnitude < maxVelocity)
			{
				m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.Acceleration);
			}
		}
	}

	public enum Mode{
		Acceleration,
		Impulse
	}
}
