/*
 * Checks launches through the TestGame harness: the first launch loads the push scene before
 * settling in default and a relaunch skips it, and a new game shows its starting status and
 * tutorial and starts the first BGM.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void J1_FirstLaunchGoesThroughPushThenLaterLaunchesGoStraightToDefault()
	{
		TestGame.NewGame();
		Assert.True(TestGame.Logged("[Scene] load push"));
		Assert.Equal("default", Application.loadedLevelName);

		TestGame.Relaunch();
		Assert.False(TestGame.Logged("[Scene] load push"));
		Assert.Equal("default", Application.loadedLevelName);
	}

	[Fact]
	public void J2_NewGameShowsStartingStatusTutorialAndPlaysBgm()
	{
		TestGame.NewGame();
		string screen = TestGame.Screen();
		foreach (string part in new[] { "1日目", "1000グラム", "70%", "30%", "柴犬", "あなたの柴犬を", "[OK]" })
			Assert.Contains(part, screen);
		Assert.Contains("play bgm_1", AudioSource.Log);
		Assert.True(TestGame.Logged("appview /Init/"));

		TestGame.CloseDialogs();
		Assert.DoesNotContain("[OK]", TestGame.Screen());
		Assert.Equal(0, Debug.ErrorCount);
	}
}
