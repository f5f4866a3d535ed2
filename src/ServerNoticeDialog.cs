/*
 * A popup for one server notice. The static Show builds it from the Resources prefab, fills it
 * through SetData and plays the scale-in tween. SetData chooses between the text-with-image
 * layout, which loads the image in a coroutine, and the text-only layout. A button click opens
 * link_url only for the "ok" button and destroys the dialog either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サーババーNoticeダイアログ
/// </summary>
public class ServerNoticeDialog : MonoBehaviour {
	public RawImage rawImage;
	public Text bodyTextWithImage;
    public Text bodyTextOnly;
	public uTools.uTweenScale utScale;

	private serverNoticeData data;

	public static void Show (serverNoticeData _data)
	{
		GameObject prefab = (GameObject)Resources.Load ("Prefab/ServerNoticeDialog");
		GameObject obj = Instantiate (prefab);
		ServerNoticeDialog dialog = obj.GetComponent<ServerNoticeDialog> ();
		dialog.SetData (_data);
		dialog.Show ();
	}

	public void SetData(serverNoticeData _data)
	{
		data = _data;
		// A null image_url also takes this branch; SetImage then skips the download.
		if (data.image_url != string.Empty) {
			bodyTextWithImage.text = data.text;
			bodyTextWithImage.gameObject.SetActive (true);
            bodyTextOnly.gameObject.SetActive(false);
			StartCoroutine (SetImage (data.image_url));
		} else {
            bodyTextOnly.text = data.text;
            bodyTextOnly.gameObject.SetActive(true);
            bodyTextWithImage.gameObject.SetActive(false);
			rawImage.gameObject.SetActive (false);
		}
	}

	public void Show ()
	{
		utScale.Play (uTools.PlayDirection.Forward);
	}

	public void OnButtonClick(string buttonName)
	{
		if (buttonName == "ok") {
            Application.OpenURL(data.link_url);
        }
        // The dialog is removed at once with no closing tween, after OpenURL when the button was
        // ok.
        Destroy (gameObject);
	}

	IEnumerator SetImage(string imageUrl)
	{
		if (imageUrl != null) {
			WWW www = new WWW (imageUrl);
			yield return www;
			// textureNonReadable yields a texture with no CPU-side copy. On a download error the
			// texture is null and the RawImage keeps whatever it already had.
			Texture2D texture = www.error == null ? www.textureNonReadable : null;
	        if (texture != null)
	        {
	        	// 読み取り可設定を無しに
				rawImage.texture = texture;
	        }
			www.Dispose ();
		}
	}
}
