using UnityEngine;

namespace RENNOVIA {
	/// <summary>
	/// Mesh data kept off Unity's mesh, so the generators can build it on their own thread
	/// </summary>
	public class TS_Mesh {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		/// <summary>
		/// True once built and not yet written to a Unity mesh
		/// </summary>
		public bool hasUpdate = false;

		public TS_Mesh () {}

		public TS_Mesh (Mesh mesh) {
			vertices = mesh.vertices;
			normals = mesh.normals;
			uv = mesh.uv;
			colors = mesh.colors;
			triangles = mesh.triangles;
		}

		/// <summary>
		/// Writes this data into a Unity mesh
		/// </summary>
		public void WriteMesh (ref Mesh mesh) {
			if (mesh == null) {
				mesh = new Mesh ();
			}
			mesh.Clear ();
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uv;
			mesh.colors = colors;
			mesh.triangles = triangles;
			hasUpdate = false;
		}
	}
}
