/*
 * Covers the RENNOVIA spline library and its components: evaluating linear, Catmull-Rom, Bezier
 * and closed splines, baking, projection and length, editing control points, SplineFollower
 * movement, offsets and branches, and the TubeGenerator and StretchMesh builders, including their
 * build threads. A, B and C make a right angle, 10 along x and then 10 along z, so the expected
 * points can be worked out by hand. Line builds a spline from positions, and Follower pairs a
 * SplineComputer with a SplineFollower at 2 units per second, so a 0.5 s frame moves it 1 unit.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RENNOVIA;
using RENNOVIA.Components;
using UnityEngine;
using Xunit;

public class SplineTests : EngineTest
{
	static readonly Vector3 A = new Vector3(0f, 0f, 0f), B = new Vector3(10f, 0f, 0f), C = new Vector3(10f, 0f, 10f);

	static Spline Line(Spline.SplineType type, params Vector3[] positions)
	{
		Spline spline = new Spline(type);
		spline.InsertPositionPoints(positions);
		return spline;
	}

	static void Near(Vector3 expected, Vector3 actual, float within = 0.001f)
	{
		// Compares by distance, 0.001 by default, for results that come from baked samples or
		// floating-point accumulation.
		Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void SplinesEvaluateLinearCatmullRomBezierAndClosed()
	{
		Spline linear = Line(Spline.SplineType.Linear, A, B, C);
		// A to B to C is two segments of 10, so 0.25 is halfway along the first: (5, 0, 0),
		// heading +x; 1 ends at C heading +z.
		Assert.Equal(new Vector3(5f, 0f, 0f), linear.Evaluate(0.25f).position);
		Assert.Equal(Vector3.right, linear.Evaluate(0.25f).direction);
		Assert.Equal(C, linear.Evaluate(1f).position);
		Assert.Equal(Vector3.forward, linear.Evaluate(1f).direction);

		Spline catmullRom = Line(Spline.SplineType.CatmullRom, A, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f));
		// Evenly spaced points on a straight line give a Catmull-Rom curve whose midpoint is the
		// middle point, 1.5.
		Assert.Equal(new Vector3(1.5f, 0f, 0f), catmullRom.Evaluate(0.5f).position);

		Spline bezier = new Spline(Spline.SplineType.Bezier);
		// A's tangent (-5, 0, 0) is mirrored to an outgoing (5, 0, 0) and B's tangent is (10, 5,
		// 0), so the cubic at 0.5 is (A + 3·(5,0,0) + 3·(10,5,0) + B) / 8 = (6.875, 1.875, 0).
		bezier.SetControlPoint(0, A, new Vector3(-5f, 0f, 0f));
		bezier.SetControlPoint(1, B, new Vector3(10f, 5f, 0f));
		Assert.Equal(new Vector3(6.875f, 1.875f, 0f), bezier.Evaluate(0.5f).position);
		// A broken point keeps its own second tangent, so the outgoing handle becomes (0, 10, 0)
		// and the midpoint becomes (30 + 10, 30 + 15, 0) / 8 = (5, 5.625, 0).
		bezier.points[0].type = SplinePoint.Type.Broken;
		bezier.points[0].tangent2 = new Vector3(0f, 10f, 0f);
		Assert.Equal(new Vector3(5f, 5.625f, 0f), bezier.Evaluate(0.5f).position);

		Spline closed = Line(Spline.SplineType.Linear, A, B, C, new Vector3(0f, 0f, 20f));
		closed.closed = true;
		Assert.Equal(new Vector3(5f, 0f, 5f), closed.Evaluate(5f / 6f).position);
	}

	[Fact]
	public void BakingLengthAndProjectionFollowTheSpline()
	{
		Spline spline = Line(Spline.SplineType.Linear, A, B, C, new Vector3(20f, 0f, 10f));
		spline.BakeData(1f);
		Assert.True(spline.hasBakedData);
		Near(spline.Evaluate(0.5f).position, spline.EvaluateBaked(0.5f).position);
		Near(C + Vector3.right * 10f, spline.EvaluateBaked(1f).position);
		// (12, 0, 5) lies beside the B to C leg, so the nearest point is (10, 0, 5); the second
		// projection runs on another task and must finish within 1 s.
		Near(new Vector3(10f, 0f, 5f), spline.Evaluate(spline.Project(new Vector3(12f, 0f, 5f), 1f)).position);
		Task<float> fine = Task.Run(() => spline.Project(new Vector3(12f, 0f, 5f), 2f));
		Assert.True(fine.Wait(1000));
		Near(new Vector3(10f, 0f, 5f), spline.Evaluate(fine.Result).position);
		spline.ClearBakedData();
		Assert.False(spline.hasBakedData);
		// A to B to C measures 10 + 10 = 20.
		Assert.Equal(20f, Line(Spline.SplineType.Linear, A, B, C).ApproximateLength(0f, 1f, 1f), 3);
	}

	[Fact]
	public void ControlPointsAreSetAndInsertedAndGiveNormals()
	{
		Spline spline = new Spline(Spline.SplineType.Linear);
		// Setting index 2 on an empty spline grows the point array, and the lower indices are
		// filled afterwards.
		spline.SetControlPoint(2, C);
		spline.SetControlPoint(0, A);
		spline.SetControlPoint(1, B, B);
		Assert.Equal(new Vector3[] { A, B, C }, spline.points.Select(p => p.position));
		SplinePoint wide = new SplinePoint(spline.points[1]);
		wide.size = 2f;
		// Passing a SplinePoint stores a copy, so later changes to wide do not reach the spline.
		spline.SetControlPoint(3, wide);
		Assert.NotSame(wide, spline.points[3]);
		Assert.Equal(2f, spline.points[3].size);
		Assert.Equal(new Vector3(0f, -1f, 0f), spline.CalculateNormal(1));

		// Inserting positions replaces all points, leaving 2, and a straight line gives a zero
		// normal.
		spline.InsertPositionPoints(new Vector3[] { A, B });
		Assert.Equal(2, spline.points.Length);
		Assert.Equal(Vector3.zero, spline.CalculateNormal(0));
	}

	static SplineFollower Follower(SplineFollower.Wrap wrap, params Vector3[] points)
	{
		SplineComputer computer = Add<SplineComputer>("Road");
		computer.spline = Line(Spline.SplineType.Linear, points);
		SplineFollower follower = Add<SplineFollower>("Bird");
		follower.computer = computer;
		follower.wrapMode = wrap;
		follower.followSpeed = 2f;
		return follower;
	}

	[Fact]
	public void FollowerMovesByDistanceInEachWrapMode()
	{
		SplineFollower stop = Follower(SplineFollower.Wrap.Default, A, B);
		SplineFollower loop = Follower(SplineFollower.Wrap.Loop, A, B);
		SplineFollower pingPong = Follower(SplineFollower.Wrap.PingPong, A, B);
		pingPong.minTarget = 0.2f;
		Activate(stop.computer, stop, loop.computer, loop, pingPong.computer, pingPong);

		// 0.5 s at 2 units per second moves 1 unit; after 5.5 s the Default follower stops at B
		// while the Loop one has wrapped round from 11 to 1.
		Engine.Frame(0.5f);
		Assert.Equal(new Vector3(1f, 0f, 0f), stop.transform.position);
		Engine.Frames(10, 0.5f);
		Assert.Equal(B, stop.transform.position);
		Near(new Vector3(1f, 0f, 0f), loop.transform.position);
		Near(new Vector3(8f, 0f, 0f), pingPong.transform.position, 0.3f);
		// A zero-length frame leaves the stopped follower at B.
		Engine.Frame(0f);
		Assert.Equal(B, stop.transform.position);
		// With direction 0 a frame must still return within 1 s, and the loop follower stays where
		// it was.
		loop.direction = 0;
		Assert.True(Task.Run(() => Engine.Frame(0.5f)).Wait(1000));
		Near(new Vector3(1f, 0f, 0f), loop.transform.position);
		float lowest = 10f;
		for(int i = 0; i < 20; i++)
		{
			Engine.Frame(0.5f);
			lowest = Mathf.Min(lowest, pingPong.transform.position.x);
		}
		// Over 10 more seconds the ping-pong follower turns back no lower than x 2, which is
		// minTarget 0.2 of the 10-unit spline.
		Assert.InRange(lowest, 2f - 0.001f, 2.5f);
	}

	[Fact]
	public void FollowerAppliesOffsetRotationAndScaleFromTheNearestStartPoint()
	{
		SplineFollower follower = Follower(SplineFollower.Wrap.Default, A, B, C);
		follower.computer.spline.points[0].size = 2f;
		follower.offset = new Vector2(1f, 3f);
		follower.applyScale = true;
		follower.autoStartPoint = true;
		// The follower starts at (4, 0, 0.2); autoStartPoint takes the nearest spline point (4, 0,
		// 0), 0.5 s moves it to x 5, and the offset lifts it 3 and shifts it to z 1.
		follower.transform.position = new Vector3(4f, 0f, 0.2f);
		Activate(follower.computer, follower);

		Engine.Frame(0.5f);
		Near(new Vector3(5f, 3f, 1f), follower.transform.position);
		Assert.Equal(Vector3.right, follower.transform.forward);
		Assert.Equal(Vector3.one * 2f, follower.transform.localScale);
	}

	[Fact]
	public void EnteringAndLeavingBranchesChangesTheSplineFollowed()
	{
		SplineFollower follower = Follower(SplineFollower.Wrap.Default, A, B);
		SplineComputer side = Add<SplineComputer>("SideRoad");
		side.spline = Line(Spline.SplineType.Linear, new Vector3(0f, 0f, 5f), new Vector3(10f, 0f, 5f));
		follower.computer.branches = new SplineBranch[] { new SplineBranch(side, 1, 0) };
		side.branches = new SplineBranch[] { new SplineBranch(follower.computer, 0, 1) };
		Activate(follower.computer, side, follower);
		Engine.Frame(0.5f);

		// After entering the side road and moving another 0.5 s, the follower is at (2, 0, 5).
		follower.EnterBranch(0);
		Engine.Frame(0.5f);
		Assert.Equal(new Vector3(2f, 0f, 5f), follower.transform.position);
		// Entering the side road's branch leads back to the first road, which becomes the second
		// entry of path.
		follower.EnterBranch(0);
		Assert.Same(follower.computer, follower.path[1].computer);
		follower.ExitBranch();
		// EnterBranch(1) here leaves path with a single entry.
		follower.EnterBranch(1);
		Assert.Single(follower.path);
		follower.ExitBranch();
		Engine.Frame(0.5f);
		Assert.Equal(new Vector3(3f, 0f, 0f), follower.transform.position);
	}

	static TubeGenerator Tube()
	{
		TubeGenerator tube = Make("Pipe", typeof(SplineComputer), typeof(TubeGenerator)).GetComponent<TubeGenerator>();
		tube.GetComponent<SplineComputer>().spline = Line(Spline.SplineType.Linear, A, B);
		tube.sides = 4;
		Activate(tube);
		return tube;
	}

	static string Shape(Mesh mesh)
	{
		// Concatenates vertices, UVs, colors and triangles, so any change to the mesh changes this
		// string.
		return string.Concat(mesh.vertices) + string.Concat(mesh.uv) + string.Concat(mesh.colors) + string.Join(",", mesh.triangles);
	}

	[Fact]
	public void TubeIsBuiltAroundTheSplineAndRebuiltWhenASettingChanges()
	{
		TubeGenerator tube = Tube();
		tube.cap = true;
		Engine.Frame(0.02f);
		Mesh mesh = tube.GetComponent<MeshFilter>().sharedMesh;
		Assert.Same(tube.mesh, mesh);
		// Four sides over 21 rings give 84 vertices, and each of the two caps adds 5 more.
		Assert.Equal(21 * 4 + 2 * 5, mesh.vertices.Length);
		// The tube has radius 1 around the x axis: the first vertex is at (0, 0, -1) and the next
		// a quarter turn on at (0, 1, 0).
		Assert.Equal(new Vector3(0f, 0f, -1f), mesh.vertices[0]);
		Assert.Equal(new Vector3(0f, 1f, 0f), mesh.vertices[1]);
		Assert.All(mesh.vertices, v => Assert.InRange(new Vector2(v.y, v.z).magnitude, 0f, 1.0001f));
		Vector3[] normals = mesh.normals;
		mesh.RecalculateNormals();
		// The generated normals must agree in direction with recalculated ones, a dot above 0.5
		// for every vertex.
		Assert.All(normals.Zip(mesh.normals, Vector3.Dot), dot => Assert.True(dot > 0.5f));
		tube.GetComponent<SplineComputer>().spline.SetControlPoint(1, C);
		// After point 1 moves to C the spline ends at z 10, so the tube's farthest vertex lies
		// between 10 and 11 once Rebuild runs.
		tube.Rebuild();
		Assert.InRange(mesh.vertices.Max(v => v.z), 10f, 11f);

		Action[] changes =
		{
			() => tube.sides = 6, () => tube.cap = false, () => tube.roundness = 180f, () => tube.rotation = 45f,
			() => tube.flipFaces = true, () => tube.doubleSided = true, () => tube.uvScale = new Vector3(2f, 2f, 1f),
			() => tube.uvOffset = new Vector2(0.5f, 0f), () => tube.color = Color.red, () => tube.width = 2f,
			() => tube.forwardProgress = 0.5f, () => tube.backwardProgress = 0.8f, () => tube.offset = Vector3.up
		};
		// Each setting must change the mesh within one frame, so none of them can be left out of
		// the rebuild check.
		foreach(Action change in changes)
		{
			string before = Shape(mesh);
			change();
			Engine.Frame(0.02f);
			Assert.NotEqual(before, Shape(mesh));
		}
	}

	[Fact]
	public void TubeKeepsTheComputerAssignedToIt()
	{
		SplineComputer road = Add<SplineComputer>("Road");
		TubeGenerator tube = Add<TubeGenerator>("Pipe");
		tube.computer = road;
		Activate(road, tube);
		// Activation must not replace a computer that was assigned by hand.
		Assert.Same(road, tube.computer);
	}

	[Fact]
	public void TubeInLocalSpaceGoesThroughItsTransformAlsoWhenBuiltOnItsThread()
	{
		TubeGenerator tube = Tube();
		tube.GetComponent<SplineComputer>().space = Kernel.Space.Local;
		tube.transform.position = new Vector3(0f, 5f, 0f);
		Engine.Frame(0.02f);
		// In local space the transform's y of 5 plus the radius of 1 puts the top at 6.
		Assert.Equal(6f, tube.mesh.vertices.Max(v => v.y), 3);

		tube.multithreaded = true;
		// Widening by 0.05 per frame, with short sleeps so the build thread can finish, until the
		// top passes 6.5 or 200 tries run out.
		for(int i = 0; i < 200 && tube.mesh.vertices.Max(v => v.y) < 6.5f; i++)
		{
			tube.width += 0.05f;
			Engine.Frame(0.02f);
			Thread.Sleep(5);
		}
		// The private build thread is read by reflection so the test can wait for it after the
		// object is switched off.
		Thread thread = (Thread)typeof(SplineMeshGeneration).GetField("buildThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tube);
		tube.gameObject.SetActive(false);
		Assert.True(thread.Join(1000));
		// The thread's result still goes through the transform, so the top stays within 6.5 to 8.
		Assert.InRange(tube.mesh.vertices.Max(v => v.y), 6.5f, 8f);
	}

	[Fact]
	public void StretchLaysTheSourceMeshAlongTheSplineOnItsAxisRepeatedWithSpacing()
	{
		StretchMesh stretch = Make("Rail", typeof(SplineComputer), typeof(StretchMesh)).GetComponent<StretchMesh>();
		stretch.GetComponent<SplineComputer>().spline = Line(Spline.SplineType.Linear, A, B);
		stretch.sourceMesh = new Mesh();
		// The source quad spans x -0.5 to 0.5 and z 0 to 1, with normals facing down.
		stretch.sourceMesh.vertices = new Vector3[] { new Vector3(-0.5f, 0f, 0f), new Vector3(0.5f, 0f, 0f), new Vector3(-0.5f, 0f, 1f), new Vector3(0.5f, 0f, 1f) };
		stretch.sourceMesh.triangles = new int[] { 0, 2, 1, 1, 2, 3 };
		stretch.sourceMesh.normals = new Vector3[] { -Vector3.up, -Vector3.up, -Vector3.up, -Vector3.up };
		stretch.color = new Color(0.7f, 0.3f, 0.1f, 1f);
		stretch.repeat = 2;
		stretch.spacing = 0.5f;
		stretch.recalculateNormals = true;
		Activate(stretch);

		Engine.Frame(0.02f);
		Vector3[] vertices = stretch.mesh.vertices;
		// Vertices 0 and 2 are the start and end rows of the first copy and 4 and 6 those of the
		// second, so each copy spans 2.5 units with a 2.5 gap between them.
		Assert.Equal(new Vector3[] { new Vector3(0f, 0f, 0.5f), new Vector3(2.5f, 0f, 0.5f), new Vector3(5f, 0f, 0.5f), new Vector3(7.5f, 0f, 0.5f) },
			new Vector3[] { vertices[0], vertices[2], vertices[4], vertices[6] });
		// Recalculated normals follow the winding, so they face up even though the source's faced
		// down.
		Assert.All(stretch.mesh.normals, n => Assert.Equal(Vector3.up, n));
		Assert.All(stretch.mesh.colors, c => Assert.Equal(stretch.color, c));

		stretch.axis = StretchMesh.Axis.X;
		Engine.Frame(0.02f);
		// On the X axis the source's x runs along the spline: vertex 1 (0.5, 0, 0) moves to x 2.5,
		// and vertex 2 keeps its z of 1 across the spline.
		Assert.Equal(new Vector3(2.5f, 0f, 0f), stretch.mesh.vertices[1]);
		Assert.Equal(new Vector3(0f, 0f, 1f), stretch.mesh.vertices[2]);
		Assert.All(stretch.mesh.normals, n => Assert.Equal(Vector3.up, n));

		stretch.multithreaded = true;
		// Widening each frame until the threaded build reports a depth of at least 1.5, then
		// building off the thread again before the last checks.
		for(int i = 0; i < 200 && stretch.mesh.vertices.Max(v => v.z) < 1.5f; i++)
		{
			stretch.width += 0.05f;
			Engine.Frame(0.02f);
			Thread.Sleep(5);
		}
		stretch.multithreaded = false;
		Assert.InRange(stretch.mesh.vertices.Max(v => v.z), 1.5f, 3f);
		Assert.All(stretch.mesh.normals, n => Assert.Equal(Vector3.up, n));
	}
}
