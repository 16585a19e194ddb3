/*
 * Checks the checkpoint chain and the scripts tied to it: checkpoints that paint and switch their
 * parts by state, the hand-off of Checkpoint.current, the slow-down of time after the last one,
 * the activator and the cutscene. Chain links checkpoints so each one's next is the following one.
 * Player builds a car tagged PLAYER with four grounded wheels, whose Collider is what the tests
 * pass to OnTriggerEnter and OnTriggerStay. Each test activates its objects and advances the
 * engine by fixed frames before asserting, so the timings below are counted in those frames.
 */
using EVP;
using UnityEngine;
using Xunit;

public class CheckpointTests : EngineTest
{
	/// <summary>
	/// Builds count checkpoints 10 units apart along z, each one's next pointing to the one after
	/// it and the last one's next null; for count 3 they sit at z 0, 10 and 20.
	/// </summary>
	static Checkpoint[] Chain(int count)
	{
		Checkpoint[] chain = new Checkpoint[count];
		// The loop walks from the last index down, so chain[i + 1] already exists when
		// chain[i].next is set; walking upwards would link every checkpoint to null.
		for(int i = count - 1; i >= 0; i--)
		{
			chain[i] = Add<Checkpoint>("Checkpoint" + i);
			chain[i].next = i + 1 < count ? chain[i + 1] : null;
			chain[i].transform.position = new Vector3(0f, 0f, 10f * i);
		}
		return chain;
	}

	static VehicleController Player()
	{
		VehicleController car = new GameObject("Car", typeof(Collider), typeof(VehicleController)).GetComponent<VehicleController>();
		car.tag = "PLAYER";
		car.wheelData = new WheelData[4];
		for(int i = 0; i < 4; i++)
		{
			// Every wheel starts grounded, so a checkpoint with requirePlayerToLand accepts the
			// car until a test lifts one wheel.
			car.wheelData[i] = new WheelData { wheel = new Wheel { wheelCollider = new GameObject("Wheel").AddComponent<WheelCollider>() } };
			car.wheelData[i].wheel.wheelCollider.isGrounded = true;
		}
		return car;
	}

	[Fact]
	public void ChainPaintsByStateAndCurrentAndCascadesUpToATerminator()
	{
		Checkpoint[] chain = Chain(4);
		foreach(Checkpoint c in chain)
		{
			c.normalColor = Color.white;
			c.activeColor = Color.blue;
			c.inactiveColor = Color.black;
			c.colorRends = new Renderer[] { Add<MeshRenderer>() };
			c.switchRends = new Renderer[] { Add<MeshRenderer>() };
			c.switchRends[0].gameObject.AddComponent<Collider>();
			c.switchObjects = new GameObject[] { Make("Arrow") };
		}
		// With chain[2] as terminator, switching chain[1] off also switches chain[2] off but not
		// chain[3], as the asserts after the pass show.
		chain[2].isTerminator = true;
		Activate(chain);
		// After the first frame chain[0] is current and tinted activeColor, while chain[1] keeps
		// normalColor and its switch object stays on.
		Engine.Frame(0.02f);
		Assert.Same(chain[0], Checkpoint.current);
		Assert.Equal(Color.blue, chain[0].colorRends[0].material.GetColor("_TintColor"));
		Assert.Equal(Color.white, chain[1].colorRends[0].material.GetColor("_TintColor"));
		Assert.True(chain[1].switchObjects[0].activeSelf);

		// Passing chain[0] tints it inactiveColor, turns off its switch renderers, their colliders
		// and its switch objects, and makes chain[1] the active one.
		chain[0].SendMessage("OnTriggerEnter", Player().GetComponent<Collider>());
		Engine.Frame(0.02f);
		Assert.Equal(Color.black, chain[0].colorRends[0].material.GetColor("_TintColor"));
		Assert.False(chain[0].switchRends[0].enabled);
		Assert.False(chain[0].switchRends[0].GetComponent<Collider>().enabled);
		Assert.False(chain[0].switchObjects[0].activeSelf);
		Assert.Equal(Color.blue, chain[1].colorRends[0].material.GetColor("_TintColor"));

		chain[1].gameObject.SetActive(false);
		Assert.False(chain[2].gameObject.activeSelf);
		Assert.True(chain[3].gameObject.activeSelf);
		// chain[3] is switched off by hand first, so the later assert shows that reactivating
		// chain[1] brings back chain[2] and stops at the terminator.
		chain[3].gameObject.SetActive(false);
		chain[1].gameObject.SetActive(true);
		Assert.True(chain[2].gameObject.activeSelf);
		Assert.False(chain[3].gameObject.activeSelf);
	}

