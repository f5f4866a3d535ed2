/*
 * Runs the app's top-level state machine. Start picks NEW on a first boot, tracked by a
 * PlayerPrefs flag, or START on later boots, and Update moves that state on once per frame to
 * refresh displays, show the startup ad, handle the back key, take screenshots and reset the game.
 * Other components drive it by writing `state`; for example, the button handler sets PICTURE or
 * RESET, and dialog or screenshot callbacks put it back to NORMAL. Pausing schedules local
 * reminders from the food and stress timings. Resuming from NORMAL goes through RESUME, which
 * refreshes the displays again.
 */
using UnityEngine;

public class AppManager : MonoBehaviour {

	public enum STATE
	{
		NONE,
		NEW,
		NEW_WAITING,
		START,
		RESUME,
		NORMAL,
		WAITING,
		CANT_UPDATE_WAITING,
		PICTURE,
		RESET,
		WALK,
	}

	public STATE state {
		get;
		set;
	}

	/// <summary>
	/// 各種情報表示を行うCanvas
	/// </summary>
	public GameObject nativeAdCanvas;
	/// <summary>
	/// ボタンのCanvasのルートとなっているオブジェクト
	/// </summary>
	public GameObject buttons;
	/// <summary>
	/// テキストのCanvasのルートとなっているオブジェクト
	/// </summary>
	public GameObject texts;
	/// <summary>
	/// 散歩モード終了ボタンのCanvasのルートとなっているオブジェクト
	/// </summary>
	public GameObject watchEndButton;
	/// <summary>
	/// ゲーム開始から何日経ったか
	/// </summary>
	public UnityEngine.UI.Text dayText;
	private GrowManager growManager;
	private StressManager stressManager;
	private FoodManager foodManager;
	private Player playerClass;
	private AdManager adManager;
	private float AD_SHOW_INTERVAL_SEC = 60f;
	/// <summary>
	/// 各マネージャ共通セーブデータ
	/// </summary>
	private string firstBootFlagSaveKey = "firstBootFlag";
	private float updateIntervalCount;
	/// <summary>
	/// ゲームをプレイした日付のkey
	/// </summary>
	private const string GAME_START_DATE_SAVE_KEY = "GAME_START_DATE_SAVE_KEY";

	private bool isWatchMode;

	/// <summary>
	/// Looks up the scene's managers before any Start runs, so Start and the first Update can use
	/// them.
	/// </summary>
	void Awake() {
		// Androidでfpsを60にして動作を滑らかにするために必要
		QualitySettings.vSyncCount = 0;
		// vSyncCount must be 0, or targetFrameRate is ignored.
		Application.targetFrameRate = 60;

		this.growManager = GameObject.FindObjectOfType<GrowManager> ();
		this.stressManager = GameObject.FindObjectOfType<StressManager> ();
		this.foodManager = GameObject.FindObjectOfType<FoodManager> ();
		this.playerClass = GameObject.FindObjectOfType<Player> ();
		this.adManager = GameObject.FindObjectOfType<AdManager> ();
	}

	void Start ()
	{
		// GetInt returns 0 for a missing key, so a fresh install counts as a first boot.
		if (PlayerPrefs.GetInt (this.firstBootFlagSaveKey) != 1) {
			PlayerPrefs.SetInt (this.firstBootFlagSaveKey, 1);
			this.InitNewGame ();
			// Runs after InitNewGame, so the texts and player scale show the freshly reset values.
			this.UpdateTextsAndPlayerScale ();
			this.ShowNewDialog ();
			// ShowNewDialog sets NORMAL, but this line overrides it, so the first frame still
			// passes through the NEW case.
			this.state = AppManager.STATE.NEW;
			GoogleAnalytics.Send ("/Init/");
		} else {
			this.state = STATE.START;
			// GetDay counts from 1, so a player who started today is reported as Day1.
			GoogleAnalytics.Send("/Boot/Day" + GetDay());

		}
		// BGMを再生
		FindObjectOfType<BgmManager>().PlayCurrentBgm();
	}

