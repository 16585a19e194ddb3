/*
 * Pairs a SplineComputer with two point indices; isValid only checks that the computer reference
 * is set.
 */
using System;
using UnityEngine;

namespace RENNOVIA {
	[Serializable]
	public class SplineBranch {
		public int point1;
		public int point2;
		public SplineComputer computer;

		public SplineBranch (SplineComputer s, int p1, int p2) {
			computer = s;
			point1 = p1;
			point2 = p2;
		}

		public bool isValid {
			get {
				return computer != null;
			}
			set {}
		}
	}
}
