using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Basic options UI, enabling or dimming the tilt controls depending on the chosen input mode.
/// </summary>
public class OptionsUI : MonoBehaviour {
    /// <summary>
    /// Shows which input mode is active. The tilt-only controls are dimmed and made unclickable in
    /// touch mode.
    /// </summary>
    public GameObject touchTick;
    public GameObject tiltTick;

    public Image[] tiltControls;

    public Text[] tiltTexts;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    // This is re-applied every frame, so the UI follows Game.useTilt whichever code changes
	    // it.
	    if(!Game.useTilt) {
            touchTick.SetActive(true);
            tiltTick.SetActive(false);

            for (int i = 0; i < tiltControls.Length; i++) {
                // 30% alpha marks the control as unavailable.
                tiltControls[i].color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                // Every entry in tiltControls needs a Button component, or this line throws.
                tiltControls[i].GetComponent<Button>().enabled = false;
            }

            for (int i = 0; i < tiltTexts.Length; i++) {
                tiltTexts[i].color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
            }

        }
        else {
            touchTick.SetActive(false);
            tiltTick.SetActive(true);

            for(int i = 0; i < tiltControls.Length; i++) {
                tiltControls[i].color = Color.white;
                tiltControls[i].GetComponent<Button>().enabled = true;
            }

            for(int i = 0; i < tiltTexts.Length; i++) {
                tiltTexts[i].color = Color.white;
            }

        }
	}
}
