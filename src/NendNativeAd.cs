/*
 * Shows a native ad view and can hide it again after hideSec. After hiding, it waits reloadSec and
 * then requests a new ad; OnLoaded shows the view again once the ad is loaded. The title is
 * revealed one character at a time and cut off with an ellipsis when it is too long.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using NendUnityPlugin.AD.Native;
using NendUnityPlugin.AD.Native.Utils;

public class NendNativeAd : MonoBehaviour {

	public GameObject viewObj;
	public NendAdNative nendAdNative;
	public NendAdNativeView nendAdNativeView;
	public uTools.uTweenScale utScale;

	public int maxTextNum = 12;
	public bool isTimerHide;
	public float hideSec;
	public float reloadSec;
	public NendAdNativeText titleText;

	private bool isShowing;
	private float hideTimer;
	/// <summary>
	/// Starts at 1, so the first ad request happens about one second after start.
	/// </summary>
	private float reloadTimer = 1f;
	private int reloadCount;

	void Awake () {
		// log
		NendAdLogger.LogLevel = NendAdLogger.NendAdLogLevel.DEBUG;
	}

	void Update () {
		if (isShowing && isTimerHide) {
			this.hideTimer += Time.deltaTime;
			if (this.hideTimer >= this.hideSec) {
				this.viewObj.SetActive (false);
				this.isShowing = false;
				this.hideTimer = 0f;
				// Starts the countdown to the next load only after the view has been hidden.
				this.reloadTimer = reloadSec;
			}
		}
		if (!isShowing && this.reloadTimer > 0f) {
			this.reloadTimer -= Time.deltaTime;
			if (this.reloadTimer <= 0f) {
				// NATIVEは60秒以内のリロードはインプレッションと見做されないので、リロードは最大4回で切る
				if (reloadCount >= 4) {
					// After four loads, each later countdown just shows the current ad view again
					// instead of loading a new one; reloadCount is never reset.
					DispAdView ();
				} else {
					this.nendAdNative.LoadAd ();
					reloadCount++;
				}
			}
		}
	}

	public void OnLoaded() {
		// The view is shown only when the ad has really loaded.
		if (this.nendAdNativeView.Loaded) {
			DispAdView ();
			this.nendAdNativeView.RenderAd ();
		}
	}

	private void DispAdView() {
		this.viewObj.SetActive (true);
		this.isShowing = true;
		this.hideTimer = 0f;
		StartCoroutine (this.PlayTextAnimation ());
	}

	private IEnumerator PlayTextAnimation() {

		// 最初に少し待つことで、Text.textプロパティが最新の値になることを保証する
		yield return new WaitForSeconds (0.1f);

		// maxTextNumを超えた場合に「…" を表示するアニメーション
		float timer = 0f;
		// For example, with maxTextNum 12 and a 20-character title, one more character appears
		// roughly every 0.1 s. After 10 characters, textNum reaches 11 and "…" is appended. Titles
		// of up to 12 characters show in full.
		int textNum = 1;
		string allText = this.titleText.text;
		if (allText.Length > 0) {
			this.titleText.text = string.Empty;
			while (true) {
				timer += Time.deltaTime;
				if (timer > 0.1f) {
					this.titleText.text = allText.Substring (0, textNum);
					timer = 0f;
					textNum++;
					if (textNum > allText.Length) {
						break;
					} else if (allText.Length > this.maxTextNum) {
						if (textNum >= this.maxTextNum - 1) {
							this.titleText.text = this.titleText.text + "…";
							break;
						}
					}
				}
				yield return null;
			}
		}
	}
}
