/*
 * Serializable spline model: an array of control points joined by Catmull-Rom, Bezier or linear
 * segments and addressed by a percent from 0 to 1, spread evenly over the points.Length - 1
 * segments. Evaluate and EvaluatePosition map a percent to a segment index and a local percent,
 * then dispatch to the matching point function. Evaluate also blends per-point size, color and
 * normal and estimates a direction. BakeData stores Evaluate samples at a fixed step for
 * EvaluateBaked to interpolate, while ApproximateLength and Project walk the spline with steps
 * derived from precision. On closed splines the point functions overwrite the last point with the
 * first, so the last element mirrors the start.
 */
using System;
using UnityEngine;

namespace RENNOVIA {
	[Serializable]
	public class Spline {
		/// <summary>
		/// Trying to keep overrides to a minimum wich is why this is public
		/// </summary>
		public SplinePoint[] points = new SplinePoint[0];
		public enum SplineType { CatmullRom, Bezier, Linear };  // Interpolation methods
		public SplineType type = SplineType.Bezier;				// Decides what interpolation method to use
		public bool closed = false;                             // True if the spline is closed and returns to itself
		/// <summary>
		/// The precision of the spline. 
		/// </summary>
		[Range(0.0f,0.9999f)]	
		public float precision = 0.9f;
		
		// How does the mesh interpolate the points
		public AnimationCurve pointInterpolation;

		/// <summary>
		/// Filled by BakeData and read by EvaluateBaked; null until the first bake and again after
		/// ClearBakedData.
		/// </summary>
		private SplineResult[] bakedData;

		// Constructor
		public Spline(SplineType t) {
			type = t;
			this.points = new SplinePoint[0];
			// The curve starts non-null, so Evaluate blends size, color and normal through it
			// rather than linearly unless it is later set to null.
			pointInterpolation = new AnimationCurve();
		}

		/// <summary>
		/// Is there any baked results?
		/// </summary>
		/// <value><c>true</c> if baked data; otherwise, <c>false</c>.</value>
		public bool hasBakedData {
			get {
				// True only after a bake has produced at least one sample.
				return bakedData != null && bakedData.Length > 0 ? true : false;
			}
			set {}
		}

		/// <summary>
		/// Clears the baked data
		/// </summary>
		public void ClearBakedData () {
			bakedData = null;
		}

		/// <summary>
		/// Bake the spline to some data
		/// </summary>
		public void BakeData (float resolution) {
			BakeData (0.0f, 1.0f, resolution);
		}

		/// <summary>
		/// Bakes the spline data between the point from[0.0f-1.1f] and to[0.0f-1.1f]
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public void BakeData (float from, float to, float resolution) {
			// Get move step
			float step = (1.0f - precision) / points.Length / resolution;
			// Calculate the amount of steps
			int steps = Mathf.CeilToInt (Mathf.Abs(to - from) / step) + 1;
			// Example: precision 0.5, 4 points and resolution 1 give a step of 0.5 / 4 / 1 =
			// 0.125, so baking 0 to 1 needs ceil(8) + 1 = 9 samples. A higher resolution divides
			// the step: resolution 2 halves it to 0.0625. The inspector Range on precision stops
			// below 1, where the step would reach zero.
			bakedData = new SplineResult[steps];	// Make a new baked data array
			float pos = from;
			int index = 0;
			// All but the last sample are taken at from + k times step; the last slot is evaluated
			// at exactly to, so float drift never leaves the end unsampled. In the example the
			// samples are 0, 0.125, up to 0.875, then 1.
			while (index < steps - 1) {
				bakedData[index] = Evaluate (pos);	// Write to baked data
				index++;
				pos += step;
			}
			// Write last point
			bakedData[index] = Evaluate (to);
		}

		/// <summary>
		/// Sets a control point using position and tangent
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="pointPos">Point position.</param>
		/// <param name="tanPos">Tanent position.</param>
		public void SetControlPoint (int index, Vector3 pointPos, Vector3 tanPos) {
			// An index past the end grows the array to index + 1. Example: with 2 points and index
			// 4, points 0 and 1 are kept, slots 2 and 3 get points at the origin with zero
			// tangents, and the new point goes in slot 4.
			if (index >= this.points.Length) {
				SplinePoint[] p = new SplinePoint[index + 1];
				for (int i = 0; i < p.Length; i++) {
					if (i < this.points.Length) {
						p[i] = this.points[i];
					} else if (i == index) {
						p[i] = new SplinePoint(pointPos, tanPos);
					} else {
						p[i] = new SplinePoint (Vector3.zero, Vector3.zero);
					}
				}
				this.points = p;
			} else {
				// An existing point is edited in place, so any other data it holds is kept.
				this.points[index].position = pointPos;
				this.points[index].tangent = tanPos;
			}
		}

