/*
 * Moves a player's save to another device through a web service. AddData asks for confirmation,
 * then sends the player name and a locally kept id to the add endpoint and shows the title and
 * text the server returns. StartGetData opens a code-entry panel, and GetData sends the entered
 * code to the get endpoint, applies the returned name and reloads the scene. Both requests go
 * through the GetJson coroutine, which hands its callback either the response body or an empty
 * string, so callers treat an empty string as failure. The id comes from GetUserId, which creates
 * it once and then reuses it from PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

[System.Serializable]
public class DataTransferAddResult
{
	public string title;
	public string text;
	public string code;
}

[System.Serializable]
public class DataTransferGetResult
{
	public string date_text;
	public string name;
}

public class DataTransferManager : MonoBehaviour {

	public GameObject codeInputPanelPrefab;
	public GameObject parentCanvas;

	const string USER_ID_SAVE_KEY = "USER_ID_SAVE_KEY";

	public void AddData () {

		bool isLangJa = Application.systemLanguage == SystemLanguage.Japanese;

		string normalDialogMessage = isLangJa ? "これは、機種変更等の前に一時的にデータを保存しておき、後から別の端末で復元するための機能です。\nデータを保存し、機種変更コードを発行しますか？" : "Do you want to save your current data and get save-code?";
		Dialog.ShowSelectDialog(normalDialogMessage, (bool dialogResult) => {
			if (dialogResult) {
				string url = Define.DATA_TRANSFER_ADD_URL;
				url = url + "&name=" + WWW.EscapeURL (GameObject.FindObjectOfType<Player>().GetPlayerName ());
				url = url + "&user_id=" + GetUserId ();
				Debug.Log (url);
				StartCoroutine(this.GetJson (url, (string resultText) => {
					// An empty string means the request failed or the body did not look like JSON;
					// see GetJson.
					if (resultText != string.Empty) {
						DataTransferAddResult data = JsonMapper.ToObject<DataTransferAddResult> (resultText);
						Dialog.ShowNormalDialog (data.title, data.text, null);
					} else {
						Dialog.ShowTitleDialog (isLangJa ? "エラーが発生しました" : "An error has occured.", null);
					}
				}));
			}
		});

	}

	public void StartGetData () {
		GameObject codeInputPanel = Instantiate (codeInputPanelPrefab);
		codeInputPanel.transform.SetParent (parentCanvas.transform, false);
	}

	public void GetData (string code) {
		bool isLangJa = Application.systemLanguage == SystemLanguage.Japanese;

		string url = Define.DATA_TRANSFER_GET_URL;
		url = url + "&code=" + code;

		StartCoroutine(this.GetJson (url, (string resultText) => {
			if (resultText != string.Empty) {
				DataTransferGetResult data = JsonMapper.ToObject<DataTransferGetResult> (resultText);
				string confirmMessage = data.name + "\n" + data.date_text;
				GameObject.FindObjectOfType<Player>().SetPlayerName (data.name);

				DialogManager.Instance.SetLabel ("OK", "キャンセル", "閉じる");
				DialogManager.Instance.ShowSubmitDialog (isLangJa ? "機種変更コードの入力に成功しました。データを復元します。" : "Your data was successfully restored.", (bool dialogResult) => {

					// The dialog's result is ignored, and the current scene is reloaded whichever
					// button is pressed.
					Application.LoadLevel (Application.loadedLevelName);

				});
			} else {
				Dialog.ShowTitleDialog (isLangJa ? "機種変更コードの入力に失敗しました。機種変更コードを再入力してください。" : "An error has occured.", null);
			}
		}));
	}

	private IEnumerator GetJson (string url, System.Action<string> callback) {
		WWW www = new WWW (url);
		yield return www;
		// A response is usable only if there was no transport error and the trimmed body is
		// wrapped in braces or brackets; the callback runs exactly once either way.
		if (www.error == null && this.IsJson (www.text)) {
			callback (www.text);
		}
		else {
			Debug.Log(www.error);
			callback (string.Empty);
		}
	}

	private bool IsJson (string input) {
		input = input.Trim ();
		// This is a shape check only: for example "  {a} " passes after trimming, but a bare
		// number such as 5 does not.
		return (input.StartsWith ("{") && input.EndsWith ("}")) || (input.StartsWith ("[") && input.EndsWith ("]"));
	}

	private string GetUserId() {
		string userId = PlayerPrefs.GetString (USER_ID_SAVE_KEY, string.Empty);
		if (userId == string.Empty) {
			// Format "N" gives 32 hex digits without hyphens; the first 5 are kept and saved, so
			// later calls return the same id.
			userId = System.Guid.NewGuid ().ToString ("N").Substring (0, 5);
			PlayerPrefs.SetString(USER_ID_SAVE_KEY, userId);
		}
		return userId;
	}
}
