// Stand-in for the rest of Edy's Vehicle Physics (EVP), which no registry serves: the controller
// holds the inputs that PlayerInput writes and the wheels it reads. No vehicle physics is rebuilt;
// the host moves the car and sets whether each wheel is on the ground.
using System;
using UnityEngine;

namespace EVP
{
	public class VehicleController : MonoBehaviour
	{
		public float steerInput;
		public float throttleInput;
		public float brakeInput;
		public float handbrakeInput;

		public WheelData[] wheelData = new WheelData[0];

		/// <summary>
		/// The forward speed of the vehicle's Rigidbody, negative when rolling back.
		/// </summary>
		public float speed
		{
			get
			{
				return Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.forward);
			}
		}
	}

	public class WheelData
	{
		public Wheel wheel;
	}

	[Serializable]
	public class Wheel
	{
		public WheelCollider wheelCollider;
	}

	public class TireMarksRenderer : MonoBehaviour
	{
	}

	public class TireParticleEmitter : MonoBehaviour
	{
	}
}
