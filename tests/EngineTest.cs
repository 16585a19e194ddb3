using System;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene at time 0, and builds its objects as Unity loads a scene:
/// inactive, fields set, then activated.
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Engine.Reset();
	}

	protected static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach(Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	protected static T Add<T>(string name = "Object") where T : Component
	{
		return Make(name, typeof(T)).GetComponent<T>();
	}

	protected static void Activate(params Component[] components)
	{
		foreach(Component c in components)
		{
			c.gameObject.SetActive(true);
		}
	}
}
