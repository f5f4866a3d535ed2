// Stand-in for the screenshot plug-in: "captures" the screen as a blank 1x1 PNG written to the
// temporary cache folder and hands back its path on the next frame.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
	// A valid 1x1 transparent RGBA PNG.
	private static readonly byte[] BlankPng = {
		0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
		0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
		0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x60, 0x00, 0x02, 0x00,
		0x00, 0x05, 0x00, 0x01, 0xE9, 0xFA, 0xDC, 0xD8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
		0xAE, 0x42, 0x60, 0x82
	};

	private static ScreenShot instance;

	public static ScreenShot Instance {
		get {
			if (instance == null) {
				GameObject obj = new GameObject ("ScreenShot");
				DontDestroyOnLoad (obj);
				instance = obj.AddComponent<ScreenShot> ();
			}
			return instance;
		}
	}

	public void Take (Action<string> callback)
	{
		string path = Path.Combine (Application.temporaryCachePath, "screenshot.png");
		File.WriteAllBytes (path, BlankPng);
		Debug.Log ("[ScreenShot] saved " + path);
		StartCoroutine (CallBackNextFrame (callback, path));
	}

	private IEnumerator CallBackNextFrame (Action<string> callback, string path)
	{
		yield return null;
		if (callback != null) callback (path);
	}
}
