/*
 * Drives the in-game menu through Host clicks and checks what each button leaves behind: the BGM
 * cycle and its saved choice, the URLs opened, rename and watch mode, the screenshot share, the
 * reset, and the notifications set on quit or pause. Each test begins with Start, which empties
 * the static logs of ads, URLs and notifications, so assertions on them count only what the test
 * itself caused. Menu buttons that are normally bought are often unlocked directly with
 * SetAvailableMenu.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>A new game with the first tutorial closed and the static logs of ads, URLs and notifications emptied.</summary>
	static void Start()
	{
		TestGame.NewGame();
		TestGame.CloseDialogs();
		AdNetwork.Shown.Clear();
		Application.OpenedUrls.Clear();
		Notification.ResetAllLocalNotifications();
	}

	static string BgmLabel() { return TestGame.Find<ButtonManager>().bgmConfigButtonText.text; }

	[Fact]
	public void J13_MenuOpensStepsBgmOpensUrlsAndClosesWithInterstitial()
	{
		Start();
		Assert.True(Host.Click("menu"));
		string screen = TestGame.Screen();
		// A new game has only the default BGM, and the rename and watch buttons stay hidden until
		// bought.
		Assert.Contains("[BGM:のんびり柴日和]", screen);
		Assert.DoesNotContain("[名前変更]", screen);
		Assert.DoesNotContain("[鑑賞モード]", screen);

		Assert.True(Host.Click("bgm"));
		Assert.Equal("BGM:OFF", BgmLabel());
		Assert.Equal("stop bgm_1", AudioSource.Log.Last());

		foreach (string name in new[] { "other_apps", "policy", "review" }) Assert.True(Host.Click(name));
		Assert.Equal(new[] { "http://myappnotice.example/redirect_otherapps?appid=shibainu&osname=android&version=2.6",
			Define.POLICY_URL, "https://play.google.com/store/apps/details?id=jp.co.garverel.shibainu" }, Application.OpenedUrls);

		Assert.True(Host.Click("menu_close"));
		Assert.DoesNotContain("[閉じる]", TestGame.Screen());
		Assert.Equal(new[] { "interstitial 2" }, AdNetwork.Shown);
	}

	[Fact]
	public void J13_BgmCycleStepsThroughBoughtOnesThenOffThenBackToTheFirst()
	{
		Start();
		Host.Click("menu");
		// nothing bought: the default BGM and OFF
		Host.Click("bgm");
		Assert.Equal("BGM:OFF", BgmLabel());
		Host.Click("bgm");
		Assert.Equal("BGM:のんびり柴日和", BgmLabel());
		Assert.Equal("play bgm_1", AudioSource.Log.Last());

		// only BGM 3 bought: 2 is skipped
		TestGame.Find<BgmManager>().SetBgmIdAvailable(3);
		// From the default track the next click goes to 3, then to OFF, then back to 1, so track 2
		// is never played.
		Host.Click("bgm");
		Assert.Equal("BGM:ひなたぼっこワルツ", BgmLabel());
		Assert.Equal("play bgm_3", AudioSource.Log.Last());
		Host.Click("bgm");
		Assert.Equal("BGM:OFF", BgmLabel());
		Assert.Equal("stop bgm_3", AudioSource.Log.Last());
		Host.Click("bgm");
		Assert.Equal("BGM:のんびり柴日和", BgmLabel());
		Assert.DoesNotContain("play bgm_2", AudioSource.Log);

		// the choice is kept: OFF stays OFF on the next launch
		Host.Click("bgm"); Host.Click("bgm");
		Assert.Equal("BGM:OFF", BgmLabel());
		TestGame.Relaunch();
		Assert.Equal("BGM:OFF", BgmLabel());
		Assert.DoesNotContain(AudioSource.Log, l => l.StartsWith("play bgm"));
	}

	[Fact]
	public void J13_NameAndWatchButtonsShowOnlyOnceBought()
	{
		Start();
		Host.Click("menu");
		Assert.DoesNotContain("[名前変更]", TestGame.Screen());
		Host.Click("menu_close");

		// the rename bought in the shop with points
		GameMoney.Set(300);
		Host.Click("shop");
		Host.Click("名前変更");
		Host.Click("OK");
		TestGame.CloseDialogs();
		Host.Click("close");
		Assert.Equal(0m, GameMoney.Get());
		Host.Click("menu");
		string screen = TestGame.Screen();
		Assert.Contains("[名前変更]", screen);
		Assert.DoesNotContain("[鑑賞モード]", screen);
		Host.Click("menu_close");

		// The watch button is unlocked without a purchase and appears beside the rename button.
		TestGame.Find<ButtonManager>().SetAvailableMenu("menu_watch");
		Host.Click("menu");
		screen = TestGame.Screen();
		Assert.Contains("[名前変更]", screen);
		Assert.Contains("[鑑賞モード]", screen);
	}

	[Fact]
	public void J14_RenameSavesOnOkAndCancelKeepsTheOldName()
	{
		Start();
		TestGame.Find<ButtonManager>().SetAvailableMenu("menu_name");
		Player player = TestGame.Find<Player>();
		Host.Click("menu");
		Host.Click("name");
		Assert.Equal("柴犬", TestGame.Find<NameInputPanel>().inputField.text);
		Host.Type("ポチ");
		Host.Click("OK");
		Assert.Null(TestGame.Find<NameInputPanel>());
		Assert.Equal("ポチ", player.nameText.text);
		// OK saves the name both to the shown label and to PlayerPrefs under playerName.
		Assert.Equal("ポチ", PlayerPrefs.GetString("playerName"));

		Host.Click("menu");
		Host.Click("name");
		Host.Type("ハチ");
		Host.Click("キャンセル");
		Assert.Null(TestGame.Find<NameInputPanel>());
		Assert.Equal("ポチ", player.nameText.text);
		Assert.Equal("ポチ", player.GetPlayerName());
	}

	[Fact]
	public void J14_NameLineBreaksAreRemoved()
	{
		Start();
		TestGame.Find<ButtonManager>().SetAvailableMenu("menu_name");
		// Each pair is typed text and expected name: CR and LF are dropped from the field as
		// typed, so input of only a line break leaves an empty name, which OK still saves.
		foreach (var c in new[] { ("ポ\nチ", "ポチ"), ("ハ\r\nチ\n", "ハチ"), ("\r\n", "") })
		{
			Host.Click("menu");
			Host.Click("name");
			Host.Type(c.Item1);
			Assert.Equal(c.Item2, TestGame.Find<NameInputPanel>().inputField.text);
			Host.Click("OK");
			Assert.Equal(c.Item2, TestGame.Find<Player>().GetPlayerName());
		}
	}

	[Fact]
	public void J15_WatchHidesTheUiAndWatchEndBringsItBackWithInterstitial()
	{
		Start();
		TestGame.Find<ButtonManager>().SetAvailableMenu("menu_watch");
		Host.Click("menu");
		Assert.True(Host.Click("watch"));
		string screen = TestGame.Screen();
		Assert.Contains("[鑑賞モード終了]", screen);
		foreach (string part in new[] { "[メニュー]", "1日目", "柴犬", "【PR】" }) Assert.DoesNotContain(part, screen);
		Assert.Empty(AdNetwork.Shown);

		Assert.True(Host.Click("watch_end"));
		screen = TestGame.Screen();
		Assert.DoesNotContain("[鑑賞モード終了]", screen);
		foreach (string part in new[] { "[メニュー]", "1日目", "柴犬" }) Assert.Contains(part, screen);
		// Closing the menu shows interstitial 2, while leaving watch mode shows interstitial 1.
		Assert.Equal(new[] { "interstitial 1" }, AdNetwork.Shown);
	}

	[Fact]
	public void J16_PictureHidesUiTakesScreenshotAndSharesTextWithImage()
	{
		Start();
		AppManager app = TestGame.Find<AppManager>();
		Host.Click("menu");
		// The picture button's onClick listeners are invoked and frames are stepped one at a time,
		// at most 60, until the screenshot is logged as saved.
		GameObject.Find("picture").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		for (int i = 0; i < 60 && !TestGame.Logged("[ScreenShot] saved"); i++) EngineHost.Frame();
		Assert.True(TestGame.Logged("[ScreenShot] saved"));
		Assert.False(app.buttons.activeSelf);
		Assert.False(app.nativeAdCanvas.activeSelf);
		Assert.False(TestGame.Logged("[SocialConnector]"));

		// One second later the UI is back, the menu is closed, and the share has gone out with the
		// screenshot file as its image and an empty URL.
		EngineHost.Run(1f);
		Assert.True(app.buttons.activeSelf);
		Assert.True(app.nativeAdCanvas.activeSelf);
		Assert.False(TestGame.Find<ButtonManager>().menuPanel.activeSelf);
		Assert.StartsWith("うちの柴犬がここまで大きくなりました。\n", SocialConnector.LastText);
		Assert.True(TestGame.Logged("[SocialConnector] share url: , image: " + SocialConnector.LastImagePath));
		Assert.True(System.IO.File.Exists(SocialConnector.LastImagePath));
		Assert.Equal(AppManager.STATE.NORMAL, app.state);
	}

	[Fact]
	public void J17_ResetAsksThenStartsANewGameKeepingPointsCollectionAndPurchases()
	{
		Start();
		// A start date three days back makes the status show day 4 (4日目), so the day count is the
		// days since the start plus one.
		PlayerPrefs.SetString("GAME_START_DATE_SAVE_KEY", DateTime.Now.AddDays(-3).ToString("o"));
		PlayerPrefs.SetInt("SIZE_SAVE_KEY", 1500);
		PlayerPrefs.SetInt("hungryParam", 40);
		PlayerPrefs.SetInt("stressParam", 60);
		PlayerPrefs.SetString("playerName", "ポチ");
		PlayerPrefs.SetInt("itemHaveNum_1", 2);
		GameMoney.Set(1234);
		TestGame.Find<ShopManager>().SetShopPurchaseState(9, true);
		TestGame.Find<ButtonManager>().SetAvailableMenu("menu_name");
		TestGame.Relaunch();
		TestGame.CloseDialogs();
		string[] before = { "4日目", "1500グラム", "40%", "60%", "ポチ" };
		foreach (string part in before) Assert.Contains(part, TestGame.Screen());

		Host.Click("menu");
		Host.Click("reset");
		Assert.Contains("本当によろしいですか？", TestGame.Screen());
		Host.Click("キャンセル");
		foreach (string part in before) Assert.Contains(part, TestGame.Screen());

		Debug.Lines.Clear();
		Host.Click("reset");
		Host.Click("OK");
		Assert.True(TestGame.Logged("[Scene] load default"));
		Assert.True(TestGame.Logged("appview /Reset/"));
		string screen = TestGame.Screen();
		// The status returns to a new game's 1000 g, 70 % and 30 % and the default name, while the
		// 1234 points survive.
		foreach (string part in new[] { "1日目", "1000グラム", "70%", "30%", "柴犬", "1234pt" }) Assert.Contains(part, screen);
		Assert.Equal(2, TestGame.Find<ItemManager>().GetItemHaveNum(1));
		Assert.True(TestGame.Find<ShopManager>().GetShopPurchaseState(9));
		Host.Click("menu");
		Assert.Contains("[名前変更]", TestGame.Screen());
	}

	[Fact]
	public void J18_EscapeAsksThenRegistersNotificationsAndQuits()
	{
		Start();
		Host.Execute("key escape");
		Assert.Contains("アプリケーションを終了しますか？", TestGame.Screen());
		Host.Click("キャンセル");
		Assert.False(EngineHost.QuitRequested);
		Assert.Empty(Notification.Registered);

		Host.Execute("key escape");
		Host.Click("OK");
		Assert.True(EngineHost.QuitRequested);
		// Confirming registers the same 18 notifications that a pause registers, and then quits.
		Assert.Equal(18, Notification.Registered.Count);
		Assert.True(TestGame.Logged("[Application] Quit"));
	}

	[Fact]
	public void J18_PauseRegistersWalkHungerStressAndWeeklyNotifications()
	{
		// new game: hunger 70 % (0 in 4 days), stress 30 % (100 in 7 days)
		Start();
		EngineHost.Pause(true);
		double[] walk = { 86400, 129600 };
		// Hunger falls 70 points in 4 days (345600 s), so 3456 s per point; offsets of 20, 45, 60
		// and 65 points reach 50, 25, 10 and 5 %.
		double[] hunger = { 20 * 3456, 45 * 3456, 60 * 3456, 65 * 3456 };
		// Stress rises 70 points in 7 days (604800 s), so 6048 s per point; offsets of 20, 45 and
		// 60 points reach 50, 75 and 90 %.
		double[] stress = { 20 * 6048, 45 * 6048, 60 * 6048 };
		// Weekly reminders run from week 2 to week 10, nine in all, making 2 + 4 + 3 + 9 = 18
		// notifications with ids 0 to 17.
		double[] weekly = Enumerable.Range(2, 9).Select(w => 604800.0 * w).ToArray();
		Assert.Equal(walk.Concat(hunger).Concat(stress).Concat(weekly), Notification.Registered.Select(n => n.Seconds));
		Assert.Equal(Enumerable.Range(0, 18), Notification.Registered.Select(n => n.Id));
		Assert.Equal("柴犬が少しさんぽに行きたがっているようです。", Notification.Registered[0].Body);
		EngineHost.Pause(false);
		EngineHost.Run(1f);
		Assert.Empty(Notification.Registered);

		// thresholds already passed are left out: hunger 40 % (no 50 %), stress 60 % (no 50 %)
		PlayerPrefs.SetInt("hungryParam", 40);
		PlayerPrefs.SetInt("stressParam", 60);
		PlayerPrefs.SetString("playerName", "ポチ");
		EngineHost.Pause(true);
		// From 40 % hunger the 25, 10 and 5 % marks are 15, 30 and 35 points away; from 60 %
		// stress the 75 and 90 % marks are 15 and 30 away.
		Assert.Equal(walk.Concat(new double[] { 15 * 3456, 30 * 3456, 35 * 3456 }).Concat(new double[] { 15 * 6048, 30 * 6048 }).Concat(weekly),
			Notification.Registered.Select(n => n.Seconds));
		// Index 2 is the first hunger notification after the two walk ones, and the last weekly
		// text carries the saved player name.
		Assert.Equal("わんわん！", Notification.Registered[2].Body);
		Assert.Equal("ポチのこと、たまには思い出してください・・・", Notification.Registered.Last().Body);
		EngineHost.Pause(false);
	}

	[Fact]
	public void J24_SceneUtilitiesKeepCreateOnceAutoDestroyRemoveThemselvesAndLogAnalytics()
	{
		TestGame.NewGame();
		GoogleAnalyticsForApps.Hits.Clear();
		// a first run, seen from the start: the star is created in "first" and kept into "default"
		PlayerPrefs.DeleteAll();
		EngineHost.Reset();
		EngineHost.LoadScene("first");
		EngineHost.Run(0.5f);
		Assert.Equal("default", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("FirstBootStar(Clone)"));
		Assert.Null(GameObject.Find("BgCamera"));
		Assert.Null(GameObject.Find("DebugManager"));
		Assert.NotNull(TestGame.Find<GoogleAnalytics>());
		Assert.Contains("appview /Init/", GoogleAnalyticsForApps.Hits);
		// The star lasts between 4.9 and 5.2 seconds after first loads: it is still there after
		// 0.5 + 4.4 s and gone after 0.3 s more.
		EngineHost.Run(4.4f);
		Assert.NotNull(GameObject.Find("FirstBootStar(Clone)"));
		EngineHost.Run(0.3f);
		Assert.Null(GameObject.Find("FirstBootStar(Clone)"));

		// a later run creates nothing
		EngineHost.Reset();
		EngineHost.LoadScene("first");
		EngineHost.Run(0.5f);
		Assert.Equal("default", Application.loadedLevelName);
		Assert.Null(GameObject.Find("FirstBootStar(Clone)"));
		Assert.Contains("appview /Boot/Day1", GoogleAnalyticsForApps.Hits);
	}
}
