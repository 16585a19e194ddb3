/*
 * Shows Game.tiltSensitivity in this object's Text, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SensitivityText : MonoBehaviour 
{
	Text text;

	void Start()
	{
		text = GetComponent<Text>();
	}
	void Update () 
	{
		text.text = Game.tiltSensitivity.ToString();
	}
}
