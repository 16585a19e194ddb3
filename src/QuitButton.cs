/*
 * Quits the application when Click is called.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour 
{
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

	public void Click()
	{
		Application.Quit();
	}
}