		/// <summary>
		/// Sets a control point
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="point">Point.</param>
		public void SetControlPoint (int index, Vector3 pointPos) {
			// Unlike the overload above, gap slots also get the new position. Example: 2 points
			// and index 4 put slots 2, 3 and 4 all at pointPos, each with its tangent on that same
			// position.
			if (index >= this.points.Length) {
				SplinePoint[] p = new SplinePoint[index + 1];
				for (int i = 0; i < p.Length; i++) {
					if (i < this.points.Length) {
						p[i] = this.points[i];
					} else {
						p[i] = new SplinePoint (pointPos, pointPos);
					}
				}
				this.points = p;
			} else {
				// An existing slot is replaced by a whole new point built from the position alone,
				// rather than having only its position and tangent edited.
				this.points[index] = new SplinePoint (pointPos, pointPos);
			}
		}

		/// <summary>
		/// Sets the main control point
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="point">Point.</param>
		public void SetControlPoint (int index, SplinePoint p) {
			// Every new slot, gaps included, is filled with a SplinePoint constructed from p.
			if (index >= this.points.Length) {
				SplinePoint[] np = new SplinePoint[index + 1];
				for (int i = 0; i < np.Length; i++) {
					if (i < this.points.Length) {
						np[i] = this.points[i];
					} else {
						np[i] = new SplinePoint (p);
					}
				}
				this.points = np;
			} else {
				this.points[index] = new SplinePoint (p);
			}
		}

		/// <summary>
		/// Inserts a position point. 
		/// Will insert points in a linear line if the spline used is catutllrom or bezier tangents will be set to the same position as the point.
		/// </summary>
		/// <param name="positions">Positions.</param>
		public void InsertPositionPoints (Vector3[] positions) {
			// Replaces the whole points array rather than inserting into it; an empty positions
			// array leaves the spline with no points.
			SplinePoint[] p = new SplinePoint[positions.Length];
			for (int i = 0; i < p.Length; i++) {
				p [i] = new SplinePoint (positions [i], positions [i]);
			}
			points = p;
		}
		
		/// <summary>
		/// Calculate approximated length between each points
		/// </summary>
		public float ApproximateLength( float from, float to, float resolution ) {

			// calc number of steps to take
			float step = (1.0f - precision) / points.Length / resolution;	
			
			// Iterate from point to point
			float prevPoint = from;
			// Sums straight chord lengths between consecutive samples, so the result never exceeds
			// the arc length and approaches it as the step shrinks. MoveTowards lands exactly on
			// to at the final step, which ends the loop; if from is at or above to, the result is
			// 0.
			Vector3 prevEvalPoint = EvaluatePosition (prevPoint);
			float result = 0.0f;
			while (prevPoint < to) {
				prevPoint = Mathf.MoveTowards (prevPoint, to, step);
				Vector3 point = EvaluatePosition (prevPoint);
				result += Vector3.Distance (point, prevEvalPoint);
				prevEvalPoint = point;
			}
			return result;
		}
		
		/// <summary>
		/// Project from a position, will return the closest already evaluated point
		/// </summary>
		public float Project (Vector3 point, float resolution) {
			// With no points, or only one, there is nothing to search, so 0 is returned.
			if (points.Length == 0) {
				return 0.0f;
			}
			if (points.Length == 1) {
				return 0.0f;
			}

			// take first as current smallest distance
			float smallestValue = 0.0f;
			float smallestDist = Vector3.Distance (point, EvaluatePosition(smallestValue));

			// Example: precision 0.5, resolution 1 and 4 points give a step of 0.125, so the
			// candidates are 0, 0.125, up to 0.875; the loop stops once progress reaches 1.
			// Resolution is clamped to 0..1 here.
			float step = (1.0f - precision * Mathf.Clamp01 (resolution)) / points.Length;

			float progress = step;
			while (Mathf.Approximately (progress, 1.0f) == false) {
				
				// save current pos
				float cur_dist = Vector3.Distance (point, EvaluatePosition(progress));
				
				// check if less
				if (cur_dist < smallestDist) {
					// Strict less-than keeps the earliest percent when two samples tie.
					smallestDist = cur_dist;
					smallestValue = progress;
				}

				// step
				progress = Mathf.MoveTowards (progress, 1.0f, step);
			}
			return smallestValue;
		}

