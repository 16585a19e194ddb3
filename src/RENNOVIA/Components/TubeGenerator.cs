/*
 * Mesh generator that builds a tube along the spline through meshUtility.GenerateTube, with
 * settings for side count, roundness, rotation, caps, face flipping, double-sided faces and UV
 * scale and offset. Update compares each setting with a last-seen copy and raises rebuild when one
 * changes. LateUpdate takes one of two paths. With multithreading on, it collects results from a
 * background thread running BuildTSMesh. With it off, it stops that thread and calls BuildMesh
 * when a rebuild or update is pending. A build fills tsMesh and moves it to world space when the
 * spline is in local space. It then writes tsMesh into the Unity mesh and hands that mesh to the
 * filter.
 */
using UnityEngine;
using RENNOVIA;

namespace RENNOVIA.Components {
	public class TubeGenerator : SplineMeshGeneration {
		/// <summary>
		/// Number of sides for each spline step
		/// </summary>
		public int sides = 12;
		/// <summary>
		/// Should the ends be cappped
		/// </summary>
		public bool cap = false;
		/// <summary>
		/// Should the faces be flipped
		/// </summary>
		public bool flipFaces = false;
		/// <summary>
		/// Should the faces be double sided
		/// </summary>
		public bool doubleSided = false;

		/// <summary>
		/// How much of the mesh should be generated
		/// </summary>
		[Range(0.0f,360.0f)]
		public float roundness = 360.0f;

		/// <summary>
		/// How much should the mesh be rotated
		/// </summary>
		[Range(0.0f,360.0f)]
		public float rotation = 0.0f;

		/// <summary>
		/// The UV scale
		/// </summary>
		public Vector3 uvScale = Vector3.one;
		public Vector2 uvOffset = Vector2.zero;

		// Variables to track changes
		private bool lastCap;
		/// <summary>
		/// The tracked copies start at zero or false, so default settings such as 12 sides,
		/// roundness 360 and a uvScale of one differ from them, and the first Update raises
		/// rebuild.
		/// </summary>
		private int lastSides;
		private float lastRoundness;
		private float lastrotation;
		protected Vector3 lastUVScale;
		protected Vector2 lastUVOffset;

		// Should the generator cap the mesh
		private bool useCap {
			get {
				// Caps are added only where the tube has open ends: an open spline, or a closed
				// one trimmed below full length. Example: with cap on, a closed spline at
				// trimmedPercent 1 gets no caps, and the same spline at 0.8 gets them.
				return cap && (!computer.spline.closed || trimmedPercent < 1.0f);
			}
		}
		
		/// <summary>
		/// Raises the awake event
		/// </summary>
		public override void Awake () {
			base.Awake ();
			// Each component gets its own Mesh, overwritten in place by WriteMesh on every build.
			mesh = new Mesh();
			mesh.name = "tube";
		}

		/// <summary>
		/// Builds a TS_Mesh based on the tube generator properties
		/// </summary>
		private void BuildTSMesh () {
			// Dont allow 2 sides or less
			if (sides <= 2) {
				// Fewer than three sides cannot enclose a tube, so the build returns without
				// touching tsMesh.
				return;
			}

			// Set the parameters
			meshUtility.color = color;
			meshUtility.size = width;
			meshUtility.backwardProgress = backwardProgress;
			meshUtility.forwardProgress = forwardProgress;
			meshUtility.computer = computer;
			meshUtility.doubleSided = doubleSided;
			meshUtility.flipFaces = flipFaces;
			meshUtility.offset = offset;
			meshUtility.resolution = resolution;
			meshUtility.uvOffset = uvOffset;
			meshUtility.uvScale  = uvScale;

			// Generate the mesh
			meshUtility.GenerateTube (ref tsMesh, sides, roundness, rotation, useCap);
		}

