using System;
using UnityEngine;

namespace RENNOVIA {
	/// <summary>
	/// What evaluating a spline gives at one percent
	/// </summary>
	[Serializable]
	public class SplineResult {
		public Vector3 position;
		public Vector3 direction;
		public Vector3 normal = Vector3.up;
		public float size = 1.0f;
		public Color color = Color.white;
		public int pointIndex;

		public SplineResult () {}

		public SplineResult (Vector3 position) {
			this.position = position;
		}

		/// <summary>
		/// Interpolates every value between a and b
		/// </summary>
		public static SplineResult Lerp (SplineResult a, SplineResult b, float t) {
			SplineResult result = new SplineResult (Vector3.Lerp (a.position, b.position, t));
			result.direction = Vector3.Lerp (a.direction, b.direction, t);
			result.normal = Vector3.Lerp (a.normal, b.normal, t);
			result.size = Mathf.Lerp (a.size, b.size, t);
			result.color = Color.Lerp (a.color, b.color, t);
			result.pointIndex = t < 0.5f ? a.pointIndex : b.pointIndex;
			return result;
		}
	}
}
