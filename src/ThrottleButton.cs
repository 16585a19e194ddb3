/*
 * While held, this moves the shared touch throttle toward idealThrottle at speed per second. When
 * released, it eases throttle back to zero at the same rate only while throttle has its sign,
 * leaving an opposite button's throttle alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ThrottleButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler 
{
	public float idealThrottle;
	public float speed = 2f;

	private bool pressed = false;

	void Start () 
	{
		
	}
	
	void Update () 
	{
		if(pressed)
		{
			// With speed 2, going from 0 to 1 takes half a second.
			Inputs.touchThrottle = Mathf.MoveTowards(Inputs.touchThrottle, idealThrottle, Time.deltaTime * speed);
		}
		else
		{
			if(Inputs.touchThrottle != 0)
			{
				if(idealThrottle > 0 && Inputs.touchThrottle > 0)
				{
					Inputs.touchThrottle = Mathf.MoveTowards(Inputs.touchThrottle, 0, Time.deltaTime * speed);
				}
				else if(idealThrottle < 0 && Inputs.touchThrottle < 0)
				{
					Inputs.touchThrottle = Mathf.MoveTowards(Inputs.touchThrottle, 0, Time.deltaTime * speed);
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
}
