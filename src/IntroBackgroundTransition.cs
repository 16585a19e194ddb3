using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class just handles a simple transition effect from a dark background to the normal background image when the game starts
/// 
/// It also handles the showing of the car logo after this transition is complete, and the menu button afterwards too.
/// </summary>
public class IntroBackgroundTransition : MonoBehaviour {
    public AnimationCurve curve;

    public Image button;

    public RectTransform logo;
    

    private RectTransform rect;
    private RawImage image;

    private float percent = 0.0f;
    private float buttonPercent = 0.0f;

    private Vector3 logoPos;

	void Start () {
        // Skip the intro on later visits. rect stays null, so Update returns at once.
        if (Menu.introPlayed)
            return;

        rect = GetComponent<RectTransform>();
        image = GetComponent<RawImage>();
        image.color = Color.black;
        // Start zoomed to double size and black. Update lerps both back to normal.
        rect.localScale = Vector3.one * 2;
        button.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        logoPos = logo.position;
        // Offset the logo a quarter of the screen width along its own right axis, hidden. Update
        // slides it back to logoPos.
        logo.position -= logo.right * Screen.width/4;
        logo.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
        if (rect == null)
            return;

        // Time.time counts from app start, so the 0.3 s delay only applies right after launch.
        if(Time.time >= 0.3f) {
            Menu.introPlayed = true;

            float cur = curve.Evaluate(percent);

            rect.localScale = Vector3.Lerp(Vector3.one * 2, Vector3.one, cur);

            image.color = Color.Lerp(Color.black, Color.white, cur);
            // The step is 0.5 per second, so the background fade takes 2 seconds of scaled time.
            percent = Mathf.MoveTowards(percent, 1.0f, Time.deltaTime * 0.5f);

            // An exact comparison is valid because MoveTowards lands exactly on the target.
            if (percent == 1.0f) {
                // Unscaled time keeps the logo and button animating even when timeScale is 0. The
                // button fades in over 0.5 s.
                buttonPercent = Mathf.MoveTowards(buttonPercent, 1.0f, Time.unscaledDeltaTime * 2);

                logo.gameObject.SetActive(true);
                // Lerping from the current position each frame gives an ease-out toward logoPos.
                logo.position = Vector3.Lerp(logo.position, logoPos, Time.unscaledDeltaTime * 5.0f);

                button.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f) , Color.white, buttonPercent);
            }
        }
	}
}
