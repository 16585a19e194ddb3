/*
 * Sets the main camera to clear with the fog color and applies fog color and density; unparented
 * it does so once at Start, parented it does so every LateUpdate.
 */
using UnityEngine;

public class EditFog : MonoBehaviour 
{
	public Color color;
	public float expFog = 0.1f;

	private void Start()
	{
		if(transform.parent == null)
		{
			Fog();
		}
	}

	private void Fog()
	{
		Camera.main.clearFlags = CameraClearFlags.Color;
		RenderSettings.fogColor = color;
		Camera.main.backgroundColor = RenderSettings.fogColor;		
		RenderSettings.fogDensity = expFog;
	}

	private void LateUpdate()
	{
		if(transform.parent != null)
		{
			Fog();
		}
	}
}
