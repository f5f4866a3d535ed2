// Stand-in for the local notification plug-in: the device's scheduled notifications, kept in
// a list (Registered) for tests.
using System.Collections.Generic;
using UnityEngine;

public static class Notification
{
	public record Entry (int Id, double Seconds, string Body);

	private static readonly List<Entry> registered = new List<Entry> ();

	public static IReadOnlyList<Entry> Registered => registered;

	public static void ResetAllLocalNotifications ()
	{
		Debug.Log ("[Notification] reset all (" + registered.Count + " cleared)");
		registered.Clear ();
	}

	public static void RegisterLocalNotification (int id, double seconds, string body)
	{
		Debug.Log ("[Notification] #" + id + " in " + seconds + " s: " + body);
		registered.Add (new Entry (id, seconds, body));
	}
}
