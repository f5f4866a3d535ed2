/*
 * Tracks a stress value from 0 to 100, saved in PlayerPrefs, and shows it as a percentage. The
 * value is not raised on a timer. Instead, each read in _getStressParam adds the share of a
 * seven-day span that has passed since the last saved update, clamps the result and saves it back,
 * which also moves the saved update time forward. Update refreshes the text about once a minute
 * unless AppManager is waiting or resetting.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ストレスマネージャ
/// </summary>
public class StressManager : MonoBehaviour {
	public Text stressText;

	private float updateIntervalCount;

	private AppManager appManager;
	private Player player;

	private string lastStressParamUpdateDateSaveKey = "lastStressParamUpdateDate";
	private string stressParamSaveKey = "stressParam";

	private float UPDATE_INTERVAL_SEC = 60f;

	void Start ()
	{
		appManager = FindObjectOfType<AppManager> ();
		player = FindObjectOfType<Player> ();
	}

	void Update ()
	{
		updateIntervalCount += Time.deltaTime;
		// In the waiting or reset states the counter isn't reset, so the refresh runs on the first
		// frame after the state changes.
		if (updateIntervalCount > UPDATE_INTERVAL_SEC) {
			if (appManager.state == AppManager.STATE.CANT_UPDATE_WAITING
				|| appManager.state == AppManager.STATE.RESET) {
				return;
			}
			updateIntervalCount = 0f;
			_updateStressText ();
		}
	}

	public void updateStressText()
	{
		_updateStressText ();
	}

	/// <summary>
	/// ストレステキストをアップデート
	/// </summary>
	private void _updateStressText ()
	{
		int stressParam = _getStressParam();
		stressText.text = stressParam.ToString() + "%";
		// Values of 50 percent and above are shown in red.
		if (stressParam >= 50) {
			stressText.color = Color.red;
		} else {
			stressText.color = Color.black;
		}
	}

	/// <summary>
	/// ストレスパラメタを取得
	/// </summary>
	/// <returns>The stress parameter.</returns>
	public int GetStressParam()
	{
		return _getStressParam();
	}

	/// <summary>
	/// 保存してあるストレスパラメタを取得
	/// </summary>
	/// <returns>The saved stress parameter.</returns>
	private int _getSavedStressParam()
	{
		// With no saved value, stress starts at 30, the same value Initialize writes.
		return PlayerPrefs.GetInt (stressParamSaveKey, 30);
	}

	/// <summary>
	/// 保存してあるストレスパラメタを変更
	/// </summary>
	private void _setSavedStressParam(int num)
	{
		num = Mathf.Clamp (num, 0 , 100);
		// Every save also records the current time as the last update, which is the point the next
		// read measures elapsed time from.
		PlayerPrefs.SetInt(stressParamSaveKey, num);
		// 最終ストレスパラメタ更新日を更新しておく
		_updateLastStressParamUpdateDateString();
	}

	/// <summary>
	/// 最終ストレスパラメタ更新日を更新
	/// </summary>
	private void _updateLastStressParamUpdateDateString()
	{
		TimeManager.updateLastSaveDate (lastStressParamUpdateDateSaveKey);
	}

	/// <summary>
	/// 前回ストレスパラメタ更新日からの経過時間を秒数で取得
	/// </summary>
	/// <returns>The passed seconds from last stress param update date.</returns>
	private double _getPassedSecFromLastStressParamUpdateDate()
	{
		return TimeManager.getPassedSecFromLastSaveDate (lastStressParamUpdateDateSaveKey);
	}

	/// <summary>
	/// ストレスパラメタを取得
	/// </summary>
	/// <returns>The stress parameter.</returns>
	private int _getStressParam()
	{
		double passedSecFromLastStressParamUpdateDate = _getPassedSecFromLastStressParamUpdateDate ();
		int savedStressParam = _getSavedStressParam ();
		// 経過している秒数の比だけストレスをふやす
		int updatedStressParam = savedStressParam + (int)(passedSecFromLastStressParamUpdateDate / _getDeathStressSeconds() * 100);
		updatedStressParam = Mathf.Clamp (updatedStressParam, 0 , 100);
		if (updatedStressParam != savedStressParam) {
			_setSavedStressParam (updatedStressParam);
		}
		return updatedStressParam;
	}

	/// <summary>
	/// ストレスが死ぬまで何秒なのかを返す
	/// </summary>
	/// <returns>The death stress seconds.</returns>
	private double _getDeathStressSeconds()
	{
		// Seven days in seconds, 604800: the time it takes stress to climb 100 points.
		return 7d*24d*60d*60d;
	}

	/// <summary>
	/// ストレスが危険水準（通知を出す水準）になるまでの秒数を取得
	/// </summary>
	/// <returns>The stress notice seconds.</returns>
	public double getStressNoticeSeconds(int per)
	{
		int stressParam = _getStressParam();
		int diffPer = per - stressParam;
		// Each point takes 6048 seconds. With stress at 30 and per at 50 this returns 120960; a
		// per below the current value gives a negative result.
		return _getDeathStressSeconds() / 100 * diffPer;
	}

	/// <summary>
	/// パラメタを初期化（ストレス30）
	/// </summary>
	public void Initialize()
	{
		_setSavedStressParam (30);
	}

	/// <summary>
	/// シャンプー時等でパラメタを0に
	/// </summary>
	public void ClearStress()
	{
		_setSavedStressParam (0);
		_updateStressText ();
	}
}
