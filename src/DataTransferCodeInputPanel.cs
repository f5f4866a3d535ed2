/*
 * A panel for typing a transfer code. Line breaks are stripped as they are typed. OK passes the
 * text to DataTransferManager.GetData and destroys the panel; cancel just destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DataTransferCodeInputPanel : MonoBehaviour {
	public InputField inputField;

	/// <summary>
	/// テキストボックスの値が変更された際に呼ばれるメソッド
	/// </summary>
	public void OnTextChange () {
		// Checks \r and \n separately, since either one alone can come from pasting or pressing
		// Enter.
		if (this.inputField.text.Contains ("\r") || this.inputField.text.Contains ("\n")) {
			this.inputField.text = this.inputField.text.Replace ("\r", string.Empty).Replace ("\n", string.Empty);
			// 新しいテキストはまだ反映されないので、次のフレームで反映する
			StartCoroutine (this.DeselectInputField ());
		}
	}

	/// <summary>
	/// テキストボックスのTextの値を反映させる
	/// </summary>
	private IEnumerator DeselectInputField() {
		// The field is turned off and on across two frames so it shows the edited text and drops
		// the line-break input.
		yield return null;
		this.inputField.gameObject.SetActive (false);
		yield return null;
		this.inputField.gameObject.SetActive (true);
	}

	/// <summary>
	/// ボタンを押された際の動作
	/// </summary>
	/// <param name="buttonName">Button name.</param>
	public void OnButtonClick(string buttonName) {
		switch (buttonName) {
		case "ok":
			FindObjectOfType<DataTransferManager> ().GetData (this.inputField.text);
			GameObject.Destroy (this.gameObject);
			break;
		case "cancel":
			GameObject.Destroy (this.gameObject);
			break;
		default:
			break;
		}
	}
}
