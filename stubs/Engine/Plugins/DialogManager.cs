// Stand-in for the native dialog plug-in: the OS's OK/Cancel dialog. The message is logged and
// the callback gets true, as when the user presses OK.
using System;
using UnityEngine;

public class DialogManager
{
	private static DialogManager instance;

	public static DialogManager Instance {
		get {
			if (instance == null) instance = new DialogManager ();
			return instance;
		}
	}

	private string decideLabel;

	public void SetLabel (string decide, string cancel, string close)
	{
		Debug.Log ("[DialogManager] labels " + decide + " / " + cancel + " / " + close);
		decideLabel = decide;
	}

	public void ShowSubmitDialog (string message, Action<bool> callback)
	{
		Debug.Log ("[DialogManager] " + message);
		Debug.Log ("[DialogManager] user pressed " + (decideLabel ?? "OK"));
		if (callback != null) callback (true);
	}
}
