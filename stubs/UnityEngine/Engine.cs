// Stand-in for the Unity engine: the player loop, time, input, the application, logging, gizmos,
// settings and PlayerPrefs. The host (the example or a test) plays Unity's part: it steps frames,
// presses keys, sets axes and the accelerometer, and registers the builders of the scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the engine.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// Builders of the scenes by build index, run by Application.LoadLevel.
		/// </summary>
		public static List<Action> scenes = new List<Action>();
		internal static int frameCount;

		/// <summary>
		/// One frame of the given length: time advances, then Start of new behaviours, FixedUpdate,
		/// Update, coroutines, LateUpdate, and in the editor OnDrawGizmos.
		/// </summary>
		public static void Frame(float seconds)
		{
			frameCount++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach(Behaviour b in Live())
			{
				if(!b.started && b.running)
				{
					b.started = true;
					b.Call("Start");
				}
			}
			Send("FixedUpdate");
			Send("Update");
			Coroutine.StepAll();
			Send("LateUpdate");
			if(Application.isEditor)
			{
				Gizmos.drawn.Clear();
				Send("OnDrawGizmos");
			}
			Input.down.Clear();
		}

		public static void Frames(int count, float seconds)
		{
			for(int i = 0; i < count; i++)
			{
				Frame(seconds);
			}
		}

		/// <summary>
		/// Empties the scene and puts time, input and the application back as at launch.
		/// </summary>
		public static void Reset()
		{
			foreach(GameObject go in GameObject.scene)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			GameObject.scene.Clear();
			Coroutine.running.Clear();
			scenes.Clear();
			Time.time = 0f;
			Time.timeScale = 1f;
			Input.held.Clear();
			Input.down.Clear();
			Input.axes.Clear();
			Input.acceleration = Vector3.zero;
			Application.isEditor = false;
			Application.quitCalled = false;
			Application.openedURL = null;
			Application.internetReachability = NetworkReachability.NotReachable;
			Gizmos.drawn.Clear();
		}

		static Behaviour[] Live()
		{
			return GameObject.scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
		}

		internal static void Send(string message)
		{
			foreach(Behaviour b in Live())
			{
				if(b.started && b.running)
				{
					b.Call(message);
				}
			}
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float unscaledDeltaTime;
		public static float timeScale = 1f;
	}

	public enum KeyCode
	{
		E,
		N,
		R,
		Escape
	}

	/// <summary>
	/// Keys, axes and the accelerometer as the host sets them. GetKeyDown holds for the one frame
	/// after the press.
	/// </summary>
	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration;

		public static void PressKey(KeyCode key)
		{
			held.Add(key);
			down.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			held.Remove(key);
		}

		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	/// <summary>
	/// Quit and OpenURL are recorded for the host to read; Quit also sends OnApplicationQuit.
	/// </summary>
	public static class Application
	{
		public static bool isEditor;
		public static bool isPlaying = true;
		public static NetworkReachability internetReachability;
		public static bool quitCalled;
		public static string openedURL;
		public static event LogCallback logMessageReceived;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static void Quit()
		{
			quitCalled = true;
			Engine.Send("OnApplicationQuit");
		}

		public static void OpenURL(string url)
		{
			openedURL = url;
		}

		/// <summary>
		/// Destroys every object that DontDestroyOnLoad did not keep, then builds the scene.
		/// </summary>
		public static void LoadLevel(int index)
		{
			foreach(GameObject go in GameObject.scene.ToArray())
			{
				if(!Kept(go))
				{
					Object.Destroy(go);
				}
			}
			Engine.scenes[index]();
		}

		static bool Kept(GameObject go)
		{
			return go.kept || (go.transform.parent != null && Kept(go.transform.parent.gameObject));
		}

		internal static void Log(string message, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			if(logMessageReceived != null)
			{
				logMessageReceived(message, string.Empty, type);
			}
		}
	}

	public enum LogType
	{
		Error,
		Log
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Application.Log(message.ToString(), LogType.Log);
		}

		public static void LogError(object message)
		{
			Application.Log(message.ToString(), LogType.Error);
		}
	}

	public static class Screen
	{
		public static int width = 1280;
	}

	public static class SystemInfo
	{
		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}
	}

	/// <summary>
	/// Records what is drawn, each as { shape, colour, position, line end or radius }.
	/// </summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static List<object[]> drawn = new List<object[]>();

		public static void DrawLine(Vector3 from, Vector3 to)
		{
			drawn.Add(new object[] { "Line", color, from, to });
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
			drawn.Add(new object[] { "Sphere", color, center, radius });
		}
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogDensity;
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	/// <summary>
	/// Kept in a file beside the program, so what one run saves the next run reads.
	/// </summary>
	public static class PlayerPrefs
	{
		static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> values = File.Exists(path)
			? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
			: new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static void Save()
		{
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Random
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
