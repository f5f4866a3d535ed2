/*
 * Receives every UI button press as a string name and acts on it only while AppManager is in
 * NORMAL. Each name either calls another manager, opens a URL or a panel, or writes
 * AppManager.state so the change happens in AppManager's next Update. The menu panel opens and
 * closes with tweens, and a timer deactivates it after the close animation. The name and watch
 * menu entries appear only after SetAvailableMenu has stored an unlock flag for them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ボタンを押されたか判定後各マネージャへ通知
/// </summary>
public class ButtonManager : MonoBehaviour
{
	public GameObject menuPanel;
	public List<uTools.uTweenAlpha> menuPanelUTList;
	public UnityEngine.UI.Text bgmConfigButtonText;
	public GameObject nameInputPanelPrefab;
	public GameObject parentCanvas;
	public GameObject nameButton;
	public GameObject watchButton;

	/// <summary>
	/// セーブデータのkey
	/// </summary>
	private const string MENU_AVAILABLE_SAVE_KEY = "MENU_AVAILABLE_SAVE_KEY";

	/// <summary>
	/// カウントできるクラス
	/// </summary>
	private Player player;

	/// <summary>
	/// StatusManager
	/// </summary>
	private AppManager appManager;

	/// <summary>
	/// ランダムメッセージを保持する変数
	/// </summary>
	private static Dictionary<string,int> rc;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start ()
	{
		// Hides the menu at start, so the first "menu" press plays the open tween from a hidden
		// panel.
		appManager = GameObject.FindObjectOfType<AppManager> ();
		UpdateBgmConfigButtonText ();
		this.menuPanel.SetActive (false);
	}

	/// <summary>
	/// ボタン入力時
	/// </summary>
	public void OnButtonInput (string buttonName)
	{
		// While any dialog, screenshot or reset is in progress, all buttons are ignored.
		if (appManager.state != AppManager.STATE.NORMAL) {
			return;
		}

		switch(buttonName) {
		case "walk":
			GameObject.FindObjectOfType<WalkManager> ().OnWalkButtonClick ();
			break;
		case "collection":
			GameObject.FindObjectOfType<ItemManager> ().ShowItemMenuPanel ();
			break;
		case "shop":
		case "point":
			GameObject.FindObjectOfType<ShopManager> ().ShowMenuPanel ();
			break;
		case "picture":
			this.CloseMenuPanel ();
			// Waits for the close animation, using the first tween's duration, before requesting
			// the screenshot, so the menu isn't in the picture.
			InstantTimer.Instance.Wait (this.menuPanelUTList [0].duration, () => {
				this.appManager.state = AppManager.STATE.PICTURE;
			});
			break;
		case "food":
			GameObject.FindObjectOfType<FoodManager> ().PostFood ();
			break;
		case "option":
			break;
		case "reset":
			// 確認ダイアログ
			Dialog.ShowSelectDialog ("現在の柴犬とお別れして\n新しい柴犬を育てます。\n本当によろしいですか？\n\n（ポイント・コレクション・ショップで購入したものは残ります）", (bool result) => {
				if (result) {
					// Only requests the reset; AppManager carries it out on its next frame.
					this.appManager.state = AppManager.STATE.RESET;
				}
			});
			break;
		case "name":
			this.CloseMenuPanel ();
			// ダイアログを表示
			var panel = UnityEngine.Object.Instantiate (this.nameInputPanelPrefab);
			// Passing false keeps the prefab's local layout under the canvas instead of its world
			// position.
			panel.transform.SetParent (this.parentCanvas.transform, false);
			break;
		case "watch":
			GoogleAnalytics.Send("/Menu/" + buttonName);
			this.CloseMenuPanel ();
			this.appManager.SetWatchMode (true);
			break;
		case "watch_end":
			// SetWatchMode doesn't change AppManager.state, so this button still passes the NORMAL
			// check.
			this.appManager.SetWatchMode (false);
			break;
		case "menu":
			this.menuPanel.SetActive (true);
			// Updates which entries are visible before the open animation plays.
			this.UpdateMenuButtonState ();
			foreach (var v in this.menuPanelUTList) {
				v.Play (uTools.PlayDirection.Forward);
			}
			break;
		case "menu_close":
			this.CloseMenuPanel ();
			FindObjectOfType<AdManager>().ShowInst (2);
			break;
		case "other_apps":
			GoogleAnalytics.Send ("/Menu/" + buttonName);
			Application.OpenURL ("http://myappnotice.example/redirect_otherapps?appid=shibainu&osname=android&version=2.6");
			break;
		case "policy":
			Application.OpenURL (Define.POLICY_URL);
			break;
		case "bgm":
			// Moves to the next unlocked track, plays it and then refreshes the label, in that
			// order, so the label matches what is playing.
			FindObjectOfType<BgmManager> ().ProgressCurrentBgmId ();
			FindObjectOfType<BgmManager> ().PlayCurrentBgm ();
			this.UpdateBgmConfigButtonText ();
			break;
		case "review":
			Application.OpenURL (Define.AN_STORE_URL);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// メニューパネルを閉じる演出を行う
	/// </summary>
	private void CloseMenuPanel() {
		foreach (var v in this.menuPanelUTList) {
			v.Play (uTools.PlayDirection.Reverse);
		}
		// All tweens are assumed to last as long as the first one; the panel is deactivated only
		// after that time.
		InstantTimer.Instance.Wait (this.menuPanelUTList [0].duration, () => {
			this.menuPanel.SetActive (false);
		});
	}

	/// <summary>
	/// BGMパターン設定ボタンの表示を更新する
	/// </summary>
	private void UpdateBgmConfigButtonText() {
		var currentBgm = FindObjectOfType<BgmManager>().GetCurrentBgmName();
		this.bgmConfigButtonText.text = "BGM:" + currentBgm;
	}

	private void UpdateMenuButtonState() {
		// Both entries stay hidden until their unlock flag is 1.
		this.nameButton.SetActive (this.IsAvailableMenu ("menu_name"));
		this.watchButton.SetActive (this.IsAvailableMenu ("menu_watch"));
	}

	/// <summary>
	/// メニュー項目が利用可能かどうかを返す
	/// </summary>
	/// <returns><c>true</c>利用可能<c>false</c>利用不可能</returns>
	/// <param name="menu">Menu名</param>
	private bool IsAvailableMenu(string menu) {
		return PlayerPrefs.GetInt(this.GetAvailableMenuSaveKey(menu), 0) == 1;
	}

	public void SetAvailableMenu(string menu) {
		PlayerPrefs.SetInt (this.GetAvailableMenuSaveKey (menu), 1);
		PlayerPrefs.Save ();
	}

	private string GetAvailableMenuSaveKey(string menu) {
		// For example, "menu_name" gives "MENU_AVAILABLE_SAVE_KEY_menu_name".
		return MENU_AVAILABLE_SAVE_KEY + "_" + menu;
	}
}
