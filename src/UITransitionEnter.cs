/*
 * Fades and shrinks a UI element in: alpha rises from 0 and scale falls from triple to the
 * original over a third of a second of unscaled time, so it runs even with time stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITransitionEnter : MonoBehaviour 
{
	Vector3 scale;
	RectTransform rect;
	float percent = 0f;
	Text text;
	Image image;
	Color col;

	void Start () 
	{
		text = GetComponent<Text>();
		image = GetComponent<Image>();

		if(text != null)
		{
			col = text.color;
		}
		if(image != null)
		{
			// With both Text and Image present, the Image color is kept as the target.
			col = image.color;
		}

		rect = GetComponent<RectTransform>();
		scale = rect.localScale;
	}

	void Update () 
	{
		Color c = new Color(col.r, col.g, col.b, Mathf.Lerp(0, col.a, percent));

		if(text != null)
		{
			text.color = c;
		}

		if(image != null)
		{
			image.color = c;
		}

		rect.localScale = Vector3.Lerp(scale * 3, scale, percent);

		percent = Mathf.MoveTowards(percent, 1f, Time.unscaledDeltaTime * 3);
	}
}
