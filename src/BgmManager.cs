/*
 * Keeps the selected BGM track and the set of unlocked tracks in PlayerPrefs. The current id
 * defaults to 1, and id 0 means off. A track is usable when its master entry is open by default or
 * its per-id unlock key holds 1. ProgressCurrentBgmId cycles through the usable ids and wraps to 0
 * past the last existing id. Callers then call PlayCurrentBgm to apply the choice.
 */
using UnityEngine;
using System.Collections.Generic;

public class BgmManager : MonoBehaviour {

	/// <summary>
	/// セーブデータのkey
	/// </summary>
	private const string CURRENT_BGM_ID_SAVE_KEY = "CURRENT_BGM_ID_SAVE_KEY";
	private const string AVAILABLE_BGM_ID_SAVE_KEY = "AVAILABLE_BGM_ID_SAVE_KEY";
	/// <summary>
	/// A snapshot of the usable track names, rebuilt only in Start, so later unlocks aren't in it
	/// until it is rebuilt.
	/// </summary>
	private List<string> bgmNameList = new List<string> ();

	void Start () {
		this.UpdateBgmNameList ();
	}

	private void UpdateBgmNameList() {
		this.bgmNameList.Clear ();
		foreach (var v in this.GetAvailableBgmMasterList()) {
			this.bgmNameList.Add (v.name);
		}
	}

	/// <summary>
	/// 現在流すべきBGMを再生する
	/// </summary>
	public void PlayCurrentBgm() {
		int bgmId = this.GetCurrentBgmId ();
		// 現在のBGMは0の場合は、BGMを停止させる
		if (bgmId > 0) {
			var bgmMaster = BgmMasterManager.Instance.Get (bgmId);
			AudioManager.Instance.PlayBgm (bgmMaster.fileName);
		} else {
			AudioManager.Instance.StopBgmImmediately ();
		}
	}

	/// <summary>
	/// 現在流すべきBGM名を返す
	/// </summary>
	/// <returns>現在流すべきBGM名</returns>
	public string GetCurrentBgmName() {
		int bgmId = this.GetCurrentBgmId ();
		if (bgmId == 0) {
			return "OFF";
		} else {
			return BgmMasterManager.Instance.Get (bgmId).name;
		}
	}

	/// <summary>
	/// 現在流すべきBGMのFileNameを返す
	/// </summary>
	/// <returns>現在流すべきBGMのFileName</returns>
	public string GetCurrentBgmFileName() {
		int bgmId = this.GetCurrentBgmId ();
		if (bgmId == 0) {
			return string.Empty;
		} else {
			return BgmMasterManager.Instance.Get (bgmId).fileName;
		}
	}

	/// <summary>
	/// 現在流すべきBGMの再生状態を返す
	/// </summary>
	/// <returns><c>true</c> OFFじゃないならBGMを流す<c>false</c> OFFならBGM流さない</returns>
	public bool IsCanPlayBgm() {
		return (this.GetCurrentBgmId () != 0);
	}

	/// <summary>
	/// セーブデータから現在流すべきBGMのIDを返す
	/// </summary>
	/// <returns>セーブデータから現在設定されているBGMのID</returns>
	private int GetCurrentBgmId() {
		// Defaults to 1, so the first track plays on a fresh install.
		return PlayerPrefs.GetInt (CURRENT_BGM_ID_SAVE_KEY, 1);
	}

	/// <summary>
	/// 次に開放されているBGMへ変更する
	/// </summary>
	public void ProgressCurrentBgmId() {
		int currentBgmId = this.GetCurrentBgmId ();

		// Walks upward until it finds an unlocked id or one that doesn't exist. For example, with
		// ids 1–4 where 3 is locked, from 2 it picks 4, and from 4 it gives 0 (off), since 5
		// doesn't exist. From 0 the next pick is 1.
		while (true) {
			currentBgmId++;
			// そのBGMが存在しない場合は0に戻す
			if (!BgmMasterManager.Instance.IsExist (currentBgmId)) {
				currentBgmId = 0;
				break;
			}
			// BGMが取得済みならループを抜ける
			if (this.IsAvailableBgmId(currentBgmId)) {
				break;
			}
		}

		PlayerPrefs.SetInt (CURRENT_BGM_ID_SAVE_KEY, currentBgmId);
	}

	/// <summary>
	/// 開放されているBGMマスタのリストを返す
	/// </summary>
	/// <returns>使用可能なBGMマスタのリスト</returns>
	public List<BgmMaster> GetAvailableBgmMasterList() {
		List<BgmMaster> list = new List<BgmMaster> ();
		foreach (var v in BgmMasterManager.Instance.GetAll()) {
			if (v.isDefaultOpen || this.IsAvailableBgmId (v.bgmId)) {
				list.Add (v);
			}
		}
		return list;
	}

	/// <summary>
	/// BGMが利用可能かどうか
	/// </summary>
	/// <returns><c>true</c>利用可能<c>false</c>利用不可</returns>
	/// <param name="bgmId">BGMID</param>
	private bool IsAvailableBgmId(int bgmId) {
		// Called only with ids that exist, as checked in the loop or coming from GetAll.
		var bgmMaster = BgmMasterManager.Instance.Get (bgmId);
		return bgmMaster.isDefaultOpen || PlayerPrefs.GetInt(this.GetAvailableBgmIdSaveKey(bgmId), 0) == 1;
	}

	/// <summary>
	/// BGMを使用可能にする
	/// </summary>
	/// <param name="bgmId">BGMID.</param>
	public void SetBgmIdAvailable(int bgmId) {
		PlayerPrefs.SetInt (this.GetAvailableBgmIdSaveKey (bgmId), 1);
		// Saved at once, so the unlock survives an abrupt quit.
		PlayerPrefs.Save ();
	}

	private string GetAvailableBgmIdSaveKey(int bgmid) {
		// For example, id 3 gives "AVAILABLE_BGM_ID_SAVE_KEY_3".
		return AVAILABLE_BGM_ID_SAVE_KEY + "_" + bgmid;
	}
}