		/// <summary>
		/// Builds the mesh.
		/// </summary>
		private void BuildMesh () {	
			// Build the TS_Mesh representation of the mesh
			BuildTSMesh ();

			// If control points are in local space transform the mesh to global space since its calculated localy
			if (computer.space == Kernel.Space.Local) {
				MeshGenUtility.TransformMesh (ref tsMesh, transform);
			}	

			// Write mesh to the unity mesh
			tsMesh.WriteMesh (ref mesh);	// Update mesh

			// Update mesh
			if (filter != null) {
				filter.sharedMesh = mesh;
			}
		}

				
		/// <summary>
		/// Builds/Updates the mesh on the built in unity calculator
		/// </summary>
		private void LateUpdate () {
			// Use the mutlithreaded implementation
			if (useMultithread) {		
				
				// Start the build thread if its not there
				if (buildThread == null) {
					// Created on the first multithreaded LateUpdate; BuildMeshThread loops only
					// while buildThread refers to its own thread.
					buildThread = new System.Threading.Thread(BuildMeshThread);
					buildThread.Start();
				}

				// Check if thread died
				if (!buildThread.IsAlive) {
					Debug.Log ("Thread died");
				}
				
				// if a new TS_mesh is ready to be converted over..
				if (tsMesh.hasUpdate) {
					// Take it and make a new tsMesh at once, so the thread never builds into the one read here
					TS_Mesh builtMesh = tsMesh;
					// A new tsMesh is put in place before writing, so the build thread never fills
					// the instance being written here.
					tsMesh = new TS_Mesh();

					// If control points are in local space transform the mesh to global space since its calculated localy
					if (computer.space == Kernel.Space.Local) {
						MeshGenUtility.TransformMesh (ref builtMesh, transform);
					}	
					
					// Write mesh to the unity mesh
					builtMesh.WriteMesh (ref mesh);	// Update mesh		
					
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
				// reference, so turning it back on starts a new one.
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
		/// Rebuild this instance only marking it for rebuild in the multi-threaded algorithm
		/// </summary>
		public override void Rebuild () {
			// With multithreading on, only the flag is raised for the build thread; otherwise the
			// mesh is rebuilt within this call.
			base.Rebuild();
			if (useMultithread) {
				rebuild = true;
			}
			else {
				BuildMesh();
			}
		}

		/// <summary>
		/// Build mesh algorithm running in a thread
		/// </summary>
		private void BuildMeshThread () {
			while (multithreaded && buildThread == System.Threading.Thread.CurrentThread) {
				if (rebuild || update) {
					
					// just start building if there is no tsMesh waiting, might be overkill but has to be safe
					if (!tsMesh.hasUpdate) {
						// Skipped while a finished mesh still waits for LateUpdate, so an unread
						// result is not replaced.
						BuildTSMesh ();
					}
				}
			}
		}

		/// <summary>
		/// Update this instance
		/// </summary>
		public void Update () {
			// Call base function
			base.Update ();

			// Track UV changes
			if (lastUVScale != uvScale) {
				lastUVScale = uvScale;
				rebuild = true;
			}
			if (lastUVOffset != uvOffset) {
				lastUVOffset = uvOffset;
				rebuild = true;
			}

			// Track changes in translations
			if (lastOffset != offset) {
				// lastOffset, lastFlipped and lastDoubleSided are not declared in this class; they
				// are tracking fields shared with the base class.
				lastOffset = offset;
				rebuild = true;
			}
			
			// Track changes in the cap parameter
			if (lastCap != cap) {
				lastCap = cap;
				rebuild = true;
			}
			
			// Track changes in the sides
			if (lastSides != sides) {
				lastSides = sides;
				rebuild = true;
			}
			
			// Track changes in the roundness parameter
			if (lastRoundness != roundness) {
				lastRoundness = roundness;
				rebuild = true;
			}
			
			// Track changes in rotation
			if (lastrotation != rotation) {
				lastrotation = rotation;
				rebuild = true;
			}
			
			// Track changes in flipmode
			if (lastFlipped != flipFaces) {
				lastFlipped = flipFaces;
				rebuild = true;
			}
			
			// Track changes in mode
			if (lastDoubleSided != doubleSided) {
				lastDoubleSided = doubleSided;
				rebuild = true;
			}
		}
	}
}
