/*
 * Speeds the attached Animator up threefold on click, but only once a weapon, armor or potion shop
 * level is above zero, and shares the click and multiplier as static fields.
 */
using UnityEngine;

public class BuildingSkipScript : MonoBehaviour {
	public static bool clicked = false;
	public static float multiplier = 1f;

	public BuildingSkipScript () {}
	public void Click(){
		if (BuilderScript.WeaponShopLevel > 0 || BuilderScript.ArmorShopLevel > 0 || BuilderScript.PotionShopLevel > 0) {
			clicked = true;
			multiplier = 3f;
			transform.GetComponent<Animator> ().speed = multiplier;
		}
	}

	// Use this for initialization
	void Start() {
		// Static fields keep their values between instances and scene loads, so Start restores the
		// defaults.
		clicked = false;
		multiplier = 1f;
	}
	
	// Update is called once per frame
	void Update() {
	}
}
