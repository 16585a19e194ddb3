/*
 * Builds mesh data along a spline computer's spline over the trimmed range, which runs from 1
 * minus backwardProgress to forwardProgress. GenerateTube sweeps a ring of points through
 * evaluated samples, and LoftMesh bends a source mesh along baked samples. Both place vertices in
 * the spline's own space and set hasUpdate on the result. TransformMesh can then carry such a mesh
 * into world space through a transform. The public fields are settings shared by both builders, so
 * they must be set before either is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA {
	/// <summary>
	/// Builds meshes along a computer's spline, in the spline's own space, between the trims
	/// </summary>
	public class MeshGenUtility {
		public SplineComputer computer;
		public float size = 1.0f;
		public Color color = Color.white;
		public Vector3 offset = Vector3.zero;
		public float resolution = 1.0f;
		public float forwardProgress = 1.0f;
		public float backwardProgress = 1.0f;
		public bool flipFaces = false;
		public bool doubleSided = false;
		public Vector3 uvScale = Vector3.one;
		public Vector2 uvOffset = Vector2.zero;

		/// <summary>
		/// A tube of rings of sides vertices, roundness degrees of arc turned by rotation, capped at
		/// its ends when asked. Faces run clockwise seen from outside.
		/// </summary>
		public void GenerateTube (ref TS_Mesh mesh, int sides, float roundness, float rotation, bool cap) {
			Spline spline = computer.spline;
			float from = 1.0f - backwardProgress;
			// Ring count grows with point count, precision and the trimmed range. Precision 0.9,
			// four points, the full range and resolution 1 give 1 / 0.1 * 4 = 40, plus 1 is 41
			// rings. At least two rings are always made.
			int rings = Mathf.Max (2, Mathf.CeilToInt (1.0f / (1.0f - spline.precision) * spline.points.Length * (forwardProgress - from) * resolution) + 1);
			bool full = roundness >= 360.0f;
			// A full turn wraps the last side back to the first, so the sides steps share 360
			// degrees. A partial arc must end on its last vertex, so it divides by sides - 1: 180
			// degrees with 4 sides gives 0, 60, 120 and 180.
			float step = roundness / (full ? sides : sides - 1);

			List<Vector3> vertices = new List<Vector3> ();
			List<Vector3> normals = new List<Vector3> ();
			List<Vector2> uvs = new List<Vector2> ();
			List<Color> colors = new List<Color> ();
			List<int> triangles = new List<int> ();
			SplineResult[] ends = new SplineResult[2];

			for (int i = 0; i < rings; i++) {
				float percent = Mathf.Lerp (from, forwardProgress, i / (rings - 1.0f));
				SplineResult result = spline.Evaluate (percent);
				Quaternion rot = Quaternion.LookRotation (result.direction, result.normal);
				// The first ring fills slot 0 and every later ring overwrites slot 1, so after the
				// loop slot 1 holds the last ring, ready for the caps.
				ends[i == 0 ? 0 : 1] = result;
				for (int j = 0; j < sides; j++) {
					float angle = (rotation + j * step) * Mathf.Deg2Rad;
					Vector3 dir = rot * new Vector3 (Mathf.Cos (angle), Mathf.Sin (angle), 0.0f);
					vertices.Add (result.position + rot * offset + dir * size * result.size);
					normals.Add (dir);
					uvs.Add (new Vector2 (j / (float)sides * uvScale.x + uvOffset.x, percent * uvScale.y + uvOffset.y));
					colors.Add (color * result.color);
					// Each vertex after the first ring closes a quad back to the previous ring. b
					// wraps to 0 for a full tube: sides 4, i 1, j 3 give a 3, b 0 and triangles
					// 3,0,7 and 0,4,7. A partial arc skips its last side and stays open.
					if (i > 0 && (full || j < sides - 1)) {
						int a = (i - 1) * sides + j;
						int b = (i - 1) * sides + (j + 1) % sides;
						triangles.AddRange (new int[] { a, b, a + sides, b, b + sides, a + sides });
					}
				}
			}

			if (cap) {
				for (int e = 0; e < 2; e++) {
					Vector3 facing = ends[e].direction.normalized * (e == 0 ? -1.0f : 1.0f);
					// Caps copy the end ring into vertices of their own so they can carry the flat
					// cap normal. The ring starts at 0 for the start cap and at (rings - 1) *
					// sides for the end cap.
					int ring = e == 0 ? 0 : (rings - 1) * sides;
					int center = vertices.Count;
					vertices.Add (ends[e].position + Quaternion.LookRotation (ends[e].direction, ends[e].normal) * offset);
					normals.Add (facing);
					uvs.Add (new Vector2 (0.5f, 0.5f));
					colors.Add (color * ends[e].color);
					for (int j = 0; j < sides; j++) {
						vertices.Add (vertices[ring + j]);
						normals.Add (facing);
						uvs.Add (new Vector2 (normals[ring + j].x * 0.5f + 0.5f, normals[ring + j].y * 0.5f + 0.5f));
						colors.Add (colors[ring + j]);
						if (full || j < sides - 1) {
							int next = center + 1 + (j + 1) % sides;
							// The start cap faces backward, so its rim indices are swapped to wind
							// it the opposite way from the end cap.
							triangles.AddRange (e == 0 ? new int[] { center, next, center + 1 + j } : new int[] { center, center + 1 + j, next });
						}
					}
				}
			}

			if (flipFaces) {
				Flip (normals, triangles, 0);
			}
			if (doubleSided) {
				// The copy's indices are shifted by the old vertex count, and only its triangles
				// and the second half of the normals are flipped. Flip finds that half as
				// normals.Count / 2, which holds because every list is doubled exactly.
				int count = vertices.Count;
				int triangleCount = triangles.Count;
				vertices.AddRange (vertices.ToArray ());
				normals.AddRange (normals.ToArray ());
				uvs.AddRange (uvs.ToArray ());
				colors.AddRange (colors.ToArray ());
				for (int i = 0; i < triangleCount; i++) {
					triangles.Add (triangles[i] + count);
				}
				Flip (normals, triangles, triangleCount);
			}

			TS_Mesh built = new TS_Mesh ();
			built.vertices = vertices.ToArray ();
			built.normals = normals.ToArray ();
			built.uv = uvs.ToArray ();
			built.colors = colors.ToArray ();
			built.triangles = triangles.ToArray ();
			built.hasUpdate = true;
			mesh = built;
		}

		/// <summary>
		/// Turns the faces from the given triangle index on to the other side
		/// </summary>
		private static void Flip (List<Vector3> normals, List<int> triangles, int start) {
			for (int i = start; i < triangles.Count; i += 3) {
				int t = triangles[i + 1];
				triangles[i + 1] = triangles[i + 2];
				triangles[i + 2] = t;
			}
			for (int i = start == 0 ? 0 : normals.Count / 2; i < normals.Count; i++) {
				normals[i] = -normals[i];
			}
		}

		/// <summary>
		/// Lays the source mesh along the baked spline on an axis (X, Y, Z, then their negatives), repeat
		/// times, each copy leaving spacing of its share of the spline empty after it
		/// </summary>
		public TS_Mesh LoftMesh (TS_Mesh source, int axis, int repeat, float spacing) {
			Spline spline = computer.spline;
			float from = 1.0f - backwardProgress;
			// Each copy owns an equal share, and spacing leaves the tail of that share empty. With
			// repeat 3, the full range and spacing 0.25, copy 1 spans 0.333 to 0.583.
			float share = (forwardProgress - from) / repeat;
			int count = source.vertices.Length;
			Vector3[] local = new Vector3[count];
			float min = float.MaxValue, max = float.MinValue;
			for (int i = 0; i < count; i++) {
				local[i] = Align (source.vertices[i], axis);
				min = Mathf.Min (min, local[i].z);
				max = Mathf.Max (max, local[i].z);
			}
			// A source flat along the axis gets length 1, so the division below stays finite.
			float length = max > min ? max - min : 1.0f;

			TS_Mesh mesh = new TS_Mesh ();
			mesh.vertices = new Vector3[count * repeat];
			mesh.normals = new Vector3[count * repeat];
			mesh.uv = new Vector2[count * repeat];
			mesh.colors = new Color[count * repeat];
			mesh.triangles = new int[source.triangles.Length * repeat];
			for (int k = 0; k < repeat; k++) {
				for (int i = 0; i < count; i++) {
					float percent = from + share * (k + (local[i].z - min) / length * (1.0f - spacing));
					SplineResult result = spline.EvaluateBaked (Mathf.Clamp01 (percent));
					Quaternion rot = Quaternion.LookRotation (result.direction, result.normal);
					int v = k * count + i;
					// The aligned z has become the position along the spline, so only x and y are
					// kept. They are scaled by size and the sample's size, then offset within the
					// sample's frame.
					mesh.vertices[v] = result.position + rot * (new Vector3 (local[i].x, local[i].y, 0.0f) * size * result.size + offset);
					// A source with fewer normals, UVs or colors than vertices falls back to the
					// spline normal, zero and white.
					mesh.normals[v] = i < source.normals.Length ? rot * Align (source.normals[i], axis) : result.normal;
					mesh.uv[v] = i < source.uv.Length ? source.uv[i] : Vector2.zero;
					mesh.colors[v] = (i < source.colors.Length ? source.colors[i] : Color.white) * color * result.color;
				}
				for (int t = 0; t < source.triangles.Length; t++) {
					mesh.triangles[k * source.triangles.Length + t] = source.triangles[t] + k * count;
				}
			}
			mesh.hasUpdate = true;
			return mesh;
		}

		/// <summary>
		/// Turns a source vector so that the axis runs forward (z); a turn, never a mirror, so faces
		/// keep their side
		/// </summary>
		private static Vector3 Align (Vector3 v, int axis) {
			switch (axis) {
				case 0: return new Vector3 (-v.z, v.y, v.x);
				case 1: return new Vector3 (v.x, -v.z, v.y);
				case 3: return new Vector3 (v.z, v.y, -v.x);
				case 4: return new Vector3 (-v.x, -v.z, -v.y);
				case 5: return new Vector3 (-v.x, v.y, -v.z);
				default: return v;
			}
		}

		/// <summary>
		/// Puts the mesh through the transform, from its local space to world space
		/// </summary>
		public static void TransformMesh (ref TS_Mesh mesh, Transform transform) {
			// Points take the transform's scale, rotation and position, while normals take only
			// its rotation.
			for (int i = 0; i < mesh.vertices.Length; i++) {
				mesh.vertices[i] = transform.TransformPoint (mesh.vertices[i]);
			}
			for (int i = 0; i < mesh.normals.Length; i++) {
				mesh.normals[i] = transform.TransformDirection (mesh.normals[i]);
			}
		}
	}
}
