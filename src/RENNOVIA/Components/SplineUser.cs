/*
 * Base component for objects that read a spline. On Awake it finds or creates a SplineComputer. It
 * derives a step size from that spline's precision and point count, and it keeps a path of
 * SplineBranch entries. EnterBranch appends a branch chosen from the branches of the last entry's
 * computer, or of its own computer while the path is empty. ExitBranch drops the last entry and
 * ClearBranchPath empties the path. Rebuild does nothing here and is overridden by the mesh
 * generators.
 */
using UnityEngine;
using RENNOVIA;

namespace RENNOVIA.Components {
	public class SplineUser : MonoBehaviour {
		/// <summary>
		/// Left null in the inspector, this is filled by Awake, so any member that reads
		/// computer.spline expects Awake to have run first.
		/// </summary>
		public SplineComputer computer;

		/// <summary>
		/// How should the mesh be generated, 1.0f to produce the best results, 0.5f for half of that resolution
		/// </summary>
		[Range(0.0f,1.0f)]
		public float resolution = 1.0f;

		/// <summary>
		/// Ordered from the first branch entered to the latest; the computer of the last entry
		/// supplies the choices for the next EnterBranch call.
		/// </summary>
		[HideInInspector]
		public SplineBranch[] path = new SplineBranch[0];

		/// <summary>
		/// How many sections does the spline contain based on the precision
		/// </summary>
		/// <value>The iterations.</value>
		public int iterations { get { return Mathf.CeilToInt( 1.0f / (1.0f - computer.spline.precision) * computer.spline.points.Length) + 1; } }

		/// <summary>
		/// How much the mesh should progress per generation step
		/// </summary>
		/// <value>The move step.</value>
		public float moveStep { 
			// Example: precision 0.5, resolution 1 and 4 points give (1 - 0.5) / 4 = 0.125;
			// resolution 0.5 gives (1 - 0.25) / 4 = 0.1875, so a lower resolution means larger
			// steps. Resolution is clamped to 0..1 first.
			get {
				if (computer.spline.points.Length == 0) {
					return 0.0f;
				}
				return (1.0f - computer.spline.precision * Mathf.Clamp01 (resolution)) / computer.spline.points.Length;
			}
			set {}
		}

		/// <summary>
		/// Rebuild
		/// </summary>
		public virtual void Rebuild () {}

		public virtual void Awake () {
			// If there is no computer assigned try get the attached one or make a new one
			if (computer == null) {
				computer = GetComponent<SplineComputer>();
			}
			// The attached SplineComputer is preferred; a new one is added only when the
			// GameObject has none, so computer is never null after Awake.
			if (computer == null) {
				computer = gameObject.AddComponent<SplineComputer>();
			}
		}

		/// <summary>
		/// Enters the branch.
		/// </summary>
		/// <param name="branchIndex">Branch index</param>
		public void EnterBranch (int branchIndex) {
			// Get the spline branches from the last object in the path or the computer itself if the path is empty yet
			SplineBranch[] branches = computer.GetBranches();
			// Without this, entering a second branch would pick from the root spline's branches
			// instead of those of the spline the path currently ends on.
			if (path.Length > 0) {
				branches = path[path.Length - 1].computer.GetBranches();
			}

			// If the index is out of range return an error message
			if (branchIndex < 0 || branchIndex >= branches.Length) {
				// An invalid index leaves the path unchanged.
				Debug.LogError ("Branch index out of range");
				return;
			}

			// Make a new path
			SplineBranch[] p = new SplineBranch[path.Length + 1];
			// The path is rebuilt one element longer rather than resized in place; existing
			// entries keep their order and the new branch goes last.
			path.CopyTo(p, 0);
			p[p.Length-1] = branches[branchIndex];

			// Assign the path
			path = p;
		}

		/// <summary>
		/// Exits the branch.
		/// </summary>
		public void ExitBranch () {
			// Check if there is an entered path, if not return
			if (path.Length == 0) {
				return;
			}

			// Make a new smaller path
			SplineBranch[] p = new SplineBranch[path.Length - 1];
			for (int i = 0; i < p.Length; i++) {
				p[i] = path[i];
			}

			// Assign the path
			path = p;
		}

		/// <summary>
		/// Clears the path, the computer will resume calculations on the main spline again
		/// </summary>
		public void ClearBranchPath() {
			// Just make a new path
			path = new SplineBranch[0];
		}
			
	}
}
