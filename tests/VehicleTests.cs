/*
 * Tests a car assembled in code: a PlayerInput on an object with a Rigidbody, a VehicleController
 * and four wheel colliders. Each test sets shared static input and ad state, advances simulated
 * time with Engine.Frame or Engine.Frames, and then checks the controller's inputs, the tail-light
 * colour, the fuel UI, the ad calls or the respawn positions. BuildCar must run first in each
 * vehicle test because it resets the statics that other tests leave changed. The ground-material
 * lookup is tested on its own.
 */
using EVP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VehicleTests : EngineTest
{
	/// <summary>
	/// Gives the car every field these tests read and four grounded wheels, then sets tilt, touch
	/// throttle and touch steer back to neutral so values from an earlier test cannot leak in.
	/// </summary>
	static PlayerInput BuildCar()
	{
		PlayerInput player = Add<PlayerInput>("Car");
		player.gameObject.AddComponent<Rigidbody>();
		VehicleController vehicle = player.gameObject.AddComponent<VehicleController>();
		vehicle.wheelData = new WheelData[4];
		for(int i = 0; i < 4; i++)
		{
			WheelCollider wheel = new GameObject("Wheel").AddComponent<WheelCollider>();
			wheel.isGrounded = true;
			vehicle.wheelData[i] = new WheelData { wheel = new Wheel { wheelCollider = wheel } };
		}
		player.controls = new GameObject("Controls");
		player.fuelScreen = Make("FuelScreen");
		player.fuelBar = Add<Image>("FuelBar");
		player.resetButton = Make("ResetButton");
		player.tailLightsMaterial = new Material();
		player.tailLightsOnColor = Color.red;
		player.tailLightsOffColor = Color.black;
		Activate(player);
		Game.useTilt = false;
		Inputs.touchThrottle = 0f;
		Inputs.touchSteer = Vector2.zero;
		return player;
	}

	[Fact]
	public void VehicleInputDrivesBrakesReversesAndYawsInTheAir()
	{
		PlayerInput player = BuildCar();
		VehicleController vehicle = player.GetComponent<VehicleController>();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		Inputs.touchSteer = new Vector2(0.5f, 0f);
		Input.SetAxis("Jump", 1f);

		// throttle, forward speed, then the vehicle's throttle and brake
		float[][] cases = { new float[] { 1f, 0f, 1f, 0f }, new float[] { -1f, 5f, 0f, 1f }, new float[] { -1f, 0f, -1f, 0f }, new float[] { 1f, -5f, 0f, 1f } };
		foreach(float[] c in cases)
		{
			Inputs.touchThrottle = c[0];
			rb.velocity = new Vector3(0f, 0f, c[1]);
			Engine.Frames(2, 0.02f);
			Assert.Equal(c[2], vehicle.throttleInput);
			Assert.Equal(c[3], vehicle.brakeInput);
			// Tail lights glow red exactly when the brake is applied, and are black otherwise.
			Assert.Equal(c[3] > 0f ? Color.red : Color.black, player.tailLightsMaterial.GetColor("_Emission"));
		}
		Assert.Equal(0.5f, vehicle.steerInput);
		Assert.Equal(1f, vehicle.handbrakeInput);
		// While the wheels are grounded, steering and the Jump axis leave angular velocity at
		// zero.
		Assert.Equal(Vector3.zero, rb.angularVelocity);

		foreach(WheelData wheelData in vehicle.wheelData)
		{
			wheelData.wheel.wheelCollider.isGrounded = false;
		}
		Engine.Frames(2, 0.5f);
		// With no wheel grounded, a steer of 0.5 becomes a yaw rate of 0.5 about y.
		Assert.Equal(new Vector3(0f, 0.5f, 0f), rb.angularVelocity);
	}

	[Fact]
	public void FuelDrainsFasterWithThrottleAndRefuelBringsItBackBehindAnAd()
	{
		PlayerInput player = BuildCar();
		VehicleController vehicle = player.GetComponent<VehicleController>();
		AdMobAndroid.bannerUp = AdMobAndroid.interstitialReady = false;
		Engine.Frame(6f);
		// Idle drain lowers the fill by 0.1/3 over 6 s. Full throttle then lowers it a further
		// 0.3/3 over 12 s.
		Assert.Equal(2.9f / 3f, player.fuelBar.fillAmount, 4);
		Inputs.touchThrottle = 1f;
		Engine.Frames(2, 6f);
		Assert.Equal(2.6f / 3f, player.fuelBar.fillAmount, 4);

		Engine.Frames(13, 6f);
		Assert.Equal(0f, player.fuelBar.fillAmount);
		// An empty tank forces the throttle to 0 and the brake to 1.
		Assert.Equal(0f, vehicle.throttleInput);
		Assert.Equal(1f, vehicle.brakeInput);
		Assert.True(player.fuelScreen.activeSelf);
		Assert.False(player.controls.activeSelf);
		Assert.True(AdMobAndroid.bannerUp);
		AdMobAndroid.destroyBanner();
		Engine.Frame(6f);
		// After the banner is destroyed, a further frame does not bring it back.
		Assert.False(AdMobAndroid.bannerUp);

		AdMobAndroid.requestInterstital("unit");
		player.Refuel();
		// Refuel uses up the requested interstitial.
		Assert.False(AdMobAndroid.isInterstitalReady());
		Assert.False(player.fuelScreen.activeSelf);
		Assert.True(player.controls.activeSelf);
		Engine.Frame(0.6f);
		// The tank is full again, less idle drain over 0.6 s: 3 − 0.01 gives 2.99/3.
		Assert.Equal(2.99f / 3f, player.fuelBar.fillAmount, 4);

		AdMobAndroid.createBanner(AdMobAndroidAd.SmartBanner, AdMobAdPlacement.BottomCenter);
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		player.Refuel();
		Assert.False(AdMobAndroid.bannerUp);
		// With a banner up and a carrier connection, Refuel removes the banner and leaves an
		// interstitial ready.
		Assert.True(AdMobAndroid.isInterstitalReady());
	}

	[Fact]
	public void RespawnGoesOneRoadSnapshotFurtherBackEachPress()
	{
		PlayerInput player = BuildCar();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		WheelCollider wheel = player.GetComponent<VehicleController>().wheelData[0].wheel.wheelCollider;
		rb.velocity = new Vector3(0f, 0f, 4f);
		for(int z = 0; z <= 8; z += 2)
		{
			// The last sample, at z 8, is airborne, so it must not become a respawn point.
			wheel.isGrounded = z < 8;
			player.transform.position = new Vector3(0f, 0f, z);
			Engine.Frame(0.5f);
		}
		// The reset button stays hidden while the car is moving.
		Assert.False(player.resetButton.activeSelf);

		rb.velocity = Vector3.zero;
		Engine.Frame(0.02f);
		Assert.True(player.resetButton.activeSelf);
		foreach(float z in new float[] { 6f, 4f, 2f, 6f })
		{
			Input.PressKey(KeyCode.R);
			Engine.Frame(0.02f);
			// Each press moves the car one grounded snapshot further back and 1 unit up. After z 2
			// it wraps to z 6.
			Assert.Equal(new Vector3(0f, 1f, z), player.transform.position);
		}
		player.Respawn();
		// A direct Respawn call continues the same cycle and hides the button.
		Assert.Equal(new Vector3(0f, 1f, 4f), player.transform.position);
		Assert.False(player.resetButton.activeSelf);
	}

	[Fact]
	public void GroundMaterialIsTheEntryForItsPhysicMaterialOrNull()
	{
		GroundMaterialManager manager = new GameObject().AddComponent<GroundMaterialManager>();
		PhysicMaterial asphalt = new PhysicMaterial();
		PhysicMaterial grass = new PhysicMaterial();
		manager.groundMaterials = new GroundMaterial[] { new GroundMaterial { physicMaterial = asphalt }, new GroundMaterial { physicMaterial = grass } };

		Assert.Same(manager.groundMaterials[1], manager.GetGroundMaterial(grass));
		// A separate instance is not matched, even one with default settings.
		Assert.Null(manager.GetGroundMaterial(new PhysicMaterial()));
	}
}
