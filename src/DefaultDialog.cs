/*
 * A pop-up dialog loaded from a Resources prefab. createInstance builds it, SetData fills the
 * title, body and buttons, and Show plays the opening scale tween and stores the callback. A
 * button press plays the tween backwards, waits for its duration, calls the callback with the
 * button's number and destroys the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using uTools;

public class DefaultDialog : MonoBehaviour
{

	private static string prefabPath = "Prefab/DefaultDialog";

	public GameObject buttonPrefab;
	public GameObject buttonParentObj;
	public Text titleText;
	public Text bodyText;
	public uTweenScale utScale;

	private Action<int> buttonClickCallback;
	private List<GameObject> buttonObjList = new List<GameObject> ();

	public static DefaultDialog createInstance ()
	{
		GameObject obj = (GameObject)Resources.Load (prefabPath);
		GameObject dialogObj = Instantiate (obj);
		return dialogObj.GetComponent<DefaultDialog> ();
	}

	public void SetData (string title, string body, List<string> buttonTitleList)
	{
		titleText.text = title;
		if (title == string.Empty) {
			titleText.gameObject.SetActive (false);
		}
		bodyText.text = body;
		if (body == string.Empty) {
			bodyText.gameObject.SetActive (false);
		}
		// Buttons are created from the last title to the first. With titles A, B, C the children
		// are C(3), B(2), A(1), so each button's number is its 1-based position in the list.
		for (int i = 0; i < buttonTitleList.Count; i++) {
			int reversedIndex = buttonTitleList.Count - i - 1;
			int buttonNo = buttonTitleList.Count - i;

			GameObject button = Instantiate (buttonPrefab);
			button.transform.SetParent (this.buttonParentObj.transform, false);
			button.GetComponentInChildren<Text> ().text = buttonTitleList [reversedIndex];
			button.name = buttonNo.ToString ();
			button.GetComponent<Button> ().onClick.AddListener (() => {
				// The number is read back from the object name at click time, so renaming a button
				// changes what the callback receives.
				this.OnButtonClick (int.Parse (button.name));
			});
			this.buttonObjList.Add (button);

		}
	}

	public void Show (Action<int> callback)
	{
		utScale.Play (PlayDirection.Forward);
		this.buttonClickCallback = callback;
	}

	public void OnButtonClick (int buttonNo = 0)
	{
		utScale.Play (PlayDirection.Reverse);
		// Waiting for the tween's duration lets the closing animation finish before the object is
		// destroyed; if Show was never called, the callback is null and is skipped.
		StartCoroutine (Delay (utScale.duration, () => {
			if (this.buttonClickCallback != null) {
				this.buttonClickCallback (buttonNo);
			}
			Destroy (this.gameObject);
		}));
	}

	IEnumerator Delay (float sec, Action callback)
	{
		yield return new WaitForSeconds (sec);
		callback ();
	}

	public void SetButtonTween (int buttonIndex)
	{
		// buttonIndex indexes buttonObjList, which holds buttons in creation order, so index 0 is
		// the last title.
		if (buttonIndex < 0 || buttonIndex >= this.buttonObjList.Count) {
			return;
		}

		GameObject obj = this.buttonObjList [buttonIndex];
		uTweenScale ts = obj.AddComponent<uTweenScale> ();
		ts.duration = 0.5f;
		ts.from = new Vector3 (1.02f, 1.02f, 1);
		ts.to = new Vector3 (1, 1, 1);
		ts.easeType = EaseType.easeInQuad;
		ts.loopStyle = LoopStyle.PingPong;
	}
}
