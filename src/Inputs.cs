using UnityEngine;

/// <summary>
/// The driving input. The touch buttons write touchSteer and touchThrottle, and PlayerInput reads
/// steer and throttle. In tilt mode the accelerometer steers instead, scaled by the sensitivity.
/// </summary>
public static class Inputs
{
	public static Vector2 touchSteer;
	public static float touchThrottle;

	public static Vector2 steer
	{
		get
		{
			if(Game.useTilt)
			{
				return new Vector2(Input.acceleration.x * Game.tiltSensitivity, 0f);
			}
			return touchSteer;
		}
	}

	public static float throttle
	{
		get
		{
			return touchThrottle;
		}
	}
}
