/*
 * Tints itself markedColor while its isTilt matches Game.useTilt and white otherwise; Click
 * selects that control mode and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetControlsButton : MonoBehaviour 
{
	public Color markedColor;
	public bool isTilt;

	Image img;

	void Start()
	{
		img = GetComponent<Image>();
	}

	void Update () 
	{
		img.color = ((isTilt && Game.useTilt) || (!isTilt && !Game.useTilt)) ? markedColor : Color.white;
	}

	public void Click()
	{
		Game.useTilt = isTilt;
		Game.SaveGame();
	}
}
