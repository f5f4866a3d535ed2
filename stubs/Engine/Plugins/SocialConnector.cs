// Stand-in for the SocialConnector plug-in: the OS share sheet. The share is logged and kept
// as the last share for tests.
using UnityEngine;

public static class SocialConnector
{
	public static string LastText { get; private set; }
	public static string LastImagePath { get; private set; }

	public static void Share (string text, string url, string imagePath)
	{
		Debug.Log ("[SocialConnector] share text: " + text);
		Debug.Log ("[SocialConnector] share url: " + url + ", image: " + imagePath);
		LastText = text;
		LastImagePath = imagePath;
	}
}
