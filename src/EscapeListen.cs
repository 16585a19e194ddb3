using UnityEngine;

public class EscapeListen : MonoBehaviour {
    public GameObject quitDialog;

    private GameObject spawned;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // This allows only one dialog at a time. Once the dialog is destroyed, Unity compares it
        // equal to null and Escape can spawn another.
        if(spawned == null && Input.GetKeyDown(KeyCode.Escape)) {
            spawned = GameObject.Instantiate(quitDialog);
        }
	}
}