		/// <summary>
		/// Gets the point index from the input
		/// </summary>
		/// <returns>The point index.</returns>
		/// <param name="input">Input.</param>
		public int GetPointIndex (float input) {
			// Example: 4 points and input 0.5 give floor(3 × 0.5) = 1, the second segment. Input 1
			// gives 3, one past the last segment, which is why the evaluators replace it with
			// points.Length - 2.
			return Mathf.FloorToInt ((points.Length - 1) * input);
		}

		/// <summary>
		/// Will calculate the normal at the specified index
		/// </summary>
		/// <returns>The normal.</returns>
		/// <param name="index">Index.</param>
		public Vector3 CalculateNormal (int index) {
			// Store normals in a vector
			if (points.Length < 3) {
				// Each normal is the cross product of two edges from the point, so it needs two
				// other points.
				Debug.Log ("Spline needs to have at least 3 control points in order to calculate normals");
				return Vector3.zero;
			}

			// Forward of backwards plane as a ref to calculate the normal
			Vector3 AB = Vector3.zero;
			Vector3 AC = Vector3.zero;
			
			// Starting point
			// If spline is closed then the last point + 1 will connect to the main spline again, so we can sample from there - if not closed sample from the 2 first control points
			if (index == 0) {	
				// A closed spline takes the point before the start from points.Length - 2, because
				// the last element mirrors the first once the point functions have run.
				if (closed) {
					AB = points[index].position - points[index + 1].position;
					AC = points[index].position - points[points.Length-2].position;
				} else {
					AB = points[0].position - points[1].position;
					AC = points[0].position - points[2].position;
				}
			} else if (index == points.Length - 1) {	// This is the finisher, if the spline is not closed just sample from the last 3 control points - if it is closed then the last point will be the same as the main spline again and we need to sample from -3 -2 - 1
				// The end point always uses the two points before it; the closed flag is not
				// checked here.
				AB = points[points.Length-1].position - points[points.Length - 3].position;
				AC = points[points.Length-1].position - points[points.Length-2].position;
			} else {	// This is for mid sections always sample from the points forward and backwards of the iterate
				AB = points[index].position - points[index + 1].position;
				AC = points[index].position - points[index - 1].position;
			}
			
			// Edge order sets which side the normal faces, so swapping AB and AC flips it.
			// Collinear neighbours give a zero cross product and therefore a zero normal.
			return Vector3.Cross (AB.normalized, AC.normalized).normalized;
		}	

		/// <summary>
		/// Evaluates the spline at the given percentage
		/// </summary>
		public SplineResult EvaluateBaked  (float percent) {
			// Without baked data a default SplineResult is returned.
			if (hasBakedData == false) {
				return new SplineResult();
			}
			// Get the index and local percentage section
			float percentTotal = (percent) * (bakedData.Length - 1);
			// Example: 9 samples and percent 0.3 give 2.4, so samples 2 and 3 are blended by 0.4.
			// Percent 1 gives exactly 8 with no fraction, and the direct assignment below then
			// avoids reading a ninth index that does not exist.
			int index = Mathf.FloorToInt (percentTotal);
			float percentLocal = (percentTotal) - index;
						
			SplineResult result;
			// Lerp bewteen the bakedData datas, using the local percentage
			if (percentLocal > 0.0f) {
				result = SplineResult.Lerp (bakedData[index], bakedData[index+1], percentLocal);
			} else {	// At 0.0f and just assign, saves some serious performance
				result = bakedData[index];
			}
			
			return result;
		}
		
