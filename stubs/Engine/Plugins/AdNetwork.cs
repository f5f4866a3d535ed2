// Stand-in for the ad network SDK behind AdManager: interstitials, the dialog ad and the banner.
// What was shown is logged and kept in Shown for tests.
using System.Collections.Generic;
using UnityEngine;

public static class AdNetwork
{
	public static readonly List<string> Shown = new List<string> ();

	public static bool BannerShown { get; private set; }

	public static void ShowInterstitial (int adId)
	{
		Record ("interstitial " + adId);
	}

	public static void ShowDialogAd ()
	{
		Record ("dialog ad");
	}

	public static void ShowBanner ()
	{
		BannerShown = true;
		Record ("banner");
	}

	public static void HideBanner ()
	{
		BannerShown = false;
		Debug.Log ("[AdNetwork] banner hidden");
	}

	private static void Record (string ad)
	{
		Debug.Log ("[AdNetwork] " + ad);
		Shown.Add (ad);
	}
}
