using UnityEngine;

namespace RENNOVIA {
	/// <summary>
	/// Holds a spline and the branches that leave it, and evaluates it in world space for its users
	/// </summary>
	public class SplineComputer : MonoBehaviour {
		public Spline spline = new Spline (Spline.SplineType.Bezier);
		public Kernel.Space space = Kernel.Space.World;
		public SplineBranch[] branches = new SplineBranch[0];

		public SplineBranch[] GetBranches () {
			return branches;
		}

		/// <summary>
		/// Evaluates the spline of the last branch in the path, or this one when the path is empty
		/// </summary>
		public SplineResult Evaluate (float percent, SplineBranch[] path) {
			SplineComputer target = path.Length > 0 ? path[path.Length - 1].computer : this;
			SplineResult result = target.spline.Evaluate (percent);
			if (target.space == Kernel.Space.Local) {
				result.position = target.transform.TransformPoint (result.position);
				result.direction = target.transform.TransformDirection (result.direction);
				result.normal = target.transform.TransformDirection (result.normal);
			}
			return result;
		}

		/// <summary>
		/// The percent of the point on the spline nearest to a world position
		/// </summary>
		public float Project (Vector3 worldPoint, float resolution) {
			if (space == Kernel.Space.Local) {
				worldPoint = transform.InverseTransformPoint (worldPoint);
			}
			return spline.Project (worldPoint, resolution);
		}
	}
}
