/*
 * Keeps health within min..max; Damage skips shoot or bomb hits that its flags block and reports
 * the real loss through OnHealthDamaged.
 */
using UnityEngine;

public class Health : MonoBehaviour 
{
	public int min;
	public int max = 100;
	public int current = 100;
	public bool shootable = true;
	public bool bombable = true;

	public void Set(int amount)
	{
		current = Mathf.Clamp(amount, min, max);
	}

	public void Damage(int amount, string type)
	{
		if(!shootable && type == "shoot")
		{
			return;
		}

		if(!bombable && type == "bomb")
		{
			return;
		}

		int lastCurrent = current;
		current -= amount;
		current = Mathf.Clamp(current, min, max);

		// Only real loss is reported: at 10 health with min 0, a 25 hit reports 10, and a negative
		// amount heals silently.
		if(lastCurrent > current)
		{
			SendMessage("OnHealthDamaged", lastCurrent - current, SendMessageOptions.DontRequireReceiver);
		}
	}
}
