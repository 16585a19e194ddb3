using UnityEngine;

/// <summary>
/// The game camera's behaviour. main is the one in the scene, kept while it is switched off.
/// </summary>
public class GameCamera : MonoBehaviour
{
	public static GameCamera main;

	private void Awake()
	{
		main = this;
	}
}
