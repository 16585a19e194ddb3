using System;
using UnityEngine;

namespace RENNOVIA {
	/// <summary>
	/// A control point of a spline. tangent is the handle before the point; a Broken point has its
	/// own handle after it, tangent2, where a smooth one mirrors tangent.
	/// </summary>
	[Serializable]
	public class SplinePoint {
		public enum Type { Smooth, Broken };

		public Vector3 position;
		public Vector3 tangent;
		public Vector3 tangent2;
		public Type type = Type.Smooth;
		public float size = 1.0f;
		public Color color = Color.white;
		public Vector3 normal = Vector3.up;

		public SplinePoint (Vector3 position, Vector3 tangent) {
			this.position = position;
			this.tangent = tangent;
			this.tangent2 = position + (position - tangent);
		}

		public SplinePoint (SplinePoint p) {
			position = p.position;
			tangent = p.tangent;
			tangent2 = p.tangent2;
			type = p.type;
			size = p.size;
			color = p.color;
			normal = p.normal;
		}
	}
}
