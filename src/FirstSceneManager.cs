/*
 * Sends the very first launch to the "push" scene and every later launch to "default", using a
 * flag kept in PlayerPrefs.
 */
using UnityEngine;

public class FirstSceneManager : MonoBehaviour {

	private const string INIT_BOOT_SAVE_KEY = "INIT_BOOT_SAVE_KEY";

	// Use this for initialization
	void Start () {

		if (PlayerPrefs.GetInt (INIT_BOOT_SAVE_KEY, 0) == 0) {
			PlayerPrefs.SetInt (INIT_BOOT_SAVE_KEY, 1);
			PlayerPrefs.Save ();
			Application.LoadLevel ("push");
		} else {
			Application.LoadLevel ("default");
		}
	}
}
