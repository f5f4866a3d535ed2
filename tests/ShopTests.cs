/*
 * Drives the shop through simulated clicks and taps on a freshly started game, then checks the
 * screen text, money, sound log, ad log and debug log. OpenShop resets and funds the game before
 * opening the panel. Shop cuts the panel's lines out of the whole screen text. Buy runs the full
 * confirm sequence. Things snapshots every unlockable thing, so a purchase can be compared with
 * the state before it. Every test resets saved data through NewGame, either directly or through
 * OpenShop.
 */
using System.Collections.Generic;
using System.Linq;
using NendUnityPlugin.AD.Native;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Order matters: NewGame wipes saved data, so the points are added after it, and launch
	/// dialogs are closed first so that the shop button is the next thing pressed.
	/// </summary>
	static void OpenShop(decimal points)
	{
		TestGame.NewGame();
		TestGame.CloseDialogs();
		GameMoney.Add(points);
		Host.Click("shop");
	}

	/// <summary>The shop panel as shown: title, points, rows (name, price or 購入済み).</summary>
	static string Shop()
	{
		// Keeps the lines from the shop title line up to the first line that begins with the dog
		// panel or a section marker such as the dialogs section, without including that line; if
		// the title is absent the result is empty.
		return string.Join("\n", TestGame.Screen().Split('\n').SkipWhile(l => l != "  ショップ")
			.TakeWhile(l => !l.StartsWith("  (dog") && !l.StartsWith("---")));
	}

	/// <summary>
	/// The two OK presses answer the confirm dialog and the completion dialog, in that order, and ×
	/// closes the panel so that the next step starts from home.
	/// </summary>
	static void Buy(string row)
	{
		Host.Click("shop");
		Host.Click(row);
		Host.Click("OK");
		Host.Click("OK");
		Host.Click("×");
	}

	/// <summary>
	/// The dog's world position is projected to screen coordinates by the main camera before
	/// tapping; an empty string means the bubble stayed hidden, which is how the tests see that no
	/// trick is known.
	/// </summary>
	static string TapDog()
	{
		Player player = TestGame.Find<Player>();
		Vector3 p = Camera.main.WorldToScreenPoint(player.transform.position);
		Host.Tap(p.x, p.y);
		return player.fukidashiImageObj.activeSelf ? player.fukidashiText.text : "";
	}

	/// <summary>Where the player finds each thing the shop sells.</summary>
	static Dictionary<string, string> Things()
	{
		var t = new Dictionary<string, string>();
		Host.Click("menu");
		string menu = TestGame.Screen();
		t["menu_name"] = menu.Contains("[名前変更]").ToString();
		t["menu_watch"] = menu.Contains("[鑑賞モード]").ToString();
		var bgms = new List<string>();
		// Presses the BGM button until the cycle returns to the default track, recording each
		// label, with a cap of five presses so a missing track cannot loop forever; e.g. a new
		// game gives OFF then the default, and the setting ends on the default for the next
		// snapshot.
		do {
			Host.Click("bgm");
			bgms.Add(TestGame.Find<ButtonManager>().bgmConfigButtonText.text);
		} while (bgms.Count < 5 && bgms.Last() != "BGM:のんびり柴日和");
		t["bgm"] = string.Join(">", bgms);
		Host.Click("menu_close");
		Host.Click("walk");
		// Takes the route buttons from the dialogs part of the screen, dropping the close button
		// and disabled rows so locked routes don't count; on a new game only [公園] is left.
		t["walk"] = string.Join(",", TestGame.Screen().Split("--- dialogs")[1].Split('\n')
			.Where(l => l.StartsWith("  [") && !l.Contains("×") && !l.Contains("disabled")).Select(l => l.Trim()));
		Host.Click("×");
		t["trick"] = TapDog();
		// The find percentage as text: 30 on a new game, 40 after the 発見確率 purchase.
		t["itemPer"] = TestGame.Find<ItemManager>().GetItemFindPer().ToString();
		return t;
	}

	[Fact]
	public void J9_ShopListsPricesAndABuySpendsUnlocksAndClosesWithAnInterstitial()
	{
		OpenShop(1000);
		string shop = Shop();
		Assert.Contains("  1000pt", shop);
		// Every shop master row must appear with its category title in a size tag and its price on
		// the next line, so the panel lists the whole table.
		foreach (ShopMaster m in ShopMasterManager.Instance.GetAll())
			Assert.Contains("[<size=25>" + m.categoryTitle + "</size> / " + m.name + "]\n  [" + m.price + "pt]", shop);

		Host.Click("お手");
		Assert.Contains("100ptで / 【芸・お手】 / を購入しますか？", TestGame.Screen());
		Host.Click("OK");
		Assert.Equal(900m, GameMoney.Get());
		Assert.Contains("se buy pitch 1.00 volume 1.00", AudioSource.Log);
		shop = TestGame.Screen();
		Assert.Contains("【芸・お手】を / 購入しました！", shop);
		Assert.Contains("お手] (disabled)\n  [購入済み] (disabled)", shop);
		Assert.Contains("  900pt", Shop());

		Host.Click("OK");
		// The ad log is cleared just before closing, so the assertion sees only the interstitial
		// caused by closing the shop.
		AdNetwork.Shown.Clear();
		Host.Click("×");
		Assert.Equal(new[] { "interstitial 2" }, AdNetwork.Shown);
		Assert.Equal("（お手）", TapDog());
		Assert.Equal(0, Debug.ErrorCount);
	}

	[Fact]
	public void J9_ShortPointsCancelOrPointsGoneLeaveEverythingAsItWas()
	{
		// 99 points is one short of the 100pt trick.
		OpenShop(99);
		string shop = Shop();
		Host.Click("お手");
		Assert.Contains("ポイントが足りません", TestGame.Screen());
		Host.Click("OK");

		// The balance now reaches exactly 100 and a cancel is tried; then it drops back to 99
		// while the confirm is open, so the OK must be refused when it is pressed, not only when
		// the dialog opened.
		GameMoney.Add(1);
		Host.Click("お手");
		Host.Click("キャンセル");

		Host.Click("お手");
		GameMoney.Use(1); // spent while the confirm is open
		Host.Click("OK");

		// None of the three attempts changed the panel, left a dialog open, charged money, played
		// the buy sound, logged a purchase request or taught the trick.
		Assert.Equal(shop, Shop());
		Assert.DoesNotContain("--- dialogs", TestGame.Screen());
		Assert.Equal(99m, GameMoney.Get());
		Assert.DoesNotContain(AudioSource.Log, l => l.StartsWith("se buy"));
		Assert.False(TestGame.Logged("/Shop/Purchase/"));
		Host.Click("×");
		Assert.Equal("", TapDog());

		// the exact balance is enough
		GameMoney.Add(1);
		// Buying at exactly 100 leaves 0 and logs the purchase path ending in 5.
		Buy("お手");
		Assert.Equal(0m, GameMoney.Get());
		Assert.True(TestGame.Logged("/Shop/Purchase/5"));
	}

	[Fact]
	public void J9_BoughtRowCannotBePressedAgainEvenAfterRelaunch()
	{
		OpenShop(1000);
		Host.Click("お手");
		Host.Click("OK");
		Host.Click("OK");
		// Host.Click returns false for a row that can't be pressed, so the bought row rejects a
		// second purchase.
		Assert.False(Host.Click("お手"));

		// Relaunch keeps saved data, so the bought state here comes from storage; the shop is
		// reopened through the point button.
		TestGame.Relaunch();
		TestGame.CloseDialogs();
		Host.Click("point");
		Assert.Contains("お手] (disabled)\n  [購入済み] (disabled)", Shop());
		Assert.False(Host.Click("お手"));
		Assert.Equal(900m, GameMoney.Get());
	}

	[Fact]
	public void J9_EachPurchaseTypeUnlocksOnlyItsOwnThing()
	{
		TestGame.NewGame();
		TestGame.CloseDialogs();
		GameMoney.Add(10000);
		// Baseline for a new game: no menu entries, one route, no trick and a 30 percent find
		// chance.
		var before = Things();
		Assert.Equal(new Dictionary<string, string> { ["menu_name"] = "False", ["menu_watch"] = "False",
			["bgm"] = "BGM:OFF>BGM:のんびり柴日和", ["walk"] = "[公園]", ["trick"] = "", ["itemPer"] = "30" }, before);
		var buys = new[] {
			("おさんぽマーチ", "bgm", "BGM:おさんぽマーチ>BGM:OFF>BGM:のんびり柴日和"),
			("河原", "walk", "[公園],[河原]"),
			("お手", "trick", "（お手）"),
			("発見確率", "itemPer", "40"),
			("名前変更", "menu_name", "True"),
			("鑑賞モード", "menu_watch", "True") };
		// Each purchase is checked against the previous snapshot: only its own key may change to
		// the listed value. The row and key are put into both strings, so a failure names them.
		foreach (var (row, thing, value) in buys)
		{
			Buy(row);
			var after = Things();
			foreach (string k in before.Keys)
				Assert.Equal(row + ":" + k + "=" + (k == thing ? value : before[k]), row + ":" + k + "=" + after[k]);
			before = after;
		}
		// Prices in purchase order add to 3500, leaving 6500.
		Assert.Equal(10000m - 300 - 500 - 100 - 800 - 300 - 1500, GameMoney.Get());
	}

	[Fact]
	public void J10_VideoRowGivesTheForcedFirstRewardThroughTheRollingDialog()
	{
		OpenShop(0);
		Assert.Contains("[<size=25>★動画を見てポイントゲット！</size> / 15〜1000pt獲得]\n  [再生]", Shop());
		Host.Click("再生");
		// The first video pays 500 at once, even though the dialog is still rolling.
		Assert.Equal(500m, GameMoney.Get());
		VideoRewardResultDialog dialog = TestGame.Find<VideoRewardResultDialog>();
		var rolled = new HashSet<string>();
		// Samples the result text every 0.1 s for 1.5 s; more than three distinct values shows
		// that the number rolls, and the close button stays hidden meanwhile.
		for (int i = 0; i < 15; i++) { rolled.Add(dialog.resultText.text); EngineHost.Run(0.1f); }
		Assert.True(rolled.Count > 3);
		Assert.False(dialog.closeButton.activeSelf);
		EngineHost.Run(5f);
		Assert.Equal("500", dialog.resultText.text);
		Assert.Contains("se point pitch 1.00 volume 1.00", AudioSource.Log);
		// The shop's points line still shows 0 until the dialog is closed, then 500.
		Assert.Contains("  0pt", Shop());
		Assert.True(Host.Click("閉じる"), TestGame.Screen());
		Assert.Contains("  500pt", Shop());
		Assert.Equal(0, Debug.ErrorCount);

		// a table of one row: the roll shows that row and ends
		VideoRewardPointMasterManager.Instance.GetAll().RemoveRange(1, 6);
		Assert.True(System.Threading.Tasks.Task.Run(() => { Host.Click("再生"); EngineHost.Run(8f); }).Wait(30000), "the roll never ends");
		Assert.Equal("15", TestGame.Find<VideoRewardResultDialog>().resultText.text);
	}

	[Fact]
	public void J10_FirstVideoGivesTheForcedRewardLaterOnesAWeightedPick()
	{
		VideoRewardPointMasterManager table = VideoRewardPointMasterManager.Instance;
		Random.InitState(1);
		// With seed 1 the weighted pick is not 500, so a 500 after the first video, seeded the
		// same way, can only come from the forced reward.
		Assert.NotEqual(500, table.GetRandomResult().pt); // so the forced reward can't come by chance
		OpenShop(0);
		Random.InitState(1);
		Host.Click("再生");
		Assert.Equal(500m, GameMoney.Get());
		// For seeds 1 to 3 the expected pick is drawn first, then the seed is reset so that the
		// game's own pick draws the same numbers.
		for (int seed = 1; seed <= 3; seed++)
		{
			Random.InitState(seed);
			int expected = table.GetRandomResult().pt;
			decimal before = GameMoney.Get();
			Random.InitState(seed);
			Host.Click("再生");
			Assert.Equal(expected, GameMoney.Get() - before);
		}

		Random.InitState(7);
		// Over 100000 seeded picks, each row's share must be within half a point of its weight
		// over the total weight; e.g. a weight of 10 in 100 must fall between 9.5 and 10.5
		// percent.
		var picks = Enumerable.Range(0, 100000).Select(i => table.GetRandomResult()).ToList();
		int total = table.GetAll().Sum(m => m.weight);
		foreach (VideoRewardPointMaster m in table.GetAll())
			Assert.InRange(picks.Count(p => p == m) / 100000.0, (double)m.weight / total - 0.005, (double)m.weight / total + 0.005);
	}

	[Fact]
	public void J10_VideoRowOnlyWhenAVideoIsReady()
	{
		OpenShop(0);
		Assert.Contains("再生", Shop());
		// The video stops being ready while the row is still shown, so the press must fail with a
		// message, pay nothing and remove the row.
		Advertisement.ResetForTests(); // the video went away while the list was open
		Host.Click("再生");
		Assert.Contains("動画の取得に失敗しました", TestGame.Screen());
		Host.Click("OK");
		Assert.Equal(0m, GameMoney.Get());
		Assert.DoesNotContain("再生", Shop());
		Assert.Contains("おさんぽマーチ]\n  [300pt]", Shop());
		// Makes a video ready again afterwards.
		UnityAds.Init();
	}

	/// <summary>
	/// AdScene clears the debug log, so this counts only the loads of the new scene.
	/// </summary>
	static int Loads() { return Debug.Lines.Count(l => l.Contains("[Nend] load native ad")); }

	/// <summary>The default scene built afresh, its native ad not yet loaded.</summary>
	static NendNativeAd AdScene(string title = null)
	{
		EngineHost.LoadScene("default");
		if (title != null) TestGame.Find<NendAdNative>().adTitle = title;
		// The log is cleared after the scene load, so Loads starts from zero for this scene.
		Debug.Lines.Clear();
		return TestGame.Find<NendNativeAd>();
	}

	[Fact]
	public void J21_NativeAdLoadsAfterOneSecondAndShowsItsTitleLetterByLetter()
	{
		TestGame.NewGame();
		NendNativeAd ad = AdScene();
		// Nothing has loaded at 0.9 s, and one load has happened by 1.1 s.
		EngineHost.Run(0.9f);
		Assert.Equal(0, Loads());
		Assert.False(ad.viewObj.activeSelf);
		EngineHost.Run(0.2f);
		Assert.Equal(1, Loads());
		Assert.True(ad.viewObj.activeSelf);
		var shown = new List<string>();
		// Over two seconds each shown text must be a prefix of the full title or the cut title,
		// lengths never shrink, and the reveal ends on the cut title.
		for (int i = 0; i < 20; i++) { EngineHost.Run(0.1f); shown.Add(ad.titleText.text); }
		Assert.Contains("【", shown);
		Assert.Contains("【PR】", shown);
		Assert.All(shown, s => Assert.True(s == "【PR】広告のタイト…" || "【PR】広告のタイトルがここに入ります".StartsWith(s), s));
		Assert.Equal(shown.OrderBy(s => s.Length), shown);
		Assert.Equal("【PR】広告のタイト…", shown.Last());
		Assert.Contains("  【PR】広告のタイト…", TestGame.Screen());
	}

	[Fact]
	public void J21_TitleIsCutWithEllipsisOnlyPastMaxTextNum()
	{
		TestGame.NewGame();
		// Titles up to maxTextNum (12) show whole; a 13-letter title keeps its first 10 letters
		// plus an ellipsis; an empty title stays empty.
		foreach (var (title, shown) in new[] { ("AB", "AB"), ("ABCDEFGHIJKL", "ABCDEFGHIJKL"), ("ABCDEFGHIJKLM", "ABCDEFGHIJ…"), ("", "") })
		{
			NendNativeAd ad = AdScene(title);
			EngineHost.Run(4f);
			Assert.Equal(12, ad.maxTextNum);
			Assert.Equal(shown, ad.titleText.text);
		}
	}

	[Fact]
	public void J21_TimedAdHidesAndReloadsAtMostFourTimesUntimedNever()
	{
		TestGame.NewGame();
		NendNativeAd ad = AdScene();
		EngineHost.Run(1.1f);
		Assert.Equal(1, Loads());
		// A little short of hideSec + reloadSec after the first load there is no reload, and 0.5 s
		// later there is; after 100 more seconds the count stops at four.
		EngineHost.Run(ad.hideSec + ad.reloadSec - 0.3f);
		Assert.Equal(1, Loads());
		EngineHost.Run(0.5f);
		Assert.Equal(2, Loads());
		EngineHost.Run(100f);
		Assert.Equal(4, Loads());

		ad = AdScene();
		// Set before any time passes, so the first load already runs without the hide timer and no
		// reload ever follows.
		ad.isTimerHide = false;
		EngineHost.Run(60f);
		Assert.Equal(1, Loads());
	}
}
