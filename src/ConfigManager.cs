using UnityEngine;

public class ConfigManager : MonoBehaviour {
	public enum TYPE {
		SOUND,
	}

	/// <summary>
	/// セーブデータのkey
	/// </summary>
	private const string CONFIG_SAVE_KEY = "CONFIG_SAVE_KEY";

	void Start() {
		foreach (TYPE type in System.Enum.GetValues (typeof(TYPE))) {
			this.OnConfigValueChange (type);
		}
	}

	/// <summary>
	/// Configの値を返す
	/// </summary>
	/// <returns><c>true</c>, ONの設定<c>false</c>, OFFの設定</returns>
	/// <param name="type">取得したいConfigのType</param>
	public bool GetConfigFlag(TYPE type) {
		return (PlayerPrefs.GetInt (this.GetConfigSaveKey (type), 0) == 1);
	}

	/// <summary>
	/// Configのフラグを反転
	/// </summary>
	/// <param name="type">反転したいPrefのType</param>
	public void ToggleConfigFlag(TYPE type) {
		int configFlag = this.GetConfigFlag (type) ? 0 : 1;
		PlayerPrefs.SetInt (this.GetConfigSaveKey(type), configFlag);
		PlayerPrefs.Save ();

		this.OnConfigValueChange (type);
	}

	/// <summary>
	/// ConfigのIntの値を返す
	/// </summary>
	/// <returns>Int or String</returns>
	/// <param name="type">Config Type</param>
	public int GetConfigIntValue(TYPE type) {
		return PlayerPrefs.GetInt (this.GetConfigSaveKey (type), 0);
	}

	/// <summary>
	/// ConfigのInt or Strが入っているときに呼ぶ
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="value">設定値.</param>
	public void SetConfigIntValue(TYPE type, int value) {
		PlayerPrefs.SetInt (this.GetConfigSaveKey (type), value);
		PlayerPrefs.Save ();
		this.OnConfigValueChange (type);
	}

	/// <summary>
	/// ConfigMenuの各設定値が変わった際に呼ばれるコールバックメソッド
	/// </summary>
	/// <param name="type">変わったConfigの種類</param>
	private void OnConfigValueChange(TYPE type) {
		switch (type) {
			case TYPE.SOUND:
				if (this.GetConfigFlag (type)) {
					AudioManager.Instance.MuteMode = true;
					AudioManager.Instance.StopBgmImmediately ();
				} else {
					AudioManager.Instance.MuteMode = false;
				}
			break;
		}
	}

	/// <summary>
	/// ConfigTypeから使用するセーブKeyを返す
	/// </summary>
	/// <returns>Configに使用するセーブデータのKey</returns>
	/// <param name="type">Config Type</param>
	private string GetConfigSaveKey(TYPE type) {
		return CONFIG_SAVE_KEY + type;
	}
}
