/*
 * Plays the reward reveal after a rewarded video. Show hides the close button and background
 * effect, opens the dialog with a scale tween, and starts a coroutine that flashes random point
 * values from the reward table before settling on the real result. The close button appears only
 * after the final animation. Clicking it runs the caller's callback, plays the opening tween in
 * reverse, and destroys the object once that tween's duration has passed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 動画リワードダイアログ
/// </summary>
public class VideoRewardResultDialog : MonoBehaviour {
	public Text titleText;
	public Text resultText;
	public GameObject bgEffect;
	public GameObject closeButton;
	public uTools.uTweenScale baseUtScale;
	public uTools.uTweenScale textUtScale;
	public uTools.uTweenAlpha textUtAlpha;
	public uTools.uTweenScale closeButtonUtScale;

	private System.Action buttonClickCallback;

	/// <summary>
	/// 結果表示開始
	/// </summary>
	public void Show(VideoRewardPointMaster resultMaster, System.Action callback)
	{
		closeButton.SetActive (false);
		bgEffect.SetActive (false);
		buttonClickCallback = callback;

		baseUtScale.Play (uTools.PlayDirection.Forward);

		StartCoroutine (PlayResultDispEffect(resultMaster));
	}

	IEnumerator PlayResultDispEffect(VideoRewardPointMaster resultMaster)
	{
		var masterList = VideoRewardPointMasterManager.Instance.GetAll();
		int count = 0;
		// beforeIndex starts at 0, so index 0 is never the first value flashed.
		int beforeIndex = 0;
		// Thirty flashed values at 0.1 seconds each take about three seconds. A pick equal to the
		// last shown index is redrawn at once, with no wait and no count, so with more than one
		// entry the same value never shows twice in a row.
		while(count < 30)
		{
			AudioManager.Instance.PlaySe ("count", 1f, 1f);
			textUtScale.Reset ();
			textUtScale.from = new Vector3 (1f, 0f, 1f);
			textUtScale.to = new Vector3 (1f,1f,1f);
			textUtScale.duration = 0.1f;
			textUtScale.easeType = uTools.EaseType.linear;
			textUtScale.Play (uTools.PlayDirection.Forward);
			var randomIndex = Random.Range (0, masterList.Count);
			if (randomIndex == beforeIndex && masterList.Count > 1) {
				continue;
			}
			resultText.text = masterList [randomIndex].pt.ToString ();
			beforeIndex = randomIndex;
			yield return new WaitForSeconds (0.1f);
			count++;
		}
		resultText.text = resultMaster.pt.ToString ();
		textUtScale.Reset ();
		textUtScale.from = new Vector3 (2f, 2f, 2f);
		textUtScale.to = new Vector3 (1f,1f,1f);
		textUtScale.easeType = uTools.EaseType.easeOutBounce;
		textUtScale.duration = 2f;
		textUtScale.Play (uTools.PlayDirection.Forward);
		textUtAlpha.Play (uTools.PlayDirection.Forward);
		// The sounds and the background effect start half a second into the two-second bounce; the
		// close button then waits out the remaining 1.5 seconds.
		yield return new WaitForSeconds (0.5f);
		AudioManager.Instance.PlaySe ("finish", 0.5f, 0.5f);
		AudioManager.Instance.PlaySe ("point", 1f, 1f);
		bgEffect.SetActive (true);
		yield return new WaitForSeconds (textUtScale.duration - 0.5f);
		closeButton.SetActive (true);
		closeButtonUtScale.Play (uTools.PlayDirection.Forward);
	}

	public void OnButtonClick ()
	{
		if (buttonClickCallback != null) {
			buttonClickCallback ();
		}
		baseUtScale.Play (uTools.PlayDirection.Reverse);
		Destroy (gameObject, baseUtScale.duration);
	}
}
