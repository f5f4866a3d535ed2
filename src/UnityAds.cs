/*
 * A static wrapper around Unity Ads. Show calls back true only when the video finishes; in every
 * other case it shows an error dialog and calls back false.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class UnityAds : MonoBehaviour {
	public static void Init() {
		if (Advertisement.isSupported) {
			// Initialize the Ads service
			Advertisement.allowPrecache = true;
			Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
		} else {
			Debug.Log ("Platform not supported");
		}
	}

	public static bool IsReady() {
		return Advertisement.isReady ();
	}

	public static void Show(Action<bool> callback) {
		if (Advertisement.isReady ()) {
			// Create option for showing ads
			var options = new ShowOptions ();
			// Pauses the game while the ad plays.
			options.pause = true;
			options.resultCallback = result => {
				// Only a result of Finished counts as success; a skipped or failed result gives
				// false.
				if (result.ToString() == "Finished") {
					callback(true);
				} else {
					Dialog.ShowTitleDialog("動画再生中にエラーが発生しました");
					callback(false);
				}
			};
			// Show the ad
			Advertisement.Show (null, options);
		} else {
			// When no ad is ready, the callback still runs, with false, so the caller always gets
			// an answer.
			Dialog.ShowTitleDialog ("動画の読み込みに失敗しました");
			callback (false);
		}
	}
}
