/*
 * Click opens a store page link through the platform's URL handler.
 */
using UnityEngine;

public class RateButton : MonoBehaviour {

    public void Click() {
        string url = "market://details?id=com.example.racinggame";
        Application.OpenURL(url);
    }
	
}
