// Stand-in for the Google Analytics for apps plug-in: each tracking call is one hit, logged and
// kept in the static Hits list for tests.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsForApps
{
	public static readonly List<string> Hits = new List<string> ();

	public GoogleAnalyticsForApps (string profileId, string appname, string appversion, MonoBehaviour owner)
	{
		Debug.Log ("[Analytics] tracker " + profileId + " for " + appname + " " + appversion);
	}

	public void TrackSession (bool start)
	{
		Hit ("session " + (start ? "start" : "end"));
	}

	public void TrackAppview (string screen)
	{
		Hit ("appview " + screen);
	}

	public void TrackEvent (string category, string label, string action, int value)
	{
		Hit ("event " + category + " / " + label + " / " + action + " = " + value);
	}

	private static void Hit (string hit)
	{
		Debug.Log ("[Analytics] " + hit);
		Hits.Add (hit);
	}
}
