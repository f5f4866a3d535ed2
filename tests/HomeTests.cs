/*
 * Drives the home screen through the test host. Each test starts a new game, writes saved values
 * to PlayerPrefs (size, hunger, stress and their save dates set as past times) and then relaunches
 * or runs frames. It then reads the screen text, UI texts and colours, animator triggers and the
 * audio log. Ago and Boot write the state a relaunch reads, so they must run before
 * TestGame.Relaunch. Where dates change mid-game, the test waits for the next refresh or a pause
 * and resume. Random.InitState fixes the random draws where a test follows the dog's movement.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
	/// <summary>
	/// Stores the time that many days before now as a round-trip ("o") invariant string under key;
	/// fractional days work, so 0.1 is about 2.4 hours back.
	/// </summary>
	static void Ago(string key, double days)
	{
		PlayerPrefs.SetString(key, DateTime.Now.AddDays(-days).ToString("o", CultureInfo.InvariantCulture));
	}

	/// <summary>Saved size, hunger and stress (each with the days since its save date), then a relaunch.</summary>
	static string Boot(int size, double sizeDays, int hunger = 70, double hungerDays = 0, int stress = 30, double stressDays = 0)
	{
		// Every value is written before the relaunch so the relaunched game reads it; the defaults
		// 70 and 30 are the 70% and 30% a new game shows in J4.
		PlayerPrefs.SetInt("SIZE_SAVE_KEY", size);
		Ago("LAST_SIZE_SAVE_DATE_SAVE_KEY", sizeDays);
		PlayerPrefs.SetInt("hungryParam", hunger);
		Ago("lastHungryParamUpdateDate", hungerDays);
		PlayerPrefs.SetInt("stressParam", stress);
		Ago("lastStressParamUpdateDate", stressDays);
		TestGame.Relaunch();
		return TestGame.Screen();
	}

	/// <summary>
	/// Adds " red" when the text colour is Color.red, so one string checks both the value and the
	/// warning colour, e.g. "20% red".
	/// </summary>
	static string Hunger() { Text t = TestGame.Find<FoodManager>().foodText; return t.text + (t.color == Color.red ? " red" : ""); }
	static string Stress() { Text t = TestGame.Find<StressManager>().stressText; return t.text + (t.color == Color.red ? " red" : ""); }
	static Animator DogAnim() { return TestGame.Find<Player>().GetComponentInChildren<Animator>(); }
	/// <summary>
	/// The dog's position in screen pixels, used to tap on it or to measure how far it ran.
	/// </summary>
	static Vector3 DogOnScreen() { return Camera.main.WorldToScreenPoint(TestGame.Find<Player>().transform.position); }

	[Fact]
	public void J3_ComingBackShowsGrowthOnLaunchAndWeightLossOnResume()
	{
		TestGame.NewGame();
		// A start ten days back makes the relaunch show day 11.
		Ago("GAME_START_DATE_SAVE_KEY", 10);
		// Size 1000 saved a year ago grows to the 3000 top, a 2000 g gain named in the dialog.
		string screen = Boot(1000, 365);
		foreach (string part in new[] { "11日目", "3000グラム", "柴犬が成長しました！", "2000グラム / 大きくなりました！" })
			Assert.Contains(part, screen);
		Assert.True(TestGame.Logged("appview /Boot/Day11"));
		// At 3000 g the dog's y scale is 1.
		Assert.Equal(1f, TestGame.Find<Player>().transform.localScale.y, 3);
		TestGame.CloseDialogs();

		// Zero hunger and a size date two days back make the pause and resume take 500 g off, 3000
		// to 2500.
		PlayerPrefs.SetInt("hungryParam", 0);
		Ago("LAST_SIZE_SAVE_DATE_SAVE_KEY", 2);
		Host.Execute("pause");
		Host.Execute("resume");
		screen = TestGame.Screen();
		Assert.Contains("柴犬が500グラム痩せてしまいました……", screen);
		Assert.Contains("2500グラム", screen);
	}

	[Fact]
	public void J3_GrowthStopsAt3000AndLossNeedsADayAndSizeAbove1000()
	{
		TestGame.NewGame();
		Assert.Contains("3000グラム", Boot(2500, 365)); // clamped
		string screen = Boot(3000, 365); // at the top: no growth, no dialog
		Assert.Contains("3000グラム", screen);
		Assert.DoesNotContain("[OK]", screen);
		Assert.DoesNotContain("成長", Boot(1000, 0.1)); // under a gram: no dialog

		// Stress 100 for two days costs 100 g here, 1400 to 1300, and the dialog names stress as
		// the cause.
		screen = Boot(1400, 2, stress: 100);
		Assert.Contains("100グラム痩せてしまいました", screen);
		Assert.Contains("ストレスが溜まりすぎた", screen);
		Assert.Contains("1300グラム", screen);
		Assert.Contains("おなかが減りすぎた", Boot(2000, 2, hunger: 0, stress: 100)); // hunger first
		// 0.9 days is under the one day that weight loss needs, so 2000 stays even with hunger at
		// 0.
		screen = Boot(2000, 0.9, hunger: 0); // within a day
		Assert.Contains("2000グラム", screen);
		Assert.DoesNotContain("痩せ", screen);
		screen = Boot(1000, 30, hunger: 0, stress: 100); // never under 1000 g
		Assert.Contains("1000グラム", screen);
		Assert.DoesNotContain("痩せ", screen);
	}

	[Fact]
	public void J4_TimePassingRefreshesTheTextsEvery60Seconds()
	{
		TestGame.NewGame();
		TestGame.CloseDialogs();
		// The dates change after the game has run: 2 days of hunger at 4 days per 100 points is
		// -50, and 3.5 days of stress at 7 days per 100 points is +50.
		Ago("lastHungryParamUpdateDate", 2); // -50 %
		Ago("lastStressParamUpdateDate", 3.5); // +50 %
		// At 45 s the texts still show the old 70% and 30%; by 60 s they read 70-50=20 and
		// 30+50=80, both red.
		EngineHost.Run(45f);
		Assert.Equal("70%", Hunger());
		Assert.Equal("30%", Stress());
		EngineHost.Run(15f);
		Assert.Equal("20% red", Hunger());
		Assert.Equal("80% red", Stress());
	}

	[Fact]
	public void J4_HungerAndStressFollowElapsedTimeClampedWithRedThresholdsAndNoticeSeconds()
	{
		TestGame.NewGame();
		// Hunger 100 after 2 days is 100-50=50, red; stress after 3.45 days is 3.45/7*100=49.3,
		// shown as 49% and not red.
		Boot(1000, 0, hunger: 100, hungerDays: 2, stress: 0, stressDays: 3.45);
		Assert.Equal("50% red", Hunger());
		Assert.Equal("49%", Stress());
		// 1.965 days takes 49.125 off hunger, leaving 50.875, shown as 51% and not red; 3.5 days
		// of stress gives exactly 50, red.
		Boot(1000, 0, hunger: 100, hungerDays: 1.965, stress: 0, stressDays: 3.5);
		Assert.Equal("51%", Hunger());
		Assert.Equal("50% red", Stress());
		// Ten days overshoots both ends: hunger stops at 0 and stress at 100.
		Boot(1000, 0, hungerDays: 10, stressDays: 10);
		Assert.Equal("0% red", Hunger());
		Assert.Equal("100% red", Stress());

		Boot(1000, 0);
		FoodManager food = TestGame.Find<FoodManager>();
		StressManager stress = TestGame.Find<StressManager>();
		// 345600 s (4 days) is the time for hunger to fall 100 points, so at 50 the notice is 20
		// points away, 69120 s; at 80 the result is negative.
		Assert.Equal(345600.0 / 100 * 20, food.getHungryNoticeSeconds(50), 3);
		Assert.True(food.getHungryNoticeSeconds(80) < 0);
		// 604800 s (7 days) is the time for stress to rise 100 points; at 50 the notice is 20
		// points away, 120960 s, and at 20 it is negative.
		Assert.Equal(604800.0 / 100 * 20, stress.getStressNoticeSeconds(50), 3);
		Assert.True(stress.getStressNoticeSeconds(20) < 0);
	}

	[Fact]
	public void J5_FeedingDropsFoodTheDogEatsItAndFullHungerShowsTheWalkTutorialOnce()
	{
		// A fixed seed makes the dropped food and the dog's path repeat from run to run.
		UnityEngine.Random.InitState(5);
		TestGame.NewGame();
		TestGame.CloseDialogs();
		Host.Click("food");
		Assert.Contains("se jump12 pitch 0.80 volume 0.60", AudioSource.Log);
		// Runs up to 300 frames until the dog reaches the food and the eat sound is logged.
		for (int i = 0; i < 300 && !AudioSource.Log.Any(l => l.StartsWith("se eat")); i++) EngineHost.Frame();
		Assert.Contains("run", DogAnim().triggers);
		Assert.Equal("eat", DogAnim().lastTrigger);
		// Hunger still reads 70% 1.5 s after eating starts and 80% by 1.7 s, so one feed adds 10.
		EngineHost.Run(1.5f);
		Assert.Equal("70%", Hunger());
		EngineHost.Run(0.2f);
		Assert.Equal("80%", Hunger());

		// Two more feeds take hunger from 80 to 100, which shows the full-hunger tutorial.
		for (int i = 0; i < 2; i++) { Host.Click("food"); EngineHost.Run(5f); }
		Assert.Equal("100%", Hunger());
		Assert.Contains("満腹になりましたね！", TestGame.Screen());
		TestGame.CloseDialogs();
		// A feed at 100% leaves it at 100, and the tutorial does not show again.
		Host.Click("food");
		EngineHost.Run(5f);
		Assert.Equal("100%", Hunger());
		Assert.DoesNotContain("[OK]", TestGame.Screen());
	}

	[Fact]
	public void J5_TutorialsShowOnceAndTheWalkTutorialWaitsForStress()
	{
		TestGame.NewGame();
		TestGame.CloseDialogs();
		// After the first dialogs are closed, a relaunch does not show the init tutorial again.
		TestGame.Relaunch();
		Assert.DoesNotContain("[OK]", TestGame.Screen()); // init: once

		PlayerPrefs.SetInt("stressParam", 0);
		TestGame.Find<WalkManager>().ShowWalkTutorial();
		Assert.DoesNotContain("[OK]", TestGame.Screen()); // no stress: not yet
		PlayerPrefs.SetInt("stressParam", 30);
		bool? shown = null;
		// Show passes true to the callback when the dialog was shown, and false when it was seen
		// before or the name is unknown.
		TutorialManager.Show("walk", r => shown = r);
		TestGame.CloseDialogs();
		Assert.True(shown);
		TutorialManager.Show("walk", r => shown = r);
		Assert.False(shown);
		TutorialManager.Show("nothing", r => shown = r);
		Assert.False(shown);
		Assert.DoesNotContain("[OK]", TestGame.Screen());
	}

	[Fact]
	public void J6_TappingTheDogDoesTheBoughtTrickElsewhereItRunsThereWithATapEffect()
	{
		UnityEngine.Random.InitState(6);
		TestGame.NewGame();
		TestGame.CloseDialogs();
		Vector3 p = DogOnScreen();
		// With no trick bought, the dog barks and stands, and fukidashiImageObj stays inactive.
		Host.Tap(p.x, p.y); // none bought
		Assert.Contains(AudioSource.Log, l => l.StartsWith("se dog"));
		Assert.Contains("stand", DogAnim().triggers);
		Assert.False(TestGame.Find<Player>().fukidashiImageObj.activeSelf);

		// Trick 2 is bought through its saved key, then a second of frames runs before the dog is
		// tapped again.
		PlayerPrefs.SetInt("AVAILABLE_TRICK_ID_SAVE_KEY_2", 1);
		EngineHost.Run(1f);
		p = DogOnScreen();
		AudioSource.Log.Clear();
		// Input.Tap sets the tap position and OnUserTap is called directly; one TapEffect clone
		// appears and is gone within 2 s.
		Input.Tap(p.x, p.y);
		TestGame.Find<Player>().OnUserTap();
		Assert.Single(EngineHost.SceneObjects(), g => g.name == "TapEffect(Clone)");
		EngineHost.Run(2f);
		Assert.DoesNotContain(EngineHost.SceneObjects(), g => g.name == "TapEffect(Clone)");
		// The tap on the dog plays trick 2, fuse, whose name is still on screen 2 s after the tap
		// and gone by 5 s.
		Assert.Equal("fuse", DogAnim().lastTrigger);
		Assert.Contains("（ふせ）", TestGame.Screen());
		Assert.Contains(AudioSource.Log, l => l.StartsWith("se dog"));
		EngineHost.Run(3f);
		Assert.DoesNotContain("（ふせ）", TestGame.Screen());

		p = DogOnScreen();
		// The goal lies in the opposite quadrant of the 640 x 1136 screen: x is 560 if the dog is
		// left of 320, else 80; y is 800 if it is below 568, else 200.
		Vector2 goal = new Vector2(p.x < 320 ? 560 : 80, p.y < 568 ? 800 : 200);
		Host.Tap(goal.x, goal.y);
		EngineHost.Run(2f);
		// After 2 s the dog must be within 80 px of the goal; the screen text becomes the failure
		// message.
		Assert.True(Vector2.Distance(goal, DogOnScreen()) < 80, TestGame.Screen());
	}

	[Fact]
	public void J6_TrickSequenceSkipsUnboughtTricksAndWrapsRound()
	{
		TestGame.NewGame();
		TrickManager tricks = TestGame.Find<TrickManager>();
		// Each call resets the current trick, advances it n times and records trigger/name at each
		// step; an empty pair means there is no trick to do.
		Func<int, string> steps = n =>
		{
			tricks.ResetCurrentTrickId();
			string s = "";
			for (int i = 0; i < n; i++) { tricks.ProgressCurrentTrickId(); s += tricks.GetCurrentTrickTrigger() + "/" + tricks.GetCurrentTrickName() + " "; }
			return s.Trim();
		};
		Assert.Equal("/ /", steps(2));
		tricks.SetTrickIdAvailable(2);
		Assert.Equal("fuse/ふせ fuse/ふせ", steps(2));
		tricks.SetTrickIdAvailable(1);
		// Trick 2 is turned off through its saved key while 1 and 3 are on, so the sequence skips
		// 2 and wraps from 3 back to 1.
		PlayerPrefs.SetInt("AVAILABLE_TRICK_ID_SAVE_KEY_2", 0);
		tricks.SetTrickIdAvailable(3);
		Assert.Equal("otete/お手 chinchin/ちんちん otete/お手", steps(3));

		// with the first row open by default, ids past the last row still wrap round
		TrickMasterManager.Instance.Get(1).Load(new System.Collections.Generic.Dictionary<string, string> { ["isDefaultOpen"] = "true" });
		Assert.Equal("otete/お手 chinchin/ちんちん otete/お手 chinchin/ちんちん", steps(4));
	}

	[Fact]
	public void J12_PointsTextCountsToTheNewBalance()
	{
		TestGame.NewGame();
		Text points = GameObject.Find("points").GetComponent<Text>();
		Assert.Equal("0pt", points.text);
		// Add changes the balance at once, but the text counts toward it: between 1 and 499 at
		// 0.25 s, and the full 500 by 0.75 s.
		GameMoney.Add(500);
		EngineHost.Run(0.25f);
		int shown = int.Parse(points.text.Replace("pt", ""));
		Assert.InRange(shown, 1, 499);
		EngineHost.Run(0.5f);
		Assert.Equal("500pt", points.text);
		// Counting down works the same way, from 500 to 300.
		GameMoney.Use(200);
		EngineHost.Run(0.25f);
		Assert.InRange(int.Parse(points.text.Replace("pt", "")), 301, 499);
		EngineHost.Run(0.5f);
		Assert.Equal("300pt", points.text);
	}

	[Fact]
	public void J12_GameMoneyIsCappedAndCannotBeOverspent()
	{
		TestGame.NewGame();
		GameMoney.Add(100);
		// Spending more than the balance fails and leaves the balance at 100.
		Assert.False(GameMoney.Use(101));
		Assert.Equal(100m, GameMoney.Get());
		Assert.True(GameMoney.Use(100));
		Assert.Equal(0m, GameMoney.Get());
		// A negative add on a zero balance leaves 0.
		GameMoney.Add(-50);
		Assert.Equal(0m, GameMoney.Get());
		// Two adds of 9e27 would total 1.8e28, which is within decimal's range, but the balance
		// stops at 9999e24, i.e. 9.999e27.
		GameMoney.Add(9000000000000000000000000000m);
		GameMoney.Add(9000000000000000000000000000m);
		Assert.Equal(9999000000000000000000000000m, GameMoney.Get());
	}

	[Fact]
	public void J20_SavedSoundFlagMutesFromTheStartAndConfigChangesIt()
	{
		TestGame.NewGame();
		// A sound flag of 1 saved before the relaunch makes the game start muted, so feeding plays
		// nothing and no source is playing.
		PlayerPrefs.SetInt("CONFIG_SAVE_KEYSOUND", 1);
		TestGame.Relaunch();
		Host.Click("food");
		EngineHost.Run(5f);
		Assert.Null(AudioManager.Instance.CurrentAudioSource);
		Assert.DoesNotContain(AudioManager.Instance.gameObject.GetComponents<AudioSource>(), s => s.isPlaying);
		Assert.DoesNotContain(AudioSource.Log, l => l.StartsWith("se "));

		ConfigManager config = TestGame.Find<ConfigManager>();
		// Toggling writes 0 back to the saved key, and sound works at once.
		config.ToggleConfigFlag(ConfigManager.TYPE.SOUND);
		Assert.Equal(0, PlayerPrefs.GetInt("CONFIG_SAVE_KEYSOUND"));
		Host.Click("food");
		Assert.Contains(AudioSource.Log, l => l.StartsWith("se jump12"));
		TestGame.Find<BgmManager>().PlayCurrentBgm();
		Assert.Equal("play bgm_1", AudioSource.Log.Last());

		// Setting the flag to 1 stops the playing BGM straight away, and PlaySe then adds nothing
		// to the log.
		config.SetConfigIntValue(ConfigManager.TYPE.SOUND, 1);
		Assert.Equal("stop bgm_1", AudioSource.Log.Last());
		Assert.True(config.GetConfigFlag(ConfigManager.TYPE.SOUND));
		AudioManager.Instance.PlaySe("dog");
		Assert.Equal("stop bgm_1", AudioSource.Log.Last());
	}

	[Fact]
	public void J23_AudioManagerPlaysCrossfadesStopsPausesAndPlaysSe()
	{
		TestGame.NewGame();
		AudioManager a = AudioManager.Instance;
		AudioSource.Log.Clear();
		// bgm_1 is already playing after NewGame, so asking for it again logs nothing; a different
		// name stops it before playing the new one.
		a.PlayBgm("bgm_1"); // already playing: not restarted
		Assert.Empty(AudioSource.Log);
		a.PlayBgm("bgm_2");
		Assert.Equal(new[] { "stop bgm_1", "play bgm_2" }, AudioSource.Log);

		AudioSource old = a.CurrentAudioSource;
		// During the crossfade both sources are partway in volume at 0.5 s; by 1.5 s the old one
		// is stopped and the new one is at full volume.
		a.PlayBgmCrossFade("bgm_3");
		EngineHost.Run(0.5f);
		Assert.Equal("bgm_3", a.CurrentAudioSource.clip.name);
		Assert.InRange(a.CurrentAudioSource.volume, 0.2f, 0.8f);
		Assert.InRange(old.volume, 0.2f, 0.8f);
		EngineHost.Run(1f);
		Assert.Contains("stop bgm_2", AudioSource.Log);
		Assert.Equal(1f, a.CurrentAudioSource.volume);

		a.PauseBgm();
		a.ResumeBgm();
		Assert.Equal(new[] { "pause bgm_3", "unpause bgm_3" }, AudioSource.Log.Skip(AudioSource.Log.Count - 2));
		// StopBgm fades out: the source is still playing at 0.5 s and stopped by 1.5 s;
		// StopBgmImmediately stops at once and clears the current source.
		a.StopBgm();
		EngineHost.Run(0.5f);
		Assert.True(a.CurrentAudioSource.isPlaying);
		EngineHost.Run(1f);
		Assert.Equal("stop bgm_3", AudioSource.Log.Last());
		a.PlayBgm("bgm_1");
		a.StopBgmImmediately();
		Assert.Equal("stop bgm_1", AudioSource.Log.Last());
		Assert.Null(a.CurrentAudioSource);

		a.PlaySe("dog", 1.2f, 0.5f);
		Assert.Equal("se dog pitch 1.20 volume 0.50", AudioSource.Log.Last());
		// Each unknown name logs one error.
		a.PlayBgm("nope");
		a.PlaySe("nope");
		Assert.Equal(2, Debug.ErrorCount);
		Assert.True(TestGame.Logged("BGM名[nope]が見つかりません。"));

		string root = Resources.Root;
		// With an empty temp folder as Resources.Root, dog was loaded earlier and still plays, but
		// count was not and logs an error.
		Resources.Root = Directory.CreateTempSubdirectory().FullName; // no files: only cached clips play
		try
		{
			a.PlaySe("dog");
			Assert.Equal("se dog pitch 1.00 volume 1.00", AudioSource.Log.Last());
			a.PlaySe("count");
			Assert.Equal(3, Debug.ErrorCount);

			// a clip in a subfolder, loaded twice, plays under the name it was asked by
			string home = Directory.CreateDirectory(Path.Combine(Resources.Root, "Audio", "BGM", "home")).FullName;
			// An empty file is enough, because Resources makes an AudioClip from any .wav and
			// names it after the file, bgm_4, which is the name the log shows.
			File.WriteAllBytes(Path.Combine(home, "bgm_4.wav"), new byte[0]);
			a.LoadBgm("home/bgm_4");
			a.LoadBgm("home/bgm_4");
			a.PlayBgm("home/bgm_4");
			Assert.Equal("play bgm_4", AudioSource.Log.Last());
		}
		finally { Directory.Delete(Resources.Root, true); Resources.Root = root; }
	}
}
