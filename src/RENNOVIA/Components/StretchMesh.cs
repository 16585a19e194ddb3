/*
 * Mesh generator that lofts a source mesh along the spline, optionally repeated with spacing and
 * aligned to a chosen axis. Update compares every setting with its last-seen copy and raises the
 * rebuild flag on any change; when the source mesh changes it also refreshes a copy the build
 * thread can read. LateUpdate then takes one of two paths. With multithreading on, it hands work
 * to a background thread that fills tsMesh through BuildTSMesh and collects finished results. With
 * it off, it stops that thread and builds synchronously through BuildMesh. Both paths move
 * local-space results into world space, write them into the Unity mesh and assign it to the
 * filter.
 */
using UnityEngine;

namespace RENNOVIA.Components {
	public class StretchMesh : SplineMeshGeneration {
		/// <summary>
		/// Axis alignments of the source mesh
		/// </summary>
		public enum Axis {
			/// <summary>
			/// Declaration order matters: BuildTSMesh passes this value to LoftMesh cast to int, so
			/// X is 0 and NegativeZ is 5.
			/// </summary>
			X,
			Y,
			Z,
			NegativeX,
			NetativeY,
			NegativeZ
		}

		/// <summary>
		/// The source mesh
		/// </summary>
		public Mesh sourceMesh;
			
		/// <summary>
		/// The axis alignment
		/// </summary>
		public Axis axis = Axis.Z;

		/// <summary>
		/// Should the algorithm repeat the mesh
		/// </summary>
		public int repeat = 1;
		/// <summary>
		/// How much distance should there be between repeats
		/// </summary>
		[Range(0.0f,1.0f)]		
		public float spacing = 0.0f;

		/// <summary>
		/// Should it recalc normals - normally you want it, exceptions might occur
		/// </summary>
		public bool recalculateNormals = false;

		// Special options to track changes
		private Axis lastAxis = Axis.Z;
		private float lastSpacing = 0.0f;
		private int lastRepeat = 1;
		private bool lastRecalculate = false;
		/// <summary>
		/// Starts null, so the first Update that sees an assigned source mesh copies it into
		/// threadSourceMesh and raises rebuild.
		/// </summary>
		private Mesh lastMesh;
		// Unity's mesh can be read only on the main thread, so Update copies the source for the build thread
		private TS_Mesh threadSourceMesh;


		/// <summary>
		/// Awake this instance
		/// </summary>
		public override void Awake () {
			base.Awake ();

			// Each component gets its own Mesh instance, which later builds overwrite in place
			// through WriteMesh.
			mesh = new Mesh();
			mesh.name = "Stretch Mesh";
		}

		/// <summary>
		/// Start this instance
		/// </summary>
		private void Start () {}

		/// <summary>
		/// Update this instance
		/// </summary>
		public void Update () {
			base.Update ();
			if (lastAxis != axis) {
				lastAxis = axis;
				rebuild = true;
			}
			if (lastRepeat != repeat) {
				rebuild = true;
				lastRepeat = repeat;
			}
			if (lastSpacing != spacing) {
				lastSpacing = spacing;
				rebuild = true;
			}
			if (lastMesh != sourceMesh) {
				lastMesh = sourceMesh;
				// The copy is taken here on the main thread; when the source is cleared the copy
				// becomes null, and BuildTSMesh then returns early before using it.
				threadSourceMesh = sourceMesh != null ? new TS_Mesh(sourceMesh) : null;
				rebuild = true;
			}
			if (lastRecalculate != recalculateNormals) {
				lastRecalculate = recalculateNormals;
				rebuild = true;
			}
		}

		/// <summary>
		/// Builds the mesh using the multithreading method
		/// </summary>
		private void BuildTSMesh () {
			// Make sure we have sourcemesh
			if (sourceMesh == null) {
				return;
			}

			// Setup the mesh utility
			meshUtility.color = color;
			meshUtility.size = width;
			meshUtility.backwardProgress = backwardProgress;
			meshUtility.forwardProgress = forwardProgress;
			meshUtility.computer = computer;
			meshUtility.offset = offset;
			meshUtility.resolution = resolution;
			
			// Make a TS_Mesh from the sourceMesh, or take the copy Update made when on the build thread
			TS_Mesh sourceMeshTS = System.Threading.Thread.CurrentThread == mainThread ? new TS_Mesh(sourceMesh) : threadSourceMesh;

			// Generate spline data
			computer.spline.BakeData(resolution);

			tsMesh = meshUtility.LoftMesh(sourceMeshTS, (int)axis, repeat, spacing);
		}

