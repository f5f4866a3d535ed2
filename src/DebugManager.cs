/*
 * Draws a column of debug buttons with the immediate-mode GUI while DebugMode is set, and
 * otherwise removes its own object in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour {
	private bool DebugMode;

	private void Start () {
		if (!DebugMode) {
			Destroy(this.gameObject);
		}
	}

	public void OnGUI() {
		if (DebugMode) {
			int left = 10;
			int top = 10;
			// Each button is 1/25 of the screen height with a 2-pixel gap, and lineNum++ moves
			// each next button down one slot; on a 1000-pixel-high screen the tops are 10, 52, 94
			// and so on.
			int lineHeight = Screen.height / 25;
			int lineInterval = lineHeight + 2;
			int width = Screen.width / 3;

			int lineNum = 0;

			// Deleting every PlayerPrefs key and then reloading the scene makes every later read
			// fall back to its default value.
			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "All Reset")) {
				PlayerPrefs.DeleteAll();
				Application.LoadLevel (Application.loadedLevelName);
			}

			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "Point add")) {
				GameMoney.Add (500);
			}

			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "Point x 2")) {
				// Adding the current balance to itself doubles it.
				GameMoney.Add (GameMoney.Get ());
			}

			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "Point Reset")) {
				GameMoney.Set (0);
			}

			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "Clear Walk Time")) {
			}

			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "Set Notification")) {
				Notification.ResetAllLocalNotifications ();
				Notification.RegisterLocalNotification (1, 10, "テストだわん");
			}
			
			if (GUI.Button (new Rect (left, top + lineNum++ * lineInterval, width, lineHeight), "Hide")) {
				DebugMode = false;
			}
		}
	}
}
