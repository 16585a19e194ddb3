/*
 * Covers the small game scripts: the Escape quit dialog, the rate, restart and spawn buttons, the
 * UI entrance animation, nitro and impulse forces, player-only triggers, fog, Health and the
 * Singleton base. MadeSingleton, SceneSingleton and TwinSingleton are separate types so that each
 * closed Singleton<T> keeps its own Instance and one test cannot see another's. DamageLog sits
 * beside a Health to record the amounts that OnHealthDamaged receives. Each test sets objects up,
 * drives input and frames through Engine and then asserts on component state.
 */
using System.Collections.Generic;
using System.Linq;
using EVP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MadeSingleton : Singleton<MadeSingleton> { }
public class SceneSingleton : Singleton<SceneSingleton> { }
public class TwinSingleton : Singleton<TwinSingleton> { }

public class DamageLog : MonoBehaviour
{
	public List<int> reports = new List<int>();

	/// <summary>
	/// Called by message name, so it must keep this name and the single int parameter for the
	/// reports to arrive.
	/// </summary>
	void OnHealthDamaged(int amount)
	{
		reports.Add(amount);
	}
}

public class ScriptsTests : EngineTest
{
	/// <summary>
	/// Returns a collider carrying the given tag, so the triggers can be shown to act on PLAYER
	/// only.
	/// </summary>
	static Collider Touching(string tag)
	{
		Collider col = Add<Collider>();
		col.tag = tag;
		return col;
	}

	[Fact]
	public void EscapeOpensOneQuitDialogAtATimeAndItsButtonQuits()
	{
		EscapeListen listen = Add<EscapeListen>();
		listen.quitDialog = new GameObject("QuitDialog", typeof(QuitButton));
		Activate(listen);
		// Clones get the suffix "(Clone)", so this counts the dialogs that were opened and leaves
		// out the template object itself.
		System.Func<QuitButton[]> dialogs = () => Object.FindObjectsOfType(typeof(QuitButton)).Cast<QuitButton>().Where(b => b.gameObject.name == "QuitDialog(Clone)").ToArray();

		// Two presses with a frame between leave a single dialog open.
		Input.PressKey(KeyCode.Escape);
		Engine.Frame(0.02f);
		Input.PressKey(KeyCode.Escape);
		Engine.Frame(0.02f);
		Assert.Single(dialogs());

		// After the open dialog is destroyed, a new press opens another one, and clicking its
		// QuitButton calls Application.Quit.
		Object.Destroy(dialogs()[0].gameObject);
		Engine.Frame(0.02f);
		Assert.Empty(dialogs());
		Input.PressKey(KeyCode.Escape);
		Engine.Frame(0.02f);
		dialogs()[0].Click();
		Assert.True(Application.quitCalled);
	}

	[Fact]
	public void RateOpensTheStorePage()
	{
		new GameObject().AddComponent<RateButton>().Click();
		Assert.StartsWith("market://details?id=", Application.openedURL);
	}

	[Fact]
	public void RestartLoadsSceneZeroAgainKeepingOnlyWhatIsKept()
	{
		int built = 0;
		// The scene 0 builder counts loads, so the assert shows one reload.
		Engine.scenes.Add(() => built++);
		GameObject level = new GameObject("Level");
		GameObject kept = new GameObject("Kept");
		Object.DontDestroyOnLoad(kept);

		// Restarting reloads scene 0 once: the plain object is gone and the one marked
		// DontDestroyOnLoad survives.
		new GameObject().AddComponent<RestartButton>().OnClick();
		Assert.Equal(1, built);
		Assert.True(level == null);
		Assert.False(kept == null);
	}

	[Fact]
	public void SpawnPutsACopyAtTheFixedPositionAndRotation()
	{
		SpawnObjectButton button = new GameObject().AddComponent<SpawnObjectButton>();
		// The button stands at x 50 so the assert on position shows the copy ignores it and uses
		// the button's position field.
		button.transform.position = new Vector3(50f, 0f, 0f);
		button.spawnObject = new GameObject("Crate", typeof(Health));
		button.spawnObject.GetComponent<Health>().max = 40;
		button.position = new Vector3(1f, 2f, 3f);
		// A 90° turn about up takes forward (0, 0, 1) to (1, 0, 0), which the assert on forward
		// checks.
		button.rotation = Quaternion.AngleAxis(90f, Vector3.up);

		button.Click();
		// Last picks the newest Health, the clone, and its max of 40 shows the template's values
		// were copied.
		Health copy = (Health)Object.FindObjectsOfType(typeof(Health)).Last();
		Assert.Equal("Crate(Clone)", copy.gameObject.name);
		Assert.Equal(40, copy.max);
		Assert.Equal(new Vector3(1f, 2f, 3f), copy.transform.position);
		Assert.Equal(Vector3.right, copy.transform.forward);
	}

