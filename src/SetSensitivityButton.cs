/*
 * Click steps tilt sensitivity by direction and saves it.
 */
using UnityEngine;

public class SetSensitivityButton : MonoBehaviour 
{
	public int direction = 1;

	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

	public void Click()
	{
		Game.tiltSensitivity += direction;

		// The value wraps within 1..10: 10 plus 1 becomes 1, and 1 minus 1 becomes 10.
		if(Game.tiltSensitivity > 10)
		{
			Game.tiltSensitivity = 1;
		}

		if(Game.tiltSensitivity < 1)
		{
			Game.tiltSensitivity = 10;
		}
	
		Game.SaveGame();
	}
}