		/// <summary>
		/// Builds mesh using the Unity native method
		/// </summary>
		private void BuildMesh () {
			// Make sure we got a source mesh
			if (sourceMesh == null) {
				return;
			}

			// Build the TS_Mesh
			BuildTSMesh ();

			// If control points are in local space transform the mesh to global space since its calculated localy
			if (computer.space == Kernel.Space.Local) {
				MeshGenUtility.TransformMesh (ref tsMesh, transform);
			}	

			// Write mesh to the unity mesh
			tsMesh.WriteMesh (ref mesh);	// Update mesh

			// Normals are recalculated only after WriteMesh, so they are computed from the
			// vertices just written.
			if (recalculateNormals) {
				mesh.RecalculateNormals ();
			}

			// Update mesh
			if (filter != null) {
				// Without a filter the mesh is still rebuilt, just not assigned.
				filter.sharedMesh = mesh;
			}
		}

		/// <summary>
		/// Raises the late update event
		/// </summary>
		private void LateUpdate () {                
			// Use the multithreaded implementation
			if (useMultithread) {

				// Start the build thread if its not there
				if (buildThread == null) {
					// Created on the first multithreaded LateUpdate; BuildMeshThread keeps looping
					// only while buildThread still refers to its own thread, so nulling or
					// replacing the field ends that loop.
					buildThread = new System.Threading.Thread(BuildMeshThread);
					buildThread.Start();
				}

				// Check if thread died
				if (!buildThread.IsAlive) {
					Debug.Log ("Thread died");
				}

				// hasUpdate marks a finished build that is waiting to be written; while it is set,
				// BuildMeshThread does not start another build.
				if (tsMesh.hasUpdate) {
					// Take it and make a new tsMesh at once, so the thread never builds into the one read here
					TS_Mesh builtMesh = tsMesh;
					tsMesh = new TS_Mesh();

					// If control points are in local space transform the mesh to global space since its calculated localy
					if (computer.space == Kernel.Space.Local) {
						MeshGenUtility.TransformMesh (ref builtMesh, transform);
					}	

					// Write mesh to the unity mesh
					builtMesh.WriteMesh (ref mesh);

					if (recalculateNormals) {
						mesh.RecalculateNormals ();
					}
					
					// Update mesh
					if (filter != null) {
						filter.sharedMesh = mesh;
					}

					// Release the thread so it can continue
					holdThread = false;
				}
			}
			else {
				
				// Release thread
				holdThread = false;
				// Turning multithreading off aborts any running build thread and clears the
				// reference, so turning it back on later starts a new thread.
				if (buildThread != null) {
					buildThread.Abort();
					buildThread = null;
				}

				// Build if this section is marked for rebuild
				if (rebuild || update) {
					// Synchronous builds run at most once per frame here, and only while rebuild
					// or update is set.
					BuildMesh();
				}
				
			}
		}

		/// <summary>
		/// With multithreading on, only the flag is raised and the build thread picks it up;
		/// otherwise the mesh is rebuilt within this call.
		/// </summary>
		public override void Rebuild () {
			base.Rebuild();
			if (useMultithread) {
				rebuild = true;
			}
			else {
				BuildMesh();
			}
		}

		private void BuildMeshThread () {
			// Each pass builds only when a rebuild or update is requested and no finished mesh is
			// still waiting to be collected by LateUpdate.
			while (multithreaded && buildThread == System.Threading.Thread.CurrentThread) {
				if (rebuild || update) {

					// just start building if there is no tsMesh waiting, might be overkill but has to be safe
					if (!tsMesh.hasUpdate) {
						BuildTSMesh ();
					}
				}
			}
		}
	}
}