	void Update ()
	{
		// 通常モード以外で間部マイナスになるのを防ぐ
		if (this.state != AppManager.STATE.NORMAL) {
			// Keeps the counter at 0 in every state except NORMAL.
			this.updateIntervalCount = 0;
		}

		switch (this.state) {
		// Waits one frame and then goes to NORMAL, skipping the START refresh that Start already
		// did directly.
		case AppManager.STATE.NEW:
			// 最初に１フレーム開ける
			this.state = AppManager.STATE.NORMAL;
			break;
		// START (launch) and RESUME (return from pause) share the same refresh path; only START
		// checks the server notice and may show the dialog ad.
		case AppManager.STATE.START:
		case AppManager.STATE.RESUME:
			// オープニングの時に全ての通知を消す
			Notification.ResetAllLocalNotifications ();

			this.growManager.SetPlayerScaleAndDispDialog ();

			if (this.state == AppManager.STATE.START) {
				// アプリケーション起動時だけダイアログ広告を表示
				ServerNotice.Instance.CheckServerNotice((result) => {
					// The dialog ad is shown only when the notice check reports false.
					if (!result) {
						adManager.ShowDialogAd(100);
					}
				});
			}

			this.UpdateTextsAndPlayerScale ();
			// 通常状態へ
			this.state = AppManager.STATE.NORMAL;
			break;
			
		case AppManager.STATE.NORMAL:
			// アプリケーション終了ナビゲーション
			if (Input.GetKey (KeyCode.Escape)) {				
				// Moving to WAITING before opening the dialog makes sure a held Escape key opens
				// only one dialog; the callback returns to NORMAL.
				this.state = AppManager.STATE.WAITING;
				Dialog.ShowSelectDialog ("アプリケーションを終了しますか？" , (result) => {
					this.state = AppManager.STATE.NORMAL;
					// はいがおされた
					if (result) {
						// Reminders are registered right before quitting, just as they are on
						// pause.
						_registerLocalNotifications ();
						Application.Quit ();
					}
				});
			}
			break;
			
		case AppManager.STATE.PICTURE:
			// WAITING keeps this case from running again each frame; the screenshot callback
			// returns the state to NORMAL.
			this.state = AppManager.STATE.WAITING;
			_takePicture ();
			break;
			
		case AppManager.STATE.RESET:
			// Clearing the first-boot flag makes Start in the reloaded scene take the first-boot
			// path and show the tutorial again.
			PlayerPrefs.SetInt (this.firstBootFlagSaveKey, 0);
			this.InitNewGame ();
			// CANT_UPDATE_WAITING does nothing per frame until the scene reload replaces this
			// object.
			this.state = AppManager.STATE.CANT_UPDATE_WAITING;
			GoogleAnalytics.Send ("/Reset/");
			Application.LoadLevel (Application.loadedLevel);
			break;
		case AppManager.STATE.WAITING:
			break;
		case AppManager.STATE.CANT_UPDATE_WAITING:
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// ゲームの状態がリセットされる
	/// </summary>
	private void InitNewGame() {
		// セーブをリセット
		TimeManager.updateLastSaveDate (GAME_START_DATE_SAVE_KEY);
		// Resetting the start date restarts GetDay at 1. Each manager then clears its own saved
		// state, and the player name goes back to the default.
		this.growManager.Initialize ();
		this.stressManager.Initialize ();
		this.foodManager.Initialize ();
		FindObjectOfType<WalkManager> ().ResetLastWalkData ();
		playerClass.SetPlayerName (Define.DEFAULT_PLAYER_NAME);
	}

	/// <summary>
	/// 初回起動時のダイアログメッセージを表示
	/// </summary>
	private void ShowNewDialog() {
		TutorialManager.Show("init");
		// Start overwrites this with NEW right after the call.
		this.state = STATE.NORMAL;
	}

	/// <summary>
	/// 各種表示を最新状態へ更新と、プレイヤーの大きさを適用
	/// </summary>
	private void UpdateTextsAndPlayerScale() {
		this.UpdateDayText ();
		this.stressManager.updateStressText ();
		this.foodManager.updateFoodText ();
		this.growManager.UpdateSizeText ();
		this.growManager.UpdatePlayerScale ();
	}

	/// <summary>
	/// ゲームをプレイした日数の表示を更新
	/// </summary>
	private void UpdateDayText() {
		this.dayText.text = this.GetDay() + "日目";
	}

	/// <summary>
	/// ゲーム開始から何日たっているかを返す
	/// </summary>
	/// <returns>The day.</returns>
	private int GetDay() {
		// Seconds since the saved start date.
		double passedSec = TimeManager.getPassedSecFromLastSaveDate (GAME_START_DATE_SAVE_KEY);
		// Whole days plus one. For example, 90000 s / 86400 = 1.04, which truncates to 1, giving
		// day 2.
		return (int)(passedSec / (60f * 60f * 24f)) + 1;
	}

	/// <summary>
	/// レビュー依頼
	/// </summary>
	public bool ShowReviewDialog() {
		// Returns true only when the dialog was actually shown.
		string reviewFlagName = "reviewFlag";

		// すでにレビューダイアログを出したことがある場合はリターン
		if (PlayerPrefs.GetInt(reviewFlagName) != 0) {
			return false;
		}
		// ゲーム開始後一週間経ってない時はリターン
		if (GetDay () < 7) {
			return false;
		}
		// 確率で表示する
		if (UnityEngine.Random.Range (0, 2) != 0) {
			return false;
		}

		Dialog.ShowSelectDialog("遊んでくれてありがとうございます！", "もしこのアプリを気に入ったら、レビューを書いて応援していただけませんか？\n1分で終わります！", "応援する", "断る", (result) => {
			// The flag is set for either answer, so the request appears at most once.
			PlayerPrefs.SetInt(reviewFlagName, 1);
			if (result) {
				Application.OpenURL(Define.AN_STORE_URL);
				GoogleAnalytics.Send("/Review/Yes");
			} else {
				GoogleAnalytics.Send("/Review/No");
			}

		});

		return true;
	}



	/// <summary>
	/// アプリの停止再開状態管理
	/// </summary>
	/// <param name="pauseStatus">停止状態を示すFlag</param>
	void OnApplicationPause (bool pauseStatus)
	{
		// 通知を作成
		Debug.Log ("OnApplicationPause:" + pauseStatus);
		// true means the app is going to the background.
		if (pauseStatus == true) {
			// アプリケーション停止
			this._registerLocalNotifications ();
		} else {
			// アプリケーション再開
			if (this.state == STATE.NORMAL) {
				// Only NORMAL is switched, so a resume during a dialog or screenshot doesn't break
				// that flow.
				this.state = STATE.RESUME;
			}
		}
	}

	/// <summary>
	/// スクリーンショットを撮る
	/// </summary>
	private void _takePicture ()
	{
		// The buttons and ad canvas are hidden so they don't appear in the screenshot; the
		// callback shows them again.
		this.buttons.SetActive (false);
		this.nativeAdCanvas.SetActive (false);
		ScreenShot.Instance.Take ((string imagePath) => {
			this.buttons.SetActive (true);
			this.nativeAdCanvas.SetActive (true);
			string name = GameObject.FindObjectOfType<Player>().GetPlayerName();
			string shareText = "うちの[p1]がここまで大きくなりました。\n[iPhone] https://itunes.apple.com/jp/app/id1116467838\n[Android] https://play.google.com/store/apps/details?id=jp.co.garverel.shibainu";
			// Replaces the placeholder with the current player name.
			shareText = shareText.Replace("[p1]", name);
			SocialConnector.Share (shareText, string.Empty, imagePath);
			this.state = STATE.NORMAL;
		});
	}

	/// <summary>
	/// ローカル通知を登録
	/// </summary>
	private void _registerLocalNotifications ()
	{
		string playerName = this.playerClass.GetPlayerName();

		// Clears the earlier schedule first, so repeated pauses don't stack copies; ids restart at
		// 0.
		Notification.ResetAllLocalNotifications ();

		int notificationId = 0;
		double sec = 0;
		string body = string.Empty;

		// さんぽ通知

		sec = 86400;
		// Walk reminders are fixed at 86400 s (one day) and then 129600 s (a day and a half) after
		// pausing.
		body = playerName + "が少しさんぽに行きたがっているようです。";
		Notification.RegisterLocalNotification (notificationId++, sec, body);

		sec = 129600;
		body = "わん！";
		Notification.RegisterLocalNotification (notificationId++, sec, body);

		// エサ通知

		sec = foodManager.getHungryNoticeSeconds (50);
		// Only a positive delay is scheduled; zero or less skips this reminder.
		if (sec > 0) {
			body = playerName + "がエサを欲しがっています。";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		sec = foodManager.getHungryNoticeSeconds (25);
		if (sec > 0) {
			body = "わんわん！";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		sec = foodManager.getHungryNoticeSeconds (10);
		if (sec > 0) {
			body = "急いでエサをあげてください！　" + playerName + "は腹ペコです！";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		sec = foodManager.getHungryNoticeSeconds (5);
		if (sec > 0) {
			body = "くうん・・・";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		// ストレス増加通知（50超えたら通知）

		sec = stressManager.getStressNoticeSeconds (50);
		if (sec > 0) {
			body = playerName + "がさんぽに行きたがっています。";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		sec = stressManager.getStressNoticeSeconds (75);
		if (sec > 0) {
			body = "がるる・・・";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		sec = stressManager.getStressNoticeSeconds (90);
		if (sec > 0) {
			body = "急いでさんぽに連れて行ってげてください！　" + playerName + "が寂しがっています！";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}

		// Nine reminders, one per week from the 2nd to the 10th week (604800 s is a week). For
		// example, index 2 gives 1209600 s.
		for (var index = 2; index <= 10; ++index) {
			sec = 604800 * index;
			body = playerName + "のこと、たまには思い出してください・・・";
			Notification.RegisterLocalNotification (notificationId++, sec, body);
		}
	}

	/// <summary>
	/// 散歩モードの表示/非表示を切り替える
	/// </summary>
	public void SetWatchMode(bool flag) {
		// Watch mode hides the text, button and ad canvases and shows only the end button; turning
		// it off does the reverse.
		this.texts.gameObject.SetActive (!flag);
		this.buttons.gameObject.SetActive (!flag);
		this.nativeAdCanvas.gameObject.SetActive (!flag);
		this.watchEndButton.gameObject.SetActive (flag);
		this.isWatchMode = flag;
		this.updateIntervalCount = 0f;
		// 散歩終了時は動画広告を表示
		if (!flag) {
			// The interstitial is shown only when leaving watch mode.
			this.adManager.ShowInst (1);
		}
	}
}
