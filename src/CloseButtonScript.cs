using UnityEngine;

public class CloseButtonScript : MonoBehaviour {
	bool closeClicked = false;

	public CloseButtonScript () {}
	public void ClickClose(){

		SoundEffectScript.PlayClose ();
		// Sound plays every click, but a repeat click is ignored while the panel closes.
		if (closeClicked == true) {
			return;
		}
		closeClicked = true;
		transform.gameObject.transform.GetComponent<Animator> ().SetTrigger ("Close");
		// One-second delay lets the close animation finish first.
		Destroy (gameObject, 1.0f);
		TownScript.objectClicked = false;
	}

	// Use this for initialization
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
	}
}
