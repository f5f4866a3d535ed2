/*
 * Plays walks, the wait between them, the offers during and after a walk, and the item collection,
 * all through simulated clicks on a fresh game. It checks screen text, saved values, money, sound,
 * ad and debug logs. Home resets the game and then writes saved ints, so a test can start from
 * chosen found items, find chance, unlocked routes or tutorial flags. Deleting the last walk time
 * lets the next Walk start without the wait. Seeds are set before random loops, whose counts are
 * checked against ranges.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class WalkTests
{
	/// <summary>
	/// Saved key for the time of the last walk, and part of the text of the offer to keep walking.
	/// </summary>
	const string LastWalk = "LAST_WALK_DATE_SAVE_KEY", Offer = "続けたがっている";

	/// <summary>A new game, first tutorial closed, ad and URL logs emptied, then the given ints saved.</summary>
	static void Home(params object[] prefs)
	{
		TestGame.NewGame();
		TestGame.CloseDialogs();
		AdNetwork.Shown.Clear();
		Application.OpenedUrls.Clear();
		// Written after NewGame's wipe, so the given values survive.
		Set(prefs);
	}

	/// <summary>
	/// Takes key and value pairs in turn; the count must be even and each value a boxed int, or the
	/// indexing or the cast throws.
	/// </summary>
	static void Set(params object[] kv) { for (int i = 0; i < kv.Length; i += 2) PlayerPrefs.SetInt((string)kv[i], (int)kv[i + 1]); }

	/// <summary>The walk button, a route, the fades and the dog's runs up to the first dialog.</summary>
	static void Walk(string route = "公園")
	{
		Assert.True(Host.Click("walk"));
		Assert.True(Host.Click(route));
		Host.Execute("wait 10");
	}

	static string S() { return TestGame.Screen(); }
	static string LastFindPer() { return Debug.Lines.Last(l => l.Contains("itemFindPer:")); }
	/// <summary>
	/// The current time minus sec seconds, in round-trip format; e.g. Ago(43201) is 12 hours and
	/// one second ago.
	/// </summary>
	static string Ago(double sec) { return DateTime.Now.AddSeconds(-sec).ToString("o", CultureInfo.InvariantCulture); }
	static ItemManager Items() { return TestGame.Find<ItemManager>(); }

	/// <summary>A panel's rows as main|sub|rarity|NEW|disabled.</summary>
	static string[] Rows(ScrollMenuPanel panel)
	{
		// Rarity shows only while its text object is active, NEW only while the badge is active,
		// and disabled when the button isn't interactable; a locked row reads ？？？？？||||disabled.
		return panel.GetMenuItemObjList().Select(o => o.GetComponent<ScrollItemContainer>()).Select(c => c.mainText.text + "|" + c.subText.text + "|"
			+ (c.rarityText.gameObject.activeSelf ? c.rarityText.text : "") + "|" + (c.newImageObj.activeSelf ? "NEW" : "") + "|" + (c.button.interactable ? "" : "disabled")).ToArray();
	}

	[Fact]
	public void J7_WalkFindsItemPaysPointsEndsWithShopTutorialThenWaitsOrVideoClearsWait()
	{
		Home();
		Assert.True(Host.Click("walk"));
		// A new game offers only the first route; the third is locked and shown as question marks.
		Assert.Contains("どこに行きますか？\n  [×]\n  [公園]\n  [？？？？？] (disabled)", S());
		Assert.True(Host.Click("公園"));
		Host.Execute("wait 10");
		WalkManager walk = TestGame.Find<WalkManager>();
		Assert.Equal("walk_1", walk.walkBgSpriteRenderer.sprite.name);
		// walk_1 is route 1's background, and the home UI is hidden during the walk.
		Assert.True(walk.walkBgSpriteRenderer.gameObject.activeSelf && !walk.uiCanvas.activeSelf);
		Assert.True(TestGame.Logged("[CameraFade] fade to (0,0,0,1) in 0.5"));
		Assert.Contains("play walk", AudioSource.Log);
		Assert.Equal(0, TestGame.Find<StressManager>().GetStressParam());

		// Single requires exactly one route 1 item to be held once, i.e. one find.
		ItemMaster found = ItemMasterManager.Instance.GetItemListFromWalkId(1).Single(i => Items().GetItemHaveNum(i.itemId) == 1);
		Assert.Contains("おとし物を見つけたようです！\n  【" + found.name + "】 / レア度:" + new string('★', found.rarity) + " / （新発見!!）", S());
		Assert.True(Host.Click("OK"));
		Assert.Contains("新発見特別ボーナス！\n  100pt / 手に入れました！", S());
		Assert.True(Host.Click("OK"));
		// Four seconds later the offer to continue appears; going home restores the home UI and
		// BGM, then shows the shop tutorial.
		Host.Execute("wait 4");
		Assert.Contains(Offer, S());
		Assert.True(Host.Click("帰る"));
		Host.Execute("wait 1");
		Assert.True(!walk.walkBgSpriteRenderer.gameObject.activeSelf && walk.uiCanvas.activeSelf);
		Assert.Equal("play bgm_1", AudioSource.Log.Last(l => l.StartsWith("play ")));
		Assert.Contains("ストレスがなくなりましたね！", S()); // the "shop" tutorial
		TestGame.CloseDialogs();
		Assert.Equal(100m, GameMoney.Get());
		Assert.Empty(AdNetwork.Shown);

		// A walk just taken leaves 11:59 of the 12 hour wait; the seconds are matched loosely
		// because the clock keeps running.
		Assert.Matches(@"^11:59:\d\d$", walk.walkButtonRemainText.text);
		Assert.True(Host.Click("walk"));
		Assert.Contains("さんぽに行けるのは / 半日に一回だけです", S());
		// Resetting the wait from the refusal dialog leads to the route choice and hides the
		// countdown panel.
		Assert.True(Host.Click("待ち時間をリセット"));
		Assert.Contains("待ち時間が / リセットされました。", S());
		Assert.True(Host.Click("OK"));
		Assert.Contains("どこに行きますか？", S());
		Assert.False(walk.walkButtonRemainTextPanel.activeSelf);
		Assert.Equal(0, Debug.ErrorCount);
	}

	[Fact]
	public void J7_WaitTextIsHMmSsAndAWalkIsAllowedAfter12Hours()
	{
		Home();
		// Calls the private formatter directly: 3725.9 s shows as 1:02:05, so fractions are
		// dropped, and minutes and seconds take two digits while hours don't.
		MethodInfo text = typeof(WalkManager).GetMethod("GetRemainTimeDispText", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (var (sec, shown) in new[] { (3725.9, "1:02:05"), (43199.0, "11:59:59"), (59.0, "0:00:59") })
			Assert.Equal(shown, text.Invoke(TestGame.Find<WalkManager>(), new object[] { sec }));

		// 11 h 59 min ago: still waiting; without a ready video the menu offers only closing.
		PlayerPrefs.SetString(LastWalk, Ago(43140));
		// 43140 s is 60 s short of 43200, so the wait shown after the relaunch reads 0:00 or 0:01
		// minutes.
		TestGame.Relaunch();
		Advertisement.ResetForTests();
		Assert.Matches(@"^0:0[01]:\d\d$", TestGame.Find<WalkManager>().walkButtonRemainText.text);
		Assert.True(Host.Click("walk"));
		Assert.Contains("半日に一回だけです", S());
		Assert.DoesNotContain("待ち時間をリセット", S());
		Assert.True(Host.Click("close"));

		// One second past 12 hours: no countdown panel, and the route choice opens.
		PlayerPrefs.SetString(LastWalk, Ago(43201));
		TestGame.Relaunch();
		Assert.False(TestGame.Find<WalkManager>().walkButtonRemainTextPanel.activeSelf);
		Assert.True(Host.Click("walk"));
		Assert.Contains("どこに行きますか？", S());
	}

	[Fact]
	public void J7_FindChance100OnFreshRouteTenfoldForOneLegAfterContinueVideoOfferedOnce()
	{
		Home();
		Walk();
		// A route walked for the first time has a find chance of 100.
		Assert.Equal("[Log] itemFindPer:100", LastFindPer());
		TestGame.CloseDialogs();
		Host.Execute("wait 4");
		// The offer's button plays a video, and OK resumes the walk for one more leg.
		Assert.True(Host.Click("動画を見てさんぽを続ける"));
		Assert.True(Host.Click("OK"));
		Host.Execute("wait 10");
		Assert.Equal("[Log] itemFindPer:300", LastFindPer()); // one item found: 30 % x 10
		TestGame.CloseDialogs();
		Host.Execute("wait 4");
		Assert.DoesNotContain(Offer, S()); // a find, yet no second offer

		// Without the last walk time the next walk starts at once; the route is no longer fresh
		// and the boost is gone, so the chance is back to 30.
		PlayerPrefs.DeleteKey(LastWalk);
		Walk();
		Assert.Equal("[Log] itemFindPer:30", LastFindPer());
	}

	[Fact]
	public void J7_PointsAre100ForNew30ForAgainAnd10WithoutAnItem()
	{
		Home();
		Advertisement.ResetForTests(); // no continue offers
		Walk();
		TestGame.CloseDialogs();
		Assert.Equal(100m, GameMoney.Get());

		// All four of route 1's items are already held, and chance 100 makes a find certain, so it
		// is a repeat: count 2, 30pt.
		Set("itemHaveNum_1", 1, "itemHaveNum_2", 1, "itemHaveNum_3", 1, "itemHaveNum_4", 1, "ITEM_FIND_PER_SAVE_KEY", 100);
		PlayerPrefs.DeleteKey(LastWalk);
		Walk();
		Assert.Contains("（所持数:2）", S());
		Assert.True(Host.Click("OK"));
		Assert.Contains("おとし物発見ボーナス！\n  30pt", S());
		TestGame.CloseDialogs();
		Assert.Equal(130m, GameMoney.Get());

		// Chance 0 means no find: the walk ends with the end dialog and a 10pt bonus, so 100 + 30
		// + 10 = 140.
		Set("ITEM_FIND_PER_SAVE_KEY", 0);
		PlayerPrefs.DeleteKey(LastWalk);
		Walk();
		Assert.True(S().Contains("さんぽ終了！") && Host.Click("OK"));
		Assert.Contains("さんぽボーナス！\n  10pt", S());
		TestGame.CloseDialogs();
		Assert.Equal(140m, GameMoney.Get());
	}

	[Fact]
	public void J7_ContinueOfferNeedsAReadyVideoAndComesAfterAQuarterOfLegsWithoutFind()
	{
		// The shop tutorial flag is set, so the walk's end goes to the ad; without a ready video
		// there is no offer even after a find.
		Home("ITEM_FIND_PER_SAVE_KEY", 100, "itemHaveNum_1", 1, "TUTORIAL_FLAG_SAVE_KEY_shop", 1);
		Advertisement.ResetForTests();
		Walk();
		TestGame.CloseDialogs();
		Host.Execute("wait 4");
		Assert.DoesNotContain(Offer, S());
		Assert.Contains("interstitial 1", AdNetwork.Shown);

		// With a video ready and chance 0, no leg finds anything. Seed 3 fixes the draws; 帰る can
		// be pressed only while the offer is up, so offers counts the walks that got one.
		UnityAds.Init();
		Set("ITEM_FIND_PER_SAVE_KEY", 0);
		UnityEngine.Random.InitState(3);
		int offers = 0;
		for (int i = 0; i < 40; i++)
		{
			PlayerPrefs.DeleteKey(LastWalk);
			Walk();
			TestGame.CloseDialogs();
			Host.Execute("wait 4");
			if (Host.Click("帰る")) offers++;
		}
		// About a quarter of 40 walks is 10; the range allows for random spread.
		Assert.InRange(offers, 4, 18);
	}

	[Fact]
	public void J7_WalkEndShopTutorialOnceThenReviewFromDay7HalfTheTimeOnceElseInterstitial()
	{
		Home("itemHaveNum_1", 1, "ITEM_FIND_PER_SAVE_KEY", 0);
		Advertisement.ResetForTests();
		UnityEngine.Random.InitState(7);
		// Runs one walk with chance 0 through its two OK dialogs and names what follows. An
		// interstitial's log entry is removed, so each walk is judged alone.
		Func<string> walkEnd = () =>
		{
			PlayerPrefs.DeleteKey(LastWalk);
			Walk();
			Assert.True(Host.Click("OK") && Host.Click("OK"));
			string s = S();
			return s.Contains("ストレスがなくなりましたね！") ? "shop" : s.Contains("レビューを書いて") ? "review" : AdNetwork.Shown.Remove("interstitial 1") ? "inst" : "none";
		};
		Assert.Equal("shop", walkEnd());
		TestGame.CloseDialogs();
		PlayerPrefs.SetString("GAME_START_DATE_SAVE_KEY", Ago(5.9 * 86400)); // day 6
		// Before day 7, every walk end shows an interstitial.
		Assert.All(Enumerable.Range(0, 10).Select(i => walkEnd()).ToList(), e => Assert.Equal("inst", e));

		PlayerPrefs.SetString("GAME_START_DATE_SAVE_KEY", Ago(6.1 * 86400)); // day 7
		int reviews = 0;
		// From day 7 the review request comes about half the time; refusing it and deleting
		// reviewFlag lets it come again.
		for (int i = 0; i < 20; i++)
		{
			string e = walkEnd();
			Assert.True(e == "review" || e == "inst", e);
			if (e == "review") { reviews++; Assert.True(Host.Click("断る")); PlayerPrefs.DeleteKey("reviewFlag"); }
		}
		Assert.InRange(reviews, 5, 15);

		while (walkEnd() != "review") { }
		// Accepting opens the store page, and only interstitials follow afterwards.
		Assert.True(Host.Click("応援する"));
		Assert.Contains(Application.OpenedUrls, u => u.Contains("play.google.com"));
		Assert.All(Enumerable.Range(0, 6).Select(i => walkEnd()).ToList(), e => Assert.Equal("inst", e));
	}

	[Fact]
	public void J7_J8_LockedRouteIsNeitherNamedNorPressable()
	{
		// Route 2 is unlocked through saved data; route 3 stays locked, with its name hidden and
		// its button pressable neither by its id nor by its placeholder.
		Home("AVAILABLE_WALK_ID_SAVE_KEY_2", 1);
		Advertisement.ResetForTests();
		Assert.True(Host.Click("walk"));
		Assert.Contains("[公園]\n  [河原]\n  [？？？？？] (disabled)", S());
		Assert.DoesNotContain("商店街", S());
		Assert.False(Host.Click("3") || Host.Click("？？？？？"));
		Assert.True(Host.Click("河原"));
		Host.Execute("wait 10");
		Assert.Equal("walk_2", TestGame.Find<WalkManager>().walkBgSpriteRenderer.sprite.name);
		TestGame.CloseDialogs();

		Assert.True(Host.Click("collection"));
		TestGame.CloseDialogs();
		// In the collection, the locked route's row is shown the same way.
		Assert.Equal("？？？？？||||disabled", Rows(Items().itemMenuPanel)[2]);
	}

	[Fact]
	public void J8_CollectionListsRoutesItemsAndReadingClearsNewThenInterstitial()
	{
		// Item 2 is held twice and marked new; the relaunch makes the home button show the new
		// badge.
		Home("itemHaveNum_2", 2, "itemNewState_2", 1);
		TestGame.Relaunch();
		ItemManager items = Items();
		Assert.True(items.itemButtonNewImageObj.activeSelf);
		Assert.True(Host.Click("collection"));
		Assert.Contains("これはおとし物です", S());
		TestGame.CloseDialogs();
		// 1 of the 10 items is found overall, which is 10.0 percent.
		Assert.Equal("おとし物 10.0%", items.itemMenuPanel.titleText.text + " " + items.itemMenuPanel.subText.text);
		Assert.Equal(new[] { "公園|1/4||NEW|", "？？？？？||||disabled", "？？？？？||||disabled" }, Rows(items.itemMenuPanel));

		Assert.True(Host.Click("公園"));
		Assert.Equal("公園 1/4", items.itemDetailMenuPanel.titleText.text + " " + items.itemDetailMenuPanel.subText.text);
		Assert.Equal(new[] { "？？？？？||||disabled", "木の枝|x 2|★|NEW|", "？？？？？||||disabled", "？？？？？||||disabled" }, Rows(items.itemDetailMenuPanel));
		// Reading 木の枝, the only new item, clears its NEW mark and the home badge.
		Assert.True(Host.Click("木の枝"));
		Assert.Contains("木の枝\n  （ちょうどいい長さの枝。くわえて歩きたい。）", S());
		Assert.Equal("木の枝|x 2|★||", Rows(items.itemDetailMenuPanel)[1]);
		Assert.False(items.itemButtonNewImageObj.activeSelf);
		TestGame.CloseDialogs();

		Assert.True(Host.Click("close"));
		Assert.Equal("公園|1/4|||", Rows(items.itemMenuPanel)[0]);
		// The ad log is cleared between the two closes, so only the collection's own close is seen
		// showing an interstitial.
		AdNetwork.Shown.Clear();
		Assert.True(Host.Click("close"));
		Assert.Equal(new[] { "interstitial 3" }, AdNetwork.Shown);
		Assert.True(Host.Click("collection"));
		// The collection's tutorial shows only on the first opening.
		Assert.DoesNotContain("これはおとし物です", S());
	}

	[Fact]
	public void J8_CompletionCountsDistinctItemsPerRouteAndOverall()
	{
		Home("itemHaveNum_1", 5, "itemHaveNum_4", 1, "itemHaveNum_7", 1, "AVAILABLE_WALK_ID_SAVE_KEY_2", 1, "AVAILABLE_WALK_ID_SAVE_KEY_3", 1);
		Assert.True(Host.Click("collection"));
		TestGame.CloseDialogs();
		// Distinct items count, not amounts: item 1 held five times counts once, so 3 of 10 is
		// 30.0 percent, with items 1 and 4 on route 1 and item 7 on route 2.
		Assert.Equal("30.0%", Items().itemMenuPanel.subText.text);
		Assert.Equal(new[] { "公園|2/4|||", "河原|1/3|||", "商店街|0/3|||" }, Rows(Items().itemMenuPanel));
		Assert.True(Host.Click("公園"));
		Assert.Equal(new[] { "どんぐり|x 5|★||", "？？？？？||||disabled", "？？？？？||||disabled", "四つ葉のクローバー|x 1|★★★||" }, Rows(Items().itemDetailMenuPanel));
	}

	[Fact]
	public void J8_ReadingAnItemClearsOnlyItsNewAndTheBadgeWhenNoneIsLeft()
	{
		Home("itemHaveNum_1", 1, "itemNewState_1", 1, "itemHaveNum_2", 1, "itemNewState_2", 1);
		TestGame.Relaunch();
		ItemManager items = Items();
		Assert.True(Host.Click("collection"));
		TestGame.CloseDialogs();
		Assert.True(Host.Click("公園") && Host.Click("どんぐり"));
		TestGame.CloseDialogs();
		// Reading one of two new items clears only its own state, so the home badge and the
		// route's NEW mark remain.
		Assert.False(items.GetItemNewState(1));
		Assert.True(items.itemButtonNewImageObj.activeSelf); // 木の枝 is still unread
		Assert.True(Host.Click("close"));
		Assert.Equal("公園|2/4||NEW|", Rows(items.itemMenuPanel)[0]);

		Assert.True(Host.Click("公園") && Host.Click("木の枝"));
		// The badge clears as soon as the last new item is read, before its dialog closes.
		Assert.False(items.itemButtonNewImageObj.activeSelf);
		TestGame.CloseDialogs();
		Assert.True(Host.Click("close"));
		Assert.Equal("公園|2/4|||", Rows(items.itemMenuPanel)[0]);
	}
}
