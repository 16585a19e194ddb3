/*
 * Click flips the global sound flag and saves the game. Update sets the on or off sprite every
 * frame, so the icon follows changes made from anywhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour {
    public Sprite soundOn;
    public Sprite soundOff;

    private Image img;

	// Use this for initialization
	void Start () {
        img = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
        if(Game.soundEnabled) {
            img.sprite = soundOn;
        }
        else {
            img.sprite = soundOff;
        }
	}

    public void Click() {
        Game.soundEnabled = !Game.soundEnabled;
        Game.SaveGame();
    }
}