		/// <summary>
		/// Evaluates the position.
		/// </summary>
		/// <returns>The position.</returns>
		/// <param name="percent">Percent.</param>
		public Vector3 EvaluatePosition (float percent) {
			// A closed spline needs at least three points; with fewer, the field itself is
			// switched off, and this lasts beyond the call.
			if (closed && points.Length <= 2) {
				closed = false;
			}
			Vector3 evaluatedPoint = new Vector3();

			// Get the point section
			int pointIndex = GetPointIndex (percent);
			// At percent 1 the floored index would point past the last segment, so the last
			// segment is used with local percent 1.
			if (percent >= 1.0f) {
				pointIndex = points.Length - 2;
			}
			
			float localStepLength = (1.0f / (points.Length - 1f));
			// Example: 4 points give segments of length 1/3; percent 0.5 falls in segment 1 with
			// local percent (0.5 - 1/3) / (1/3) = 0.5. Clamping keeps the local value in 0..1,
			// since this method does not clamp percent itself.
			float localPercent = Mathf.Clamp01 ((percent - (pointIndex * localStepLength)) / localStepLength);

			// A bit ugly switch in these spots, but it should be okay as we dont call this function multiple times during the frame and the jitting spikes with virtual calls..
			switch (type) {
				case SplineType.CatmullRom:
					evaluatedPoint = CatGetPoint (localPercent, pointIndex);
					break;
				case SplineType.Bezier:
					evaluatedPoint = BezierGetPoint (localPercent, pointIndex);
					break;
				case SplineType.Linear:
					evaluatedPoint = LinearGetPoint (localPercent, pointIndex);
					break;
			}
			return evaluatedPoint;
		}

		/// <summary>
		/// Evaluates the spline at a given position
		/// </summary>
		public SplineResult Evaluate (float percent) {
			if (closed && points.Length <= 2) {
				closed = false;
			}
			// Unlike EvaluatePosition, the percent is clamped first, so inputs outside 0..1
			// evaluate at an end of the spline.
			percent = Mathf.Clamp01 (percent);

			int pointIndex;		// This will store the index
			Vector3 evaluatedPoint = new Vector3();	// This will store the point

			// Get the point section based on the percentage
			pointIndex = GetPointIndex (percent);
			if (percent >= 1.0f) {
				pointIndex = points.Length - 2;
			}

			float localStepLength = (1.0f / (points.Length - 1f));
			float localPercent = Mathf.Clamp01 ((percent - (pointIndex * localStepLength)) / localStepLength);
			
			// Call the matching evaluation function and get the peek position
			switch (type) {
				case SplineType.CatmullRom:
					evaluatedPoint = CatGetPoint (localPercent, pointIndex);
					break;
				case SplineType.Bezier:
					evaluatedPoint = BezierGetPoint (localPercent, pointIndex);
					break;
				case SplineType.Linear:
					evaluatedPoint = LinearGetPoint (localPercent, pointIndex);
					break;
			}

			SplineResult result = new SplineResult (evaluatedPoint);
			result.pointIndex = pointIndex;

			// Sample size
			if (pointIndex <= points.Length - 2) {
				// Get the points in interest
				SplinePoint p1 = points[pointIndex];
				SplinePoint p2 = points[pointIndex + 1];

				// If the section to interpolate is the last section, and its closed the next point is the first point instead - or else interpolation from 0.0f to 1.0f will result in incorrect data 
				if (pointIndex == points.Length - 2 && closed) {	// We are at the end of the array and spline closed - so use the first point
					p2 = points[0];
				}

				// Do interpolation between the points
				if (pointInterpolation != null) {
					// The curve remaps only the blend weight for size, color and normal; the
					// position above always uses the plain localPercent.
					float curveValue = pointInterpolation.Evaluate(localPercent);
					result.size = Mathf.Lerp (p1.size, p2.size, curveValue);
					result.color = Color.Lerp (p1.color, p2.color, curveValue);
					result.normal = Vector3.Slerp (p1.normal, p2.normal, curveValue);
				} else {
					result.size = Mathf.Lerp (p1.size, p2.size, localPercent);
					result.color = Color.Lerp (p1.color, p2.color, localPercent);
					result.normal = Vector3.Slerp (p1.normal, p2.normal, localPercent);
				}
			} else if (closed) {	// Special case for connecting the spline looped back at 0.0f and 0.0f
				result.size = points[0].size;
				result.color = points[0].color;
				result.normal = points[0].normal;
			} else {	// Use the point as is - this is the end of the spline
				// With a single point, pointIndex 0 is above points.Length - 2, so that point's
				// own values are used as they are.
				result.size = points[pointIndex].size;
				result.color = points[pointIndex].color;
				result.normal = points[pointIndex].normal;
			}

			// Calculate point direction
			float precisionStep = (1.0f - precision) / points.Length;
			// Example: precision 0.5 and 4 points give a look-ahead of 0.125, so percent 0.5 aims
			// at 0.625. Percent 0.9 is within 0.125 of the end, so a closed spline reuses its
			// start direction and an open one looks back to 0.775.
			if (percent < 1.0f - precisionStep) {
				float p = Mathf.Clamp01 (percent + precisionStep);
				result.direction = EvaluatePosition (p) - result.position;
			} else if (closed) {
				result.direction = EvaluatePosition (precisionStep) - EvaluatePosition (0.0f);
			} else {
				float p = Mathf.Clamp01 (percent - precisionStep);
				result.direction = result.position - EvaluatePosition (p);
			}
			// If both samples coincide, normalizing leaves a zero vector.
			result.direction.Normalize ();

			return result;
		}
		
