using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// 広告管理（動画・インタースティシャル・ダイアログ・バナー）
/// Place one in the scene. Start initialises Unity Ads and reads the offerwall type from the server.
/// </summary>
public class AdManager : MonoBehaviour {

	/// <summary>
	/// サーバーから取得したオファーウォールの種類（例: "tapjoy"）。
	/// Empty until read, and stays empty when the read fails.
	/// </summary>
	private string wallType = string.Empty;

	void Start () {
		UnityAds.Init ();
		StartCoroutine (this.LoadWallType (Define.SERVER_ADTYPE_URL));
	}

	/// <summary>
	/// 動画広告が再生可能か
	/// </summary>
	public bool IsVideoAdReady () {
		return UnityAds.IsReady ();
	}

	/// <summary>
	/// 動画広告を再生する。callback gets true only when the video was watched to the end.
	/// </summary>
	public void ShowVideoAd (System.Action<bool> callback) {
		UnityAds.Show (callback);
	}

	/// <summary>
	/// インタースティシャル広告を表示する。delaySeconds が 0 以下ならすぐに表示。
	/// </summary>
	public void ShowInst (int adId, float delaySeconds = 0) {
		if (delaySeconds <= 0) {
			AdNetwork.ShowInterstitial (adId);
		} else {
			StartCoroutine (this.DelayShowInst (adId, delaySeconds));
		}
	}

	private IEnumerator DelayShowInst (int adId, float delaySeconds) {
		yield return new WaitForSeconds (delaySeconds);
		AdNetwork.ShowInterstitial (adId);
	}

	/// <summary>
	/// percent% の確率でダイアログ広告を表示する（100なら必ず、0なら表示しない）
	/// </summary>
	public void ShowDialogAd (int percent) {
		if (Random.Range (0, 100) < percent) {
			AdNetwork.ShowDialogAd ();
		}
	}

	public void ShowBanner () {
		AdNetwork.ShowBanner ();
	}

	public void HideBanner () {
		AdNetwork.HideBanner ();
	}

	/// <summary>
	/// オファーウォールの種類を返す（未取得・失敗時は空文字）
	/// </summary>
	public string GetWallType () {
		return this.wallType;
	}

	/// <summary>
	/// サーバーから {"wall_type":"tapjoy"} のようなJSONを読む
	/// </summary>
	private IEnumerator LoadWallType (string url) {
		WWW www = new WWW (url);
		yield return www;
		if (www.error == null && this.IsJson (www.text)) {
			try {
				JsonData data = JsonMapper.ToObject (www.text);
				if (data.IsObject && data.Keys.Contains ("wall_type") && data ["wall_type"] != null && data ["wall_type"].IsString) {
					this.wallType = (string)data ["wall_type"];
				} else {
					Debug.Log ("AdManager: no wall_type in " + www.text);
				}
			} catch (System.Exception e) {
				Debug.Log ("AdManager: " + e.Message);
			}
		} else {
			Debug.Log (www.error != null ? www.error : "AdManager: not JSON: " + www.text);
		}
	}

	private bool IsJson (string input) {
		if (input == null) {
			return false;
		}
		input = input.Trim ();
		return (input.StartsWith ("{") && input.EndsWith ("}")) || (input.StartsWith ("[") && input.EndsWith ("]"));
	}
}
