// The start: plays Unity's part for the game's scripts on the engine stand-in. It builds the objects
// the menu and the level scene would hold, the way Unity loads a scene (objects inactive, fields
// set, then activated), steps frames and presses the buttons and keys as a player would.
using System;
using EVP;
using RENNOVIA;
using RENNOVIA.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each object starts inactive, so adding components only constructs them. Awake and OnEnable wait
/// until the caller has filled in the fields and calls SetActive(true), as a loaded scene would.
/// </summary>
static class Program
{
	static GameObject car;
	static GameObject[] checkpoints;
	static ThrottleButton gas;

	static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach(Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	static void Main()
	{
		// The menu: the intro, then the options.
		GameObject background = Make("Background", typeof(RawImage), typeof(IntroBackgroundTransition));
		IntroBackgroundTransition intro = background.GetComponent<IntroBackgroundTransition>();
		// With both tangents 0, the Hermite curve eases in and out: time 0.25 gives about 0.16,
		// 0.5 gives 0.5, and times past 1 hold at 1.
		intro.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		intro.button = Make("MenuButton", typeof(Image)).GetComponent<Image>();
		intro.logo = (RectTransform)Make("Logo", typeof(RectTransform)).transform;
		intro.button.gameObject.SetActive(true);
		intro.logo.gameObject.SetActive(true);
		background.SetActive(true);
		// Six samples of 25 frames of 0.02 s each, so the prints come half a second apart, three
		// seconds in all.
		for(int i = 0; i < 6; i++)
		{
			Engine.Frames(25, 0.02f);
			Console.WriteLine("Intro at {0:F1} s: background {1}, scale {2}, logo shown {3}, menu button alpha {4:F2}", Time.time,
				background.GetComponent<RawImage>().color, background.transform.localScale, intro.logo.gameObject.activeSelf, intro.button.color.a);
		}

		GameObject options = Make("Options", typeof(OptionsUI));
		OptionsUI optionsUI = options.GetComponent<OptionsUI>();
		optionsUI.touchTick = Make("TouchTick");
		optionsUI.tiltTick = Make("TiltTick");
		SetSensitivityButton up = Make("SensitivityUp", typeof(SetSensitivityButton)).GetComponent<SetSensitivityButton>();
		// The Image goes on the sensitivity button's own object, so the alpha printed later is
		// that button's. The Button added next is the one whose enabled flag is printed.
		optionsUI.tiltControls = new Image[] { up.gameObject.AddComponent<Image>() };
		up.gameObject.AddComponent<Button>();
		Text label = Make("Sensitivity", typeof(Text), typeof(SensitivityText)).GetComponent<Text>();
		optionsUI.tiltTexts = new Text[] { label };
		SetControlsButton touch = Make("Touch", typeof(Image), typeof(SetControlsButton)).GetComponent<SetControlsButton>();
		SetControlsButton tilt = Make("Tilt", typeof(Image), typeof(SetControlsButton)).GetComponent<SetControlsButton>();
		tilt.isTilt = true;
		SoundButton sound = Make("Sound", typeof(Image), typeof(SoundButton)).GetComponent<SoundButton>();
		sound.soundOn = new Sprite { name = "speaker" };
		sound.soundOff = new Sprite { name = "speaker crossed out" };
		// These are activated only after every field is set. The two ticks are listed through
		// their transforms because the array holds components.
		foreach(Component c in new Component[] { optionsUI, up, label, touch, tilt, sound, optionsUI.touchTick.transform, optionsUI.tiltTick.transform })
		{
			c.gameObject.SetActive(true);
		}

		// A frame follows each click so that per-frame code has run once before the state is
		// printed.
		tilt.Click();
		Engine.Frame(0.02f);
		Console.WriteLine("Tilt chosen: useTilt {0}, tilt tick {1}, sensitivity button alpha {2}", Game.useTilt, optionsUI.tiltTick.activeSelf, optionsUI.tiltControls[0].color.a);
		touch.Click();
		Engine.Frame(0.02f);
		Console.WriteLine("Touch chosen: useTilt {0}, touch tick {1}, sensitivity button alpha {2}, clickable {3}", Game.useTilt, optionsUI.touchTick.activeSelf,
			optionsUI.tiltControls[0].color.a, up.GetComponent<Button>().enabled);
		// The shared static is set directly, so the label printed after the two clicks shows what
		// the buttons make of a start at 9.
		Game.tiltSensitivity = 9;
		up.Click();
		up.Click();
		Engine.Frame(0.02f);
		Console.WriteLine("Sensitivity 9, up twice: label shows {0}", label.text);
		sound.Click();
		Engine.Frame(0.02f);
		Console.WriteLine("Sound toggled: enabled {0}, sprite {1}, volume {2}", Game.soundEnabled, sound.GetComponent<Image>().sprite.name, AudioListener.volume);
		// A second toggle leaves sound as it was before the level starts.
		sound.Click();

		// The level, as scene 0.
		Engine.scenes.Add(BuildLevel);
		Application.LoadLevel(0);
		Console.WriteLine("Level loaded; the menu is gone: {0}", background == null);
		PlayerInput player = car.GetComponent<PlayerInput>();
		VehicleController vehicle = car.GetComponent<VehicleController>();

		// Pointer down, then up a few steps later, stands for a finger holding the gas. Between
		// them, Drive moves the car by whatever throttle the vehicle reports.
		gas.OnPointerDown(new PointerEventData());
		// If throttle sits at 1, Drive moves 20 units a second, so 1.5 s covers about 30 units
		// along z and passes the first checkpoint at z 20.
		Drive(1.5f);
		Console.WriteLine("Throttle held: vehicle throttle {0:F2}, car at {1}, current checkpoint {2}", vehicle.throttleInput, car.transform.position, Checkpoint.current.gameObject.name);
		Drive(1f);
		gas.OnPointerUp(new PointerEventData());
		Drive(1f);
		Console.WriteLine("Throttle released: vehicle throttle {0:F2}, car at {1}, current checkpoint {2}", vehicle.throttleInput, car.transform.position, Checkpoint.current.gameObject.name);

		// Stuck on its side: a wheel off the ground and stopped.
		vehicle.wheelData[0].wheel.wheelCollider.isGrounded = false;
		Engine.Frame(0.02f);
		Console.WriteLine("Stuck: reset button shown {0}", player.resetButton.activeSelf);
		Input.PressKey(KeyCode.R);
		Engine.Frame(0.02f);
		Console.WriteLine("R pressed: car respawned at {0}", car.transform.position);
		Input.PressKey(KeyCode.R);
		Engine.Frame(0.02f);
		Console.WriteLine("R pressed again: car at {0}", car.transform.position);
		vehicle.wheelData[0].wheel.wheelCollider.isGrounded = true;

		// Forty frames of 5 s each give 200 s of game time in few steps with no driving, long
		// enough for the fuel print that follows.
		Engine.Frames(40, 5f);
		Console.WriteLine("Fuel ran out: bar {0:F2}, brake {1}, fuel screen {2}, banner {3}, controls shown {4}", player.fuelBar.fillAmount, vehicle.brakeInput,
			player.fuelScreen.activeSelf, AdMobAndroid.bannerUp, player.controls.activeSelf);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		player.Refuel();
		Engine.Frame(0.02f);
		Console.WriteLine("Refuelled: bar {0:F2}, banner {1}, interstitial requested {2}, controls shown {3}", player.fuelBar.fillAmount, AdMobAndroid.bannerUp,
			AdMobAndroid.isInterstitalReady(), player.controls.activeSelf);

		// The stub's FindWithTag matches only active objects, so the bird must already be active.
		SplineFollower follower = GameObject.FindWithTag("Follower").GetComponent<SplineFollower>();
		TubeGenerator tube = follower.computer.GetComponent<TubeGenerator>();
		Console.WriteLine("Follower on the spline at {0}, facing {1}; tube of {2} vertices", follower.transform.position, follower.transform.forward, tube.mesh.vertices.Length);
		// Changing the side count and then stepping a frame shows whether the generator rebuilds
		// its mesh from the new value.
		tube.sides = 6;
		Engine.Frame(0.5f);
		Console.WriteLine("Follower half a second later at {0}; tube with 6 sides has {1} vertices", follower.transform.position, tube.mesh.vertices.Length);

		gas.OnPointerDown(new PointerEventData());
		Drive(1.5f);
		gas.OnPointerUp(new PointerEventData());
		// The last checkpoint has no next, so current may be null here and is printed as none.
		Console.WriteLine("Last checkpoint passed, current {0}", Checkpoint.current == null ? "none" : Checkpoint.current.gameObject.name);
		for(int i = 0; i < 4; i++)
		{
			Engine.Frames(20, 0.02f);
			Console.WriteLine("Level end: time scale {0:F2}", Time.timeScale);
		}

		Input.PressKey(KeyCode.Escape);
		Engine.Frame(0.02f);
		// The QuitDialog built in the level is itself an active QuitButton, so the opened copy is
		// picked out by the (Clone) suffix that Clone adds to names.
		QuitButton quit = (QuitButton)Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(QuitButton)), b => ((QuitButton)b).gameObject.name.EndsWith("(Clone)"));
		Console.WriteLine("Escape: quit dialog {0} opened", quit.gameObject.name);
		quit.Click();
		Console.WriteLine("Quit pressed: the application quits {0}", Application.quitCalled);
	}

	/// <summary>
	/// Moves the car by its vehicle's throttle, as the vehicle physics would, and sends the
	/// checkpoints the player's trigger contacts.
	/// </summary>
	static void Drive(float seconds)
	{
		// The float step gathers rounding, so the loop can run one step more than seconds / 0.02
		// (75 for 1.5 s).
		for(float t = 0f; t < seconds; t += 0.02f)
		{
			Engine.Frame(0.02f);
			Rigidbody rb = car.GetComponent<Rigidbody>();
			Vector3 before = car.transform.position;
			// No physics runs here. Velocity is set from throttle at 20 units a second along the
			// car's facing, and the position is moved by velocity times the frame time.
			rb.velocity = car.transform.forward * car.GetComponent<VehicleController>().throttleInput * 20f;
			car.transform.position += rb.velocity * Time.deltaTime;
			foreach(GameObject checkpoint in checkpoints)
			{
				// A checkpoint fires only on the step whose move carries the car from below its z
				// to at or past it, and only while active, so each is entered once per pass.
				if(checkpoint.activeInHierarchy && before.z < checkpoint.transform.position.z && car.transform.position.z >= checkpoint.transform.position.z)
				{
					checkpoint.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
				}
			}
		}
	}

	static void BuildLevel()
	{
		GameObject camera = Make("Camera", typeof(Camera), typeof(GameCamera));
		camera.tag = "MainCamera";

		GameObject controls = Make("Controls");
		gas = Make("Gas", typeof(Image), typeof(ThrottleButton)).GetComponent<ThrottleButton>();
		gas.idealThrottle = 1f;
		// With the gas parented under the controls, hiding the controls also deactivates the gas,
		// since activeInHierarchy follows the parent.
		gas.transform.parent = controls.transform;

		car = Make("Car", typeof(Rigidbody), typeof(Collider), typeof(VehicleController), typeof(PlayerInput));
		car.tag = "PLAYER";
		VehicleController vehicle = car.GetComponent<VehicleController>();
		vehicle.wheelData = new WheelData[4];
		for(int i = 0; i < 4; i++)
		{
			WheelCollider wheel = Make("Wheel" + i, typeof(WheelCollider)).GetComponent<WheelCollider>();
			// Every wheel starts grounded, so the car does not count as stuck until the run lifts
			// one.
			wheel.isGrounded = true;
			vehicle.wheelData[i] = new WheelData { wheel = new Wheel { wheelCollider = wheel } };
		}
		PlayerInput player = car.GetComponent<PlayerInput>();
		player.controls = controls;
		player.fuelScreen = Make("FuelScreen");
		player.fuelBar = Make("FuelBar", typeof(Image)).GetComponent<Image>();
		player.resetButton = Make("ResetButton");

		checkpoints = new GameObject[3];
		// The checkpoints are built from last to first so that each one's next already exists.
		// They sit at z 20, 40 and 60, and the third has null as next.
		for(int i = 2; i >= 0; i--)
		{
			checkpoints[i] = Make("Checkpoint" + (i + 1), typeof(Checkpoint));
			checkpoints[i].transform.position = new Vector3(0f, 0f, 20f * (i + 1));
			checkpoints[i].GetComponent<Checkpoint>().next = i < 2 ? checkpoints[i + 1].GetComponent<Checkpoint>() : null;
		}

		GameObject escape = Make("Escape", typeof(EscapeListen));
		escape.GetComponent<EscapeListen>().quitDialog = Make("QuitDialog", typeof(QuitButton));

		GameObject road = Make("Road", typeof(SplineComputer), typeof(TubeGenerator));
		road.GetComponent<SplineComputer>().spline.type = Spline.SplineType.CatmullRom;
		road.GetComponent<SplineComputer>().spline.InsertPositionPoints(new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f), new Vector3(20f, 0f, 10f) });
		GameObject bird = Make("Bird", typeof(SplineFollower));
		bird.tag = "Follower";
		// The follower and the tube both read this one spline, whose four points all lie at y 0.
		bird.GetComponent<SplineFollower>().computer = road.GetComponent<SplineComputer>();
		bird.GetComponent<SplineFollower>().followSpeed = 4f;
		bird.GetComponent<SplineFollower>().wrapMode = SplineFollower.Wrap.Loop;

		// Everything is activated together after all references are wired, so each Awake and
		// OnEnable sees a complete level. The fuel screen, the reset button and the wheels stay
		// inactive.
		foreach(GameObject go in new GameObject[] { camera, controls, gas.gameObject, car, player.fuelBar.gameObject, checkpoints[0], checkpoints[1], checkpoints[2], escape, escape.GetComponent<EscapeListen>().quitDialog, road, bird })
		{
			go.SetActive(true);
		}
	}
}
