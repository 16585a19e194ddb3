/*
 * Loads the scene at build index 0 whenever OnClick is called.
 */
using UnityEngine;

public class RestartButton : MonoBehaviour {

	public void OnClick()
	{
		Application.LoadLevel(0);
	}
}
