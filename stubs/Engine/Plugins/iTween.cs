// Stand-in for the iTween animation plug-in: MoveTo slides an object toward a target position
// at a given speed (or over a given time) and then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Vector3 target;
	private float speed;

	public static Hashtable Hash (params object[] args)
	{
		Hashtable table = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table [args [i]] = args [i + 1];
		}
		return table;
	}

	/// <summary>
	/// Unlike iTween, which eases by easeType, this moves at a constant speed and reads only x, y,
	/// z, speed and time.
	/// </summary>
	public static void MoveTo (GameObject target, Hashtable args)
	{
		Vector3 pos = target.transform.position;
		Vector3 dest = new Vector3 (Get (args, "x", pos.x), Get (args, "y", pos.y), Get (args, "z", pos.z));
		float distance = Vector3.Distance (pos, dest);
		float speed;
		if (args.ContainsKey ("speed")) {
			speed = Get (args, "speed", 0f);
		} else {
			float time = Get (args, "time", 1f);
			speed = time > 0f ? distance / time : float.MaxValue;
		}
		Debug.Log (FormattableString.Invariant ($"[iTween] MoveTo {target.name} to ({dest.x},{dest.y},{dest.z}) at speed {speed} (easeType {args ["easeType"]} ignored)"));
		iTween tween = target.AddComponent<iTween> ();
		tween.target = dest;
		tween.speed = speed;
	}

	private static float Get (Hashtable args, string key, float fallback)
	{
		return args.ContainsKey (key) ? Convert.ToSingle (args [key]) : fallback;
	}

	void Update ()
	{
		transform.position = Vector3.MoveTowards (transform.position, target, speed * Time.deltaTime);
		if (Vector3.Distance (transform.position, target) < 0.0001f) {
			transform.position = target;
			Destroy (this);
		}
	}
}
