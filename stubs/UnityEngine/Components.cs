// Stand-in for the Unity engine: the built-in components and assets that the scripts use. There
// is no renderer and no physics solver: the host moves bodies and sends contacts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Impulse,
		VelocityChange,
		Acceleration
	}

	/// <summary>
	/// Forces change the velocities at once, by their mode; the body is not moved. Torque has no
	/// inertia tensor: the mass stands for it.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += Change(force, mode);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForce(transform.rotation * force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			angularVelocity += Change(torque, mode);
		}

		Vector3 Change(Vector3 force, ForceMode mode)
		{
			switch(mode)
			{
				case ForceMode.Force:
					return force / mass * Time.deltaTime;
				case ForceMode.Acceleration:
					return force * Time.deltaTime;
				case ForceMode.Impulse:
					return force / mass;
				default:
					return force;
			}
		}
	}

	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	/// <summary>
	/// isGrounded is what the host sets.
	/// </summary>
	public class WheelCollider : Collider
	{
		public bool isGrounded;
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color color;
			return colors.TryGetValue(propertyName, out color) ? color : new Color(0f, 0f, 0f, 0f);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material instance;

		/// <summary>
		/// The first read gives this renderer its own copy of its shared material.
		/// </summary>
		public Material material
		{
			get
			{
				if(instance == null)
				{
					instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					instance.name += " (Instance)";
					sharedMaterial = instance;
				}
				return instance;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		/// <summary>
		/// Each vertex gets the sum of its triangles' normals, weighted by their areas. A triangle
		/// whose corners run clockwise seen from a side faces that side.
		/// </summary>
		public void RecalculateNormals()
		{
			Vector3[] sum = new Vector3[vertices.Length];
			for(int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				sum[a] += face;
				sum[b] += face;
				sum[c] += face;
			}
			normals = sum.Select(n => n.normalized).ToArray();
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor;
	}

	public class AudioClip : Object
	{
	}

	public class Sprite : Object
	{
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2
	}

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor;

		/// <summary>
		/// The first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get { return (Camera)FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).tag == "MainCamera"); }
		}
	}
}
