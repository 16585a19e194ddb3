// Stand-in for the Unity engine: objects, components and the scene, kept by Unity's rules for
// activation, messages, coroutines, Instantiate and Destroy. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// A destroyed object compares equal to null, as in Unity.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// This stub destroys at once, as DestroyImmediate would, unlike Unity's Destroy, which
		/// waits until after the current frame's Update.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if(obj == null)
			{
				return;
			}

			GameObject go = obj as GameObject;
			if(go != null)
			{
				foreach(GameObject child in go.children)
				{
					Destroy(child);
				}
				foreach(Component c in go.components.ToArray())
				{
					Destroy(c);
				}
				GameObject.scene.Remove(go);
			}

			Behaviour b = obj as Behaviour;
			if(b != null && b.running)
			{
				b.running = false;
				b.Call("OnDisable");
			}
			if(b != null && b.awoken)
			{
				b.Call("OnDestroy");
			}

			Component component = obj as Component;
			if(component != null && !(component is Transform))
			{
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.kept = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject can be cloned in this stub, and a component fails the cast. Unity
			// instead copies the component's object and returns the matching component.
			return (T)(Object)((GameObject)(Object)original).Clone();
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject clone = ((GameObject)(Object)original).Clone();
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return (T)(Object)clone;
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool awoken, running, started;
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				if(gameObject != null)
				{
					GameObject.Sync(gameObject);
				}
			}
		}

		/// <summary>
		/// Calls a message by name, private ones too, on the most derived class that declares it.
		/// An exception is logged and the caller goes on.
		/// </summary>
		internal bool Call(string message, object value = null)
		{
			MethodInfo method = null;
			for(Type t = GetType(); method == null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == message);
			}
			if(method == null)
			{
				return false;
			}

			try
			{
				method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch(TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
			return true;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			coroutine.Step();
			return coroutine;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Runs to its first yield when started, then after each Update: a null yield waits a frame and
	/// WaitForSeconds waits scaled time. It stops with its object.
	/// </summary>
	public sealed class Coroutine
	{
		internal static List<Coroutine> running = new List<Coroutine>();
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		float until;
		int frame;

		internal void Step()
		{
			running.Remove(this);
			try
			{
				if(!routine.MoveNext())
				{
					return;
				}
			}
			catch(Exception e)
			{
				Debug.LogError(e.ToString());
				return;
			}

			// Only WaitForSeconds is told apart here, and any other yielded value waits one frame.
			// Unity waits for a yielded Coroutine to finish and runs WaitForEndOfFrame and
			// WaitForFixedUpdate at their own points.
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			until = wait != null ? Time.time + wait.seconds : 0f;
			frame = Engine.frameCount;
			running.Add(this);
		}

		internal static void StepAll()
		{
			foreach(Coroutine c in running.ToArray())
			{
				if(c.owner == null || !c.owner.gameObject.activeInHierarchy)
				{
					running.Remove(c);
				}
				else if(c.frame != Engine.frameCount && Time.time >= c.until)
				{
					c.Step();
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool kept;
		bool active = true;

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			this.components.Add(transform);
			scene.Add(this);
			foreach(Type type in components)
			{
				AddComponent(type);
			}
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal GameObject[] children
		{
			get { return scene.Where(g => g.transform.parent == transform).ToArray(); }
		}

		public void SetActive(bool value)
		{
			active = value;
			Sync(this);
		}

		public static GameObject FindWithTag(string tag)
		{
			return scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adds what RequireComponent asks for first. A Transform subclass (RectTransform) takes the
		/// place of the plain Transform. Null serialized arrays become empty, as Unity loads them.
		/// </summary>
		public Component AddComponent(Type type)
		{
			// Only the first type named by RequireComponent is added in this stub, whereas Unity
			// adds every type the attribute names.
			foreach(RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if(GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}

			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if(field.FieldType.IsArray && field.GetValue(component) == null)
				{
					field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
				}
			}

			Transform newTransform = component as Transform;
			if(newTransform != null)
			{
				newTransform.position = transform.position;
				newTransform.rotation = transform.rotation;
				newTransform.localScale = transform.localScale;
				newTransform.parent = transform.parent;
				components[components.IndexOf(transform)] = newTransform;
				transform = newTransform;
			}
			else
			{
				components.Add(component);
			}
			Sync(this);
			return component;
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach(Behaviour b in components.OfType<Behaviour>().ToArray())
			{
				received |= b.Call(methodName, value);
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// Brings each behaviour of this object and its children in line with whether it is active
		/// and enabled: Awake once it first becomes active, then OnEnable or OnDisable.
		/// </summary>
		internal static void Sync(GameObject go)
		{
			foreach(Behaviour b in go.components.OfType<Behaviour>().ToArray())
			{
				if(go.activeInHierarchy && !b.awoken && !b.destroyed)
				{
					b.awoken = true;
					b.Call("Awake");
				}

				bool run = go.activeInHierarchy && b.enabled && !b.destroyed;
				if(run && !b.running)
				{
					b.running = true;
					b.Call("OnEnable");
				}
				else if(!run && b.running)
				{
					b.running = false;
					b.Call("OnDisable");
				}
			}

			foreach(GameObject child in go.children)
			{
				Sync(child);
			}
		}

		/// <summary>
		/// A copy with copies of the components. Public fields are copied as Unity's serializer does;
		/// references to the original object or its components point at the copy's.
		/// </summary>
		internal GameObject Clone()
		{
			// This stub copies only the object's own components and their public fields. Unity's
			// Instantiate also copies children and private fields marked SerializeField.
			GameObject clone = new GameObject(name + "(Clone)");
			clone.active = false;
			clone.tag = tag;
			Dictionary<Object, Object> map = new Dictionary<Object, Object> { { this, clone } };
			foreach(Component c in components)
			{
				map[c] = c is Transform ? clone.AddComponent(c.GetType()) : (Component)Activator.CreateInstance(c.GetType(), true);
			}
			foreach(Component c in components)
			{
				Component copy = (Component)map[c];
				for(Type t = c.GetType(); t != null; t = t.BaseType)
				{
					foreach(FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						object value = field.GetValue(c);
						Object reference = value as Object;
						if(reference != null && map.ContainsKey(reference))
						{
							value = map[reference];
						}
						else if(value is Array)
						{
							value = ((Array)value).Clone();
						}
						field.SetValue(copy, value);
					}
				}
				if(c is Behaviour)
				{
					((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				}
				if(!(c is Transform))
				{
					copy.gameObject = clone;
					clone.components.Add(copy);
				}
			}
			clone.SetActive(active);
			return clone;
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;

		protected internal Transform()
		{
		}

		/// <summary>
		/// The parent decides whether this object is active. Positions are not carried with it.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform = value;
				if(gameObject != null)
				{
					GameObject.Sync(gameObject);
				}
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(localScale, point);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return InverseTransformVector(point - position);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 v = Quaternion.Inverse(rotation) * vector;
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
	}

	public class RectTransform : Transform
	{
	}
}
