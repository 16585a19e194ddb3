/*
 * Feeds the shared inputs to the vehicle while burning a 3-unit fuel tank and recording recent
 * grounded poses to respawn on. FixedUpdate drains fuel, splits one throttle axis into drive,
 * reverse and brake, and adds steering torque in the air. At zero fuel it holds full brake and
 * shows the fuel screen with an ad banner until Refuel. Update samples poses and offers a reset
 * when the car is stuck.
 */
using UnityEngine;
using System.Collections.Generic;
using EVP;

public class PlayerInput : MonoBehaviour 
{
	public Material tailLightsMaterial;
	public Color tailLightsOnColor;
	public Color tailLightsOffColor;
	EVP.VehicleController target;
	public GameObject controls;
	public GameObject fuelScreen;
	public UnityEngine.UI.Image fuelBar;
	public GameObject resetButton;

	List<Vector3> capturedPos = new List<Vector3>();
	List<Quaternion> capturedRot = new List<Quaternion>();
	float captureTimer;
	int captureIndex;
	float fuel = 3;
	Rigidbody rb;
	bool collision;
	bool isInAir;

	void Start () 
	{
		target = GetComponent<EVP.VehicleController>();
		rb = GetComponent<Rigidbody>();

		capturedPos.Add(transform.position);
		capturedRot.Add(transform.rotation);
	}

	public void Refuel()
	{
		AdMobAndroid.destroyBanner();
		fuel = 3;
		fuelScreen.SetActive(false);
		controls.SetActive(true);

		if(AdMobAndroid.isInterstitalReady())
		{
			AdMobAndroid.displayInterstital();
		}

		if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || 
			Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
		}
	}

	void OnCollisionEnter()
	{
		collision = true;
	}

	void OnCollisionExit()
	{
		collision = false;
	}

	void FixedUpdate () 
	{
		// Drain is 1/60 per second at zero throttle and 1/30 at full, so a full tank lasts from
		// 180 down to 90 seconds.
		fuel = Mathf.MoveTowards(fuel, 0, Time.deltaTime / Mathf.Lerp(60, 30, Mathf.Abs(target.throttleInput)));
		fuelBar.fillAmount = fuel / 3f;

		if(tailLightsMaterial != null)
		{
			tailLightsMaterial.SetColor("_Emission", (target.brakeInput > 0)? tailLightsOnColor : tailLightsOffColor);
		}

		if(fuel == 0)
		{
			target.steerInput = 0;
			target.throttleInput = 0;
			target.brakeInput = 1;

			if(!fuelScreen.activeSelf)
			{
				AdMobAndroid.createBanner(AdMobAndroidAd.SmartBanner, AdMobAdPlacement.BottomCenter);
				fuelScreen.SetActive(true);
				controls.SetActive(false);
			}

			return;
		}

		float steerV = Mathf.Clamp(Inputs.steer.x, -1f, 1f);
		float accelV = Mathf.Clamp01(Inputs.throttle);
		float brakeV = Mathf.Clamp01(-Inputs.throttle);
		float throttle = 0;
		float brake = 0;
		float speedThreshold = 0.1f;
		float inputThreshold = 0.1f;

		// While moving forward, the axis splits into throttle and brake; near standstill a
		// negative axis reverses, so −0.5 gives throttle −0.5; pushing forward while rolling back
		// brakes instead.
		if(target.speed > speedThreshold)
		{
			throttle = accelV;
			brake = brakeV;
		}
		else if(brakeV > inputThreshold)
		{
			throttle = -brakeV;
			brake = 0f;
		}
		else if(accelV > inputThreshold)
		{
			if(target.speed < -speedThreshold)
			{
				throttle = 0;
				brake = accelV;
			}
			else
			{
				throttle = accelV;
				brake = 0;
			}
		}

		target.steerInput = steerV;
		target.throttleInput = throttle;
		target.brakeInput = brake;
		target.handbrakeInput = Input.GetAxis("Jump");

		if(isInAir)
		{
			// Steering torque in the air stops being added once local yaw spin reaches 10 radians
			// per second.
			if(Mathf.Abs(transform.InverseTransformVector(rb.angularVelocity).y) < 10f)
			{
				rb.AddTorque(transform.up * target.steerInput * rb.mass * 2f);
			}
		}
	}

	void Update()
	{
		bool air = false;
		int numWheelsInAir = 0;

		foreach(EVP.WheelData wheelData in target.wheelData)
		{
			if(!(wheelData.wheel.wheelCollider.isGrounded))
			{
				air = true;
				numWheelsInAir++;
			}
		}

		// Air control needs all four wheels off the ground, while the reset check needs only one.
		isInAir = (numWheelsInAir == 4);

		if(rb.velocity.magnitude <= 0.05f && air)
		{
			if(!resetButton.activeSelf)
			{
				resetButton.SetActive(true);
			}
			if(Input.GetKeyDown(KeyCode.R))
			{
				Respawn();
			}
		}
		else
		{
			resetButton.SetActive(false);
			if(captureTimer < Time.time)
			{
				if(air == false)
				{
					// A pose within 1.5 units of the last one is skipped, returning before the
					// timer or trim, so it is retried on the next frame.
					if(capturedPos.Count > 0 && Vector3.Distance(transform.position, capturedPos[capturedPos.Count - 1]) < 1.5f)
					{
						return;
					}

					capturedPos.Add(transform.position);
					capturedRot.Add(transform.rotation);
					captureTimer = Time.time + 0.4f;
				}

				if(capturedPos.Count >= 6)
				{
					capturedPos.RemoveAt(0);
					capturedRot.RemoveAt(0);
				}
			}
		}
	}

	public void Respawn()
	{
		// Each call goes one pose further back and wraps before the oldest: with five poses it
		// cycles through the newest four, placing the car one unit above each.
		transform.position = capturedPos[capturedPos.Count - 1 - captureIndex] + Vector3.up;
		resetButton.SetActive(false);
		transform.rotation = capturedRot[capturedPos.Count - 1 - captureIndex];
		captureIndex++;

		if(captureIndex >= capturedPos.Count - 1)
		{
			captureIndex = 0;
		}
	}
}