		/// <summary>
		/// Returns the point on the spine using the setup spline mode
		/// </summary>
		/// <returns>The point.</returns>
		/// <param name="percent">Percent.</param>
		/// <param name="pointIndex">Point index.</param>
		private Vector3 GetPoint (float percent, int pointIndex) {
			// Same dispatch as the switches in Evaluate and EvaluatePosition; a type outside the
			// enum yields the origin.
			switch (type) {
				case SplineType.CatmullRom:
					return CatGetPoint (percent, pointIndex);
				case SplineType.Bezier:
					return BezierGetPoint (percent, pointIndex);
				case SplineType.Linear:
					return LinearGetPoint (percent, pointIndex);
			}
			return Vector3.zero;
		}
		
		/// <summary>
		/// Linar spline point interpolation
		/// </summary>
		/// <returns>The point.</returns>
		/// <param name="t">Percent in section</param>
		/// <param name="i">Section (0, 1, 2, 3....n)</param>
		private Vector3 LinearGetPoint (float t, int i) {
			// Store the position
			Vector3 pos = Vector3.zero;

			// We need atleast 1 point in order to perform calculations
			if (points.Length > 0) {
				// An out-of-range segment returns the first point's position, or the origin when
				// there are no points.
				pos = points [0].position;
			}

			// Check if the index is withing range of the amount of sections
			if (i < points.Length - 1) {
				t = Mathf.Clamp01(t);
				i = Mathf.Clamp(i, 0, points.Length - 2);

				if (closed && i == points.Length - 2) {
					// On the closing segment the last element is overwritten with the first, so
					// the line returns to the start; this changes the points array itself.
					points[points.Length - 1] = points[0];
				}
				
				// Lerp
				Vector3 a = points[i].position;
				Vector3 b = points[i + 1].position;
				pos = Vector3.Lerp (a, b, t);
			}

			// Break - end of spline
			return pos;
		}

		/// <summary>
		/// Bezier spline point interpolation
		/// </summary>
		/// <returns>The point.</returns>
		/// <param name="t">Percent in section</param>
		/// <param name="i">Section (0, 1, 2, 3....n)</param>
		private Vector3 BezierGetPoint (float t, int i)
		{
			// Store the position
			Vector3 pos = new Vector3();

			// We need atleast 1 point in order to perform calculations
			if (points.Length > 0) {
				pos = points [0].position;
			}

			// Check if the index is withing range of the amount of sections
			if (i < points.Length - 1) {
				t = Mathf.Clamp01(t);
				i = Mathf.Clamp(i, 0, points.Length - 2);


				if (closed && i == points.Length - 2) {
					points[points.Length - 1] = points[0];
				}
				
				// Sample the neighboring tangents
				Vector3 a = points [i].position;
				// The outgoing handle is tangent2 for a broken point; otherwise it is the tangent
				// reflected through the point, so position 2 with tangent 1 gives a handle at 3.
				// The next point's tangent is used as its incoming handle.
				Vector3 bt1 = points [i].type == SplinePoint.Type.Broken ? points [i].tangent2 : points [i].position + (points [i].position - points [i].tangent);
				Vector3 bt2 = points [i + 1].tangent;
				// Cubic Bernstein form: t = 0 gives a and t = 1 gives b, while the two handles
				// only pull the curve between them.
				Vector3 b = points [i + 1].position;

				// Normal bezier
				pos = Mathf.Pow (1f - t, 3f) * a +
					3f * Mathf.Pow (1f - t, 2f) * t * bt1 +
					3f * (1f - t) * Mathf.Pow (t, 2f) * bt2 +
					Mathf.Pow (t, 3f) * b;
			}

			// Break - end of spline
			return pos;
		}
		
