/*
 * Tracks which trick is current and which tricks are unlocked. ProgressCurrentTrickId steps the id
 * forward to the next trick that exists in TrickMasterManager and is either open by default or
 * unlocked in PlayerPrefs, wrapping to 0 past the last id. Id 0 means no trick, and for it the
 * getters return an empty string.
 */
using UnityEngine;

/// <summary>
/// 芸管理
/// </summary>
public class TrickManager : MonoBehaviour {

	private int currentTrickId; //現在の芸
	private const string AVAILABLE_TRICK_ID_SAVE_KEY = "AVAILABLE_TRICK_ID_SAVE_KEY";

	public void ResetCurrentTrickId()
	{
		currentTrickId = 0;
	}

	public string GetCurrentTrickTrigger(){
		if (currentTrickId == 0) {
			return string.Empty;
		}
		return TrickMasterManager.Instance.Get (currentTrickId).trigger;
	}

	public string GetCurrentTrickName(){
		if (currentTrickId == 0) {
			return string.Empty;
		}
		return TrickMasterManager.Instance.Get (currentTrickId).name;
	}

	public void ProgressCurrentTrickId()
	{
		int beforeTrickId = currentTrickId;

		// Example: if ids 1 and 2 exist and only 2 is unlocked, starting from 2 the loop goes to
		// 3, wraps to 0, then visits 1 and stops at 2. If nothing is available, it stops on
		// returning to the start id.
		do {
			currentTrickId++;
			// isAvailableの芸があったら抜け出す
			if (IsAvailableTrickId (currentTrickId)) {
				break;
			}
			// 存在しない芸IDであったら最初に戻る（基本ループの初め）
			if (!TrickMasterManager.Instance.IsExist (currentTrickId)) {
				currentTrickId = 0;
			}
			if (beforeTrickId == currentTrickId) {	// 一周してきたら開放されているものがなかったことになるので
				break;
			}
		} while(true);
	}

	private bool IsAvailableTrickId(int trickId)
	{
		return TrickMasterManager.Instance.IsExist (trickId) && (TrickMasterManager.Instance.Get (trickId).isDefaultOpen || PlayerPrefs.GetInt (GetAvailableTrickIdSaveKey (trickId), 0) == 1);
	}

	public void SetTrickIdAvailable(int trickId)
	{
		PlayerPrefs.SetInt (GetAvailableTrickIdSaveKey (trickId), 1);
		PlayerPrefs.Save ();
	}

	private string GetAvailableTrickIdSaveKey(int trickid)
	{
		return AVAILABLE_TRICK_ID_SAVE_KEY + "_" + trickid;
	}
}