	[Fact]
	public void UIEntranceGrowsAndFadesInOverAThirdOfASecondEvenWithTimeStopped()
	{
		Image image = Add<Image>();
		image.gameObject.AddComponent<UITransitionEnter>();
		image.color = new Color(1f, 0f, 0f, 0.8f);
		image.transform.localScale = Vector3.one * 2f;
		// Time is stopped, so the entrance must run on unscaled time to finish at all.
		Time.timeScale = 0f;
		Activate(image);

		Engine.Frame(0.02f);
		// On the first frame the scale is three times the set 2 and the alpha is 0; after 19
		// frames of 0.02 s both are back to the values set on the image.
		Assert.Equal(Vector3.one * 6f, image.transform.localScale);
		Assert.Equal(0f, image.color.a);
		Engine.Frames(16, 0.02f);
		Assert.True(image.color.a < 0.8f);
		Engine.Frames(2, 0.02f);
		Assert.Equal(Vector3.one * 2f, image.transform.localScale);
		Assert.Equal(new Color(1f, 0f, 0f, 0.8f), image.color);
	}

	[Fact]
	public void NitroBoostsForwardOncePerPressOrWhileHeldBelowMaxVelocity()
	{
		VehicleNitro nitro = Add<VehicleNitro>("Car");
		Rigidbody rb = nitro.gameObject.AddComponent<Rigidbody>();
		// A 90° turn about up makes the car's forward +x, the axis the velocities are checked on.
		nitro.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
		nitro.mode = VehicleNitro.Mode.Impulse;
		Activate(nitro);

		Input.PressKey(KeyCode.N);
		// In Impulse mode a held key boosts once per press: three frames leave the speed at 10,
		// not 30.
		Engine.Frames(3, 0.1f);
		Assert.Equal(new Vector3(10f, 0f, 0f), rb.velocity);

		nitro.mode = VehicleNitro.Mode.Acceleration;
		// In Acceleration mode two 0.1 s frames raise the speed from 10 to 12 while the key is
		// held.
		Engine.Frames(2, 0.1f);
		Assert.Equal(new Vector3(12f, 0f, 0f), rb.velocity);
		// At 60 the car is above the nitro's maximum speed, so a frame with the key held and one
		// after release leave the velocity unchanged.
		rb.velocity = new Vector3(60f, 0f, 0f);
		Engine.Frame(0.1f);
		Input.ReleaseKey(KeyCode.N);
		Engine.Frame(0.1f);
		Assert.Equal(new Vector3(60f, 0f, 0f), rb.velocity);
	}