		/// <summary>
		/// Catmull-Rom interpolation logic
		/// </summary>
		/// <returns>The point.</returns>
		/// <param name="t">Percent in section</param>
		/// <param name="i">Section (0, 1, 2, 3....n)</param>
		private Vector3 CatGetPoint(float t, int i)
		{
			// Uniform Catmull-Rom over four neighbours p1 to p4, with the curve running from p2 at
			// t = 0 to p3 at t = 1.
			float t2 = t * t;
			float t3 = t2 * t;
			
			// Store the position
			Vector3 pos = new Vector3();
			
			// We need atleast 1 point in order to perform calculations
			if (points.Length > 0) {
				pos = points [0].position;
			}
			
			// If the section to interpolate is the last section, and its closed the next point is the first point instead - or else interpolation from 0.0f to 1.0f will result in incorrect data 
			if (closed && i == points.Length - 2) {	// We are at the end of the array and spline closed - so use the first point
				// As in LinearGetPoint, the closing segment overwrites the last point with the
				// first, but here this happens before the range check.
				points[points.Length-1] = points[0];
			}
		
			// Check if the index is withing range of the amount of sections
			if (i < points.Length) {
				Vector3 p1;
				if (i > 0) {
					p1 = points [i - 1].position;
				} else if (i + 1 < points.Length) {	// Create a virtual point ahead of it inwards
					p1 = points [i].position + (points [i + 1].position - points [i].position);
				} else {
					p1 = points [i].position;
				}

				Vector3 p2 = points [i].position;

				Vector3 p3;
				if (i + 1 < points.Length) {
					p3 = points [i + 1].position;
				} else {	// Create a virtual point at the end inward
					// Missing neighbours at the end are extrapolated: p3 = p2 + (p2 - p1) and p4 =
					// p3 + (p3 - p2) continue the last step in a straight line.
					p3 = p2 + (p2 - p1);
				}

				Vector3 p4;
				if (i + 2 < points.Length) {
					p4 = points [i + 2].position;
				} else {	// Create a virtual point at the end inward
					p4 = p3 + (p3 - p2);
				}
				
				// If its closed some more calculations are needed before its passed to te logic
				if (closed) {
					if (i == 0 || i == points.Length - 2) {
						// points.Length - 2 is the last distinct point, because the last element
						// mirrors the first on closed splines. The first segment uses it as the
						// point before the start, and the closing segment takes points[1] as the
						// point after the end.
						int index = Mathf.Clamp (points.Length - 2, 0, points.Length - 1);
						
						// If its the first point we need to convert the p1 point to be the one before it - which is the section with the higherst index in the array(count - 1)
						if (i == 0) {
							p1 = points [index].position;
						} else { // convert the p3 point to another point on the lower section
							p4 = points [1].position;
						}
					}
				}
				
				// Use the formula
				pos.x = 0.5f * ((2f * p2.x) + (-p1.x + p3.x) * t + (2f * p1.x - 5f * p2.x + 4f * p3.x - p4.x) * t2 + (-p1.x + 3f * p2.x - 3f * p3.x + p4.x) * t3);
				pos.y = 0.5f * ((2f * p2.y) + (-p1.y + p3.y) * t + (2f * p1.y - 5f * p2.y + 4f * p3.y - p4.y) * t2 + (-p1.y + 3f * p2.y - 3f * p3.y + p4.y) * t3);
				pos.z = 0.5f * ((2f * p2.z) + (-p1.z + p3.z) * t + (2f * p1.z - 5f * p2.z + 4f * p3.z - p4.z) * t2 + (-p1.z + 3f * p2.z - 3f * p3.z + p4.z) * t3);
			}

			return pos;
		}
	}
}
