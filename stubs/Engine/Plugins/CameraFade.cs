// Stand-in for the CameraFade plug-in: a scene component that fades the screen to a colour;
// the current overlay colour is kept in currentColor.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	public Color currentColor = Color.clear;

	private Color startColor;
	private Color targetColor;
	private float duration;
	private float elapsed;
	private bool fading;

	public void StartFade (Color color, float seconds)
	{
		Debug.Log (FormattableString.Invariant ($"[CameraFade] fade to ({color.r},{color.g},{color.b},{color.a}) in {seconds}"));
		startColor = currentColor;
		targetColor = color;
		duration = seconds;
		elapsed = 0f;
		fading = seconds > 0f;
		if (!fading) currentColor = color;
	}

	void Update ()
	{
		if (!fading) return;
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01 (elapsed / duration);
		currentColor = new Color (
			Mathf.Lerp (startColor.r, targetColor.r, t),
			Mathf.Lerp (startColor.g, targetColor.g, t),
			Mathf.Lerp (startColor.b, targetColor.b, t),
			Mathf.Lerp (startColor.a, targetColor.a, t));
		if (t >= 1f) fading = false;
	}
}