	[Fact]
	public void ImpulseAddsVelocityWhateverTheMass()
	{
		RigidbodyImpulse impulse = Add<RigidbodyImpulse>();
		impulse.GetComponent<Rigidbody>().mass = 20f;
		Activate(impulse);

		Input.PressKey(KeyCode.E);
		Engine.Frames(2, 0.02f);
		// Mass is 20, yet the velocity rises by 6, so the impulse is applied as a change of
		// velocity rather than a force.
		Assert.Equal(new Vector3(0f, 6f, 0f), impulse.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void TriggersActOnThePlayerAloneDeactivatingAndDestroyingAfterTheirDelay()
	{
		TriggerActivator activator = Add<TriggerActivator>();
		activator.toActivate = Make("Bridge");
		TriggerDeactivator deactivator = Add<TriggerDeactivator>();
		deactivator.toActivate = new GameObject("Wall");
		TriggerDestroyer destroyer = Add<TriggerDestroyer>();
		destroyer.toDestroy = new GameObject("Rock");
		Activate(activator, deactivator, destroyer);

		// The untagged collider runs first and changes nothing; the PLAYER one switches the bridge
		// on at once while the wall and the rock wait out their delay.
		foreach(Collider col in new Collider[] { Touching("Untagged"), Touching("PLAYER") })
		{
			foreach(Component trigger in new Component[] { activator, deactivator, destroyer })
			{
				trigger.SendMessage("OnTriggerEnter", col);
			}
			Engine.Frame(0.1f);
			Assert.Equal(col.tag == "PLAYER", activator.toActivate.activeSelf);
			Assert.True(deactivator.toActivate.activeSelf);
			Assert.False(destroyer.toDestroy == null);
		}
		// Two more 0.1 s frames after the player's touch are enough for the wall to switch off and
		// the rock to be destroyed.
		Engine.Frames(2, 0.1f);
		Assert.False(deactivator.toActivate.activeSelf);
		Assert.True(destroyer.toDestroy == null);
	}

	[Fact]
	public void FogIsSetOnceAtTheRootAndEveryFrameWhenParented()
	{
		Camera camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		// Tagged MainCamera so that the fog script finds it as Camera.main.
		camera.tag = "MainCamera";
		EditFog fog = Add<EditFog>();
		fog.color = Color.red;
		fog.expFog = 0.3f;
		Activate(fog);

		Engine.Frame(0.02f);
		Assert.Equal(Color.red, RenderSettings.fogColor);
		Assert.Equal(Color.red, camera.backgroundColor);
		Assert.Equal(CameraClearFlags.Color, camera.clearFlags);
		Assert.Equal(0.3f, RenderSettings.fogDensity);

		fog.color = Color.blue;
		Engine.Frame(0.02f);
		// Left at the root, the fog is applied only once, so the new color is ignored; after
		// parenting under Zone it is applied each frame.
		Assert.Equal(Color.red, RenderSettings.fogColor);
		fog.transform.parent = new GameObject("Zone").transform;
		Engine.Frame(0.02f);
		Assert.Equal(Color.blue, camera.backgroundColor);
	}

	[Fact]
	public void HealthClampsAndReportsTheRealDropOfDamageItTakes()
	{
		Health health = Add<Health>();
		DamageLog log = health.gameObject.AddComponent<DamageLog>();
		Activate(health);

		// 150 is clamped to the maximum of 100.
		health.Set(150);
		Assert.Equal(100, health.current);
		health.shootable = false;
		// Shoot damage is ignored while not shootable; bomb damage drops 100 to 70 and is reported
		// as 30; with bombable off the second bomb is ignored; the fall of 90 drops 70 to 0 and
		// reports 70, the real drop; the fall of 5 at 0 reports nothing.
		health.Damage(30, "shoot");
		health.Damage(30, "bomb");
		health.bombable = false;
		health.Damage(30, "bomb");
		health.Damage(90, "fall");
		health.Damage(5, "fall");
		Assert.Equal(0, health.current);
		Assert.Equal(new List<int> { 30, 70 }, log.reports);
	}

	[Fact]
	public void SingletonMakesAKeptObjectWhenNoneIsInTheSceneAndIsNullOnceTheApplicationQuits()
	{
		// With no instance in the scene, Instance makes one named "[S] MadeSingleton", and the
		// same object survives a load of scene 0.
		MadeSingleton made = MadeSingleton.Instance;
		Assert.Equal("[S] MadeSingleton", made.gameObject.name);
		Engine.scenes.Add(() => { });
		Application.LoadLevel(0);
		Assert.Same(made, MadeSingleton.Instance);

		Engine.Frame(0.02f);
		// After Application.Quit, Instance reads as null.
		Application.Quit();
		Assert.True(MadeSingleton.Instance == null);
	}

	[Fact]
	public void SingletonFindsTheScenesOneAndLogsAnErrorForTwo()
	{
		SceneSingleton one = new GameObject().AddComponent<SceneSingleton>();
		Assert.Same(one, SceneSingleton.Instance);
		Engine.scenes.Add(() => { });
		Application.LoadLevel(0);
		Assert.False(SceneSingleton.Instance == null);

		// Two scene objects of the same singleton type still give a non-null Instance, but exactly
		// one Error is logged.
		new GameObject().AddComponent<TwinSingleton>();
		new GameObject().AddComponent<TwinSingleton>();
		List<LogType> logged = new List<LogType>();
		Application.logMessageReceived += (message, stack, type) => logged.Add(type);
		Assert.NotNull(TwinSingleton.Instance);
		Assert.Equal(new List<LogType> { LogType.Error }, logged);
	}
}