	[Fact]
	public void DeactivateNextSwitchesTheChainOffAndTheEditorDrawsIt()
	{
		Checkpoint[] chain = Chain(3);
		chain[0].deactivateNext = true;
		// isEditor is set so that the checkpoints draw their gizmos on the later frame.
		Application.isEditor = true;
		Activate(chain);
		Engine.Frame(0.02f);
		Assert.False(chain[1].gameObject.activeSelf);
		Assert.False(chain[2].gameObject.activeSelf);

		chain[1].gameObject.SetActive(true);
		Engine.Frame(0.02f);
		// Five shapes are drawn; among them are a blue line from chain[1] to chain[2], a blue
		// sphere of 5 at chain[1] and a red sphere of 10 at chain[2], the end of the chain.
		Assert.Equal(5, Gizmos.drawn.Count);
		Assert.Contains(new object[] { "Line", Color.blue, chain[1].transform.position, chain[2].transform.position }, Gizmos.drawn);
		Assert.Contains(new object[] { "Sphere", Color.blue, chain[1].transform.position, 5f }, Gizmos.drawn);
		Assert.Contains(new object[] { "Sphere", Color.red, chain[2].transform.position, 10f }, Gizmos.drawn);
	}

	[Fact]
	public void PassingTheCheckpointsMovesCurrentOnAndTheLastStopsTime()
	{
		Checkpoint[] chain = Chain(2);
		chain[1].requirePlayerToLand = true;
		Activate(chain);
		VehicleController car = Player();
		Collider player = car.GetComponent<Collider>();
		Engine.Frame(0.02f);

		// A collider that is not tagged PLAYER leaves current where it is.
		chain[0].SendMessage("OnTriggerEnter", new GameObject("Cone", typeof(Collider)).GetComponent<Collider>());
		Assert.Same(chain[0], Checkpoint.current);
		chain[0].SendMessage("OnTriggerEnter", player);
		Assert.Same(chain[1], Checkpoint.current);
		Assert.False(chain[0].GetState());

		// chain[1] requires landing, so entering alone does not pass it; OnTriggerStay with wheel
		// 2 in the air keeps it current, and once all four wheels are grounded current becomes
		// null because no checkpoint follows.
		chain[1].SendMessage("OnTriggerEnter", player);
		car.wheelData[2].wheel.wheelCollider.isGrounded = false;
		chain[1].SendMessage("OnTriggerStay", player);
		Assert.Same(chain[1], Checkpoint.current);
		car.wheelData[2].wheel.wheelCollider.isGrounded = true;
		chain[1].SendMessage("OnTriggerStay", player);
		Assert.Null(Checkpoint.current);

		// At 0.02 s a frame, 45 frames (0.9 s) leave time at full speed, 75 frames (1.5 s) find it
		// between 0.1 and 0.9, and 125 frames (2.5 s) find it stopped at 0.
		Engine.Frames(45, 0.02f);
		Assert.Equal(1f, Time.timeScale);
		Engine.Frames(30, 0.02f);
		Assert.InRange(Time.timeScale, 0.1f, 0.9f);
		Engine.Frames(50, 0.02f);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void ActivatorActivatesItsObjectEachTimeItsCheckpointBecomesCurrent()
	{
		Checkpoint[] chain = Chain(2);
		CheckpointActivator activator = chain[1].gameObject.AddComponent<CheckpointActivator>();
		activator.toActivate = Make("Ramp");
		Activate(chain);
		Engine.Frame(0.02f);
		Assert.False(activator.toActivate.activeSelf);

		chain[0].SendMessage("OnTriggerEnter", Player().GetComponent<Collider>());
		Engine.Frame(0.02f);
		Assert.True(activator.toActivate.activeSelf);
		// Turning the object off by hand stays off over the next frame, so the activator acts on
		// the change of current rather than every frame.
		activator.toActivate.SetActive(false);
		Engine.Frame(0.02f);
		Assert.False(activator.toActivate.activeSelf);

		// Moving current away and back, with a frame after each step, counts as a new arrival and
		// switches the object on again.
		Checkpoint.current = chain[0];
		Engine.Frame(0.02f);
		Checkpoint.current = chain[1];
		Engine.Frame(0.02f);
		Assert.True(activator.toActivate.activeSelf);
	}

	[Fact]
	public void CutsceneTurnsTheGameCameraOffAndHidesThePlayerForItsDuration()
	{
		GameCamera camera = Add<GameCamera>("Camera");
		GameObject player = new GameObject("Car");
		player.tag = "PLAYER";
		Cutscene cutscene = Add<Cutscene>();
		cutscene.duration = 1f;
		Activate(camera, cutscene);

		// With duration 1 s at 0.1 s a frame, after 0.2 s the camera is off and the player hidden,
		// after 1.0 s the player is still hidden, and after 1.3 s both are restored.
		Engine.Frames(2, 0.1f);
		Assert.False(camera.enabled);
		Assert.False(player.activeSelf);
		Engine.Frames(8, 0.1f);
		Assert.False(player.activeSelf);
		Engine.Frames(3, 0.1f);
		Assert.True(camera.enabled);
		Assert.True(player.activeSelf);
		// The == comparison uses Unity's overloaded equality, which is true for a destroyed
		// object, so this shows the cutscene removed itself.
		Assert.True(cutscene == null);
	}
}
