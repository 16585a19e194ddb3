/*
 * While held, this moves the shared touch steer toward idealSteer at speed units per second. When
 * released, it returns steer to zero four times as fast, but only while steer points its way
 * (positive dot), so an opposite button's steer is left alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SteerButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler 
{
	public Vector2 idealSteer = Vector3.zero;
	public float speed = 2f;

	private bool pressed = false;
	
	void Update () 
	{
		if(pressed)
		{
			Inputs.touchSteer = Vector2.MoveTowards(Inputs.touchSteer, idealSteer, Time.deltaTime * speed);
		}
		else
		{
			if(Inputs.touchSteer != Vector2.zero)
			{
				float dot = Vector2.Dot(Inputs.touchSteer, idealSteer);

				if(dot > 0)
				{
					Inputs.touchSteer = Vector2.MoveTowards(Inputs.touchSteer, Vector2.zero, Time.deltaTime * speed * 4);
				}
			}
		}
	}


	public void OnPointerUp(PointerEventData data)
	{
		pressed = false;
	}

	public void OnPointerDown(PointerEventData data)
	{
		pressed = true;
	}

	void OnEnable()
	{
		pressed = false;
	}
	
	void OnDisable()
	{
		pressed = false;
	}
	
}
