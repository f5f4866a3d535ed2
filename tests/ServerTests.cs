/*
 * Runs the game against a real HTTP server process to check notices, the offerwall and the
 * device-transfer codes. StandInServer starts the server built beside the tests, waits for its
 * listening line and points TestGame.ServerUrl at it, while MaintenancePage points the URL at a
 * listener that answers with HTML instead. On Dispose both set the URL back to the loopback port 9
 * address, which the tests then use as a failed request, so each using block bounds the server a
 * test talks to. Notices and codes are kept as files in a temp folder, so they outlive a Restart.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;

/// <summary>The game's server stand-in (stubs/Server) as a child process on a free port, with its notices file, image folder and codes file.</summary>
sealed class StandInServer : IDisposable
{
	Process process;
	readonly ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
	/// <summary>
	/// The UI culture at construction, which Dispose puts back after the constructor switches to
	/// Japanese.
	/// </summary>
	readonly CultureInfo culture = CultureInfo.CurrentUICulture;
	public readonly string Dir = Directory.CreateTempSubdirectory("server-tests").FullName;
	public string Notices { get { return Path.Combine(Dir, "notices.json"); } }

	public StandInServer(string notices = "[]", string wallType = null)
	{
		File.WriteAllText(Notices, notices);
		Directory.CreateDirectory(Path.Combine(Dir, "files"));
		// The second notice in TwoNotices names n2.png as its image, so the folder passed as
		// --files holds a file of that name.
		File.Copy(Path.Combine(Resources.Root, "Sprite/icon/shop.png"), Path.Combine(Dir, "files/n2.png"));
		// tests/bin/CONFIG/TFM/ → stubs/Server/bin/CONFIG/TFM/Server.dll
		DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
		string dll = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "stubs/Server/bin", output.Parent.Name, output.Name, "Server.dll");
		// The value after --port, at index 2, is overwritten by Restart with a free port before
		// each start.
		foreach (string a in new[] { dll, "--port", "0", "--notices", Notices, "--files", Path.Combine(Dir, "files"), "--codes", Path.Combine(Dir, "codes.json") }) start.ArgumentList.Add(a);
		if (wallType != null) { start.ArgumentList.Add("--wall-type"); start.ArgumentList.Add(wallType); }
		Restart();
		// the game's texts in Japanese, whatever the machine's language
		CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
		AdNetwork.Shown.Clear();
		Application.OpenedUrls.Clear();
	}

	/// <summary>Stops the server, if running, and starts it again on a free port.</summary>
	public void Restart()
	{
		// Kill(true) ends the whole process tree, and the wait makes sure it has exited before the
		// next start.
		if (process != null) { process.Kill(true); process.WaitForExit(); }
		int port = FreePort();
		start.ArgumentList[2] = port.ToString();
		process = Process.Start(start);
		var line = process.StandardOutput.ReadLineAsync();
		// Once up, the server prints a line starting with server listening; if no such line
		// arrives within 30 seconds, or the output closes, the process is stopped and the test
		// fails.
		if (!line.Wait(30000) || line.Result == null || !line.Result.StartsWith("server listening"))
		{
			Dispose();
			Assert.Fail("server stand-in did not start: " + start.ArgumentList[0]);
		}
		TestGame.ServerUrl = "http://127.0.0.1:" + port;
	}

	public static int FreePort()
	{
		// Port 0 lets the OS choose an unused loopback port; the listener stops at once so the
		// port can be bound by the server or HttpListener.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public void Dispose()
	{
		// An InvalidOperationException from Kill or WaitForExit is ignored, so the URL, culture
		// and folder are still reset.
		try { process.Kill(true); process.WaitForExit(); } catch (InvalidOperationException) { }
		TestGame.ServerUrl = "http://127.0.0.1:9";
		CultureInfo.CurrentUICulture = culture;
		Directory.Delete(Dir, true);
	}
}

/// <summary>A web server that answers every request with a maintenance page (200, not JSON); the game's requests go there meanwhile.</summary>
sealed class MaintenancePage : IDisposable
{
	readonly HttpListener listener = new HttpListener();

	public MaintenancePage()
	{
		string url = "http://127.0.0.1:" + StandInServer.FreePort() + "/";
		listener.Prefixes.Add(url);
		listener.Start();
		// A background thread answers every request with the same HTML page and the default status
		// 200; closing the listener makes GetContext throw, which ends the loop.
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					byte[] b = Encoding.UTF8.GetBytes("<html>メンテナンス中</html>");
					c.Response.OutputStream.Write(b, 0, b.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		TestGame.ServerUrl = url.TrimEnd('/');
	}

	public void Dispose()
	{
		listener.Close();
		TestGame.ServerUrl = "http://127.0.0.1:9";
	}
}

public class ServerTests
{
	const string TwoNotices = "[{\"id\":\"n1\",\"text\":\"文字だけのお知らせ\",\"link_url\":\"https://news.example/1\",\"image_url\":\"\"},"
		+ "{\"id\":\"n2\",\"text\":\"画像つきのお知らせ\",\"link_url\":\"https://news.example/2\",\"image_url\":\"https://notice.example/n2.png\"}]";

	/// <summary>The user completes an offer on the offerwall (the Tapjoy stand-in's hook).</summary>
	static void Offer(int points) { Tapjoy.CompleteOffer(points); EngineHost.Run(Host.SettleSeconds); }

	/// <summary>
	/// Cuts the screen text from the --- dialogs marker onward, or returns an empty string, so
	/// checks match only open dialogs and not the screens behind them.
	/// </summary>
	static string Dialogs() { string s = TestGame.Screen(); int i = s.IndexOf("--- dialogs"); return i < 0 ? "" : s.Substring(i); }

	[Fact]
	public void J3_LaunchShowsEachUnseenNoticeTextOnlyOrWithImageAndOkOpensItsLink()
	{
		using (new StandInServer(TwoNotices))
		{
			TestGame.NewGame();
			// A new game shows no notice; notices appear from the next launch on, one per launch,
			// in file order.
			TestGame.CloseDialogs();
			Assert.Null(TestGame.Find<ServerNoticeDialog>());

			TestGame.Relaunch();
			ServerNoticeDialog d = TestGame.Find<ServerNoticeDialog>();
			Assert.Contains("文字だけのお知らせ", Dialogs());
			Assert.True(d.bodyTextOnly.gameObject.activeSelf);
			Assert.False(d.rawImage.gameObject.activeSelf);
			// OK opens the notice's link_url and closes it, while 閉じる later closes the image
			// notice without opening its link.
			Host.Click("OK");
			Assert.Equal(new[] { "https://news.example/1" }, Application.OpenedUrls);
			Assert.Null(TestGame.Find<ServerNoticeDialog>());

			TestGame.Relaunch();
			d = TestGame.Find<ServerNoticeDialog>();
			Assert.Equal("画像つきのお知らせ", d.bodyTextWithImage.text);
			Assert.False(d.bodyTextOnly.gameObject.activeSelf);
			Assert.Equal(1, d.rawImage.texture.width);
			Host.Click("閉じる");
			Assert.Single(Application.OpenedUrls);
			Assert.DoesNotContain("dialog ad", AdNetwork.Shown);
			Assert.Equal(0, Debug.ErrorCount);
		}
	}

	[Fact]
	public void J3_NoticeSeenOnceOnlyOnLaunchAndNoneOrBadReplyGivesDialogAd()
	{
		using (StandInServer server = new StandInServer("[{\"id\":\"n1\",\"text\":\"一度だけ\",\"link_url\":\"\",\"image_url\":\"\"}]"))
		{
			TestGame.NewGame();
			TestGame.CloseDialogs();
			TestGame.Relaunch();
			Assert.Contains("一度だけ", Dialogs());
			Host.Click("閉じる");
			Assert.Empty(AdNetwork.Shown.FindAll(a => a == "dialog ad"));

			// seen: not again, the dialog ad instead
			TestGame.Relaunch();
			Assert.Null(TestGame.Find<ServerNoticeDialog>());
			// Once its only notice has been seen, a launch shows the dialog ad in its place.
			Assert.Single(AdNetwork.Shown.FindAll(a => a == "dialog ad"));

			// a new notice is not shown on resume, only on the next launch
			File.WriteAllText(server.Notices, "[{\"id\":\"n3\",\"text\":\"新しいお知らせ\",\"link_url\":\"\",\"image_url\":\"\"}]");
			Host.Execute("pause");
			Host.Execute("resume");
			Assert.Null(TestGame.Find<ServerNoticeDialog>());
			TestGame.Relaunch();
			Assert.Contains("新しいお知らせ", Dialogs());
		}

		// a failed request and a reply that isn't JSON count as no notice
		TestGame.Relaunch();
		Assert.Null(TestGame.Find<ServerNoticeDialog>());
		Assert.Equal(2, AdNetwork.Shown.FindAll(a => a == "dialog ad").Count);
		using (new MaintenancePage())
		{
			TestGame.Relaunch();
			Assert.Null(TestGame.Find<ServerNoticeDialog>());
			Assert.Equal(3, AdNetwork.Shown.FindAll(a => a == "dialog ad").Count);
		}
		Assert.Equal(0, Debug.ErrorCount);
	}

	[Fact]
	public void J11_OfferwallRowConnectsFirstThenOpensAndEarnedPointsAreAdded()
	{
		using (new StandInServer(wallType: "tapjoy"))
		{
			TestGame.NewGame();
			TestGame.CloseDialogs();
			Host.Click("shop");
			Assert.Contains("お仕事をこなして", TestGame.Screen());

			// The first tap only connects and shows a try-again dialog, and the second opens the
			// offerwall along with a banner ad.
			Host.Click("見てみる");
			Assert.Contains("しばらく時間をおいてから再度お試しください。", Dialogs());
			Host.Click("OK");
			Host.Click("見てみる");
			Assert.True(TestGame.Logged("[Tapjoy] offerwall shown: OfferWall"));
			Assert.True(TestGame.Logged("appview /TapJoy/Show"));
			Assert.True(AdNetwork.BannerShown);

			// Offer runs the engine for Host.SettleSeconds so the earned points reach the game
			// before the checks.
			Offer(300);
			Assert.Contains("お仕事完了！", Dialogs());
			Assert.Contains("300pt / 手に入れました！", Dialogs());
			Assert.Equal(300m, GameMoney.Get());
			Assert.Equal("300pt", TestGame.Find<ShopManager>().shopMenuPanel.subText.text);
			Assert.Equal(0, Debug.ErrorCount);
		}
	}

	[Fact]
	public void J11_RowOnlyForTapjoyWallAndFirstWithoutVideo()
	{
		using (new StandInServer())
		{
			TestGame.NewGame();
			TestGame.CloseDialogs();
			Host.Click("shop");
			Assert.Contains("動画を見て", TestGame.Screen());
			Assert.DoesNotContain("お仕事をこなして", TestGame.Screen());
		}
		using (new StandInServer(wallType: "tapjoy"))
		{
			TestGame.Relaunch();
			TestGame.CloseDialogs();
			Advertisement.ResetForTests();
			Host.Click("shop");
			Assert.DoesNotContain("動画を見て", TestGame.Screen());
			ScrollItemContainer first = TestGame.Find<ShopManager>().shopMenuPanel.GetMenuItemObjList()[0].GetComponent<ScrollItemContainer>();
			Assert.Contains("お仕事をこなして", first.mainText.text);
			Host.Click("見てみる");
			Assert.True(TestGame.Logged("[Tapjoy] connect"));
		}
	}

	[Fact]
	public void J11_PointsCountedOnceHoweverOftenTheBalanceIsAsked()
	{
		using (new StandInServer(wallType: "tapjoy"))
		{
			TestGame.NewGame();
			TestGame.CloseDialogs();
			Host.Click("shop");
			Host.Click("見てみる");
			Host.Click("OK");
			Offer(300);
			TestGame.CloseDialogs();

			// Asking for the balance again, or closing the offerwall, adds nothing and opens no
			// dialog, because the 300 points are already counted.
			Tapjoy.GetCurrencyBalance();
			Tapjoy.GetCurrencyBalance();
			Host.Click("見てみる"); // closing the offerwall asks again
			Assert.True(TestGame.Logged("appview /TapJoy/Show"));
			Assert.Null(TestGame.Find<DefaultDialog>());
			Assert.Equal(300m, GameMoney.Get());

			Offer(50);
			Assert.Contains("50pt / 手に入れました！", Dialogs());
			Assert.Equal(350m, GameMoney.Get());

			// the balance outlives the launch: only what is earned after it is added
			TestGame.Relaunch();
			Host.Click("shop");
			Host.Click("見てみる");
			// After the relaunch the first tap again only connects and its dialog is closed, and
			// the 350 points already counted are not added twice.
			Host.Click("OK");
			Assert.Equal(350m, GameMoney.Get());
			Offer(100);
			Assert.Contains("100pt / 手に入れました！", Dialogs());
			Assert.Equal(450m, GameMoney.Get());
		}
	}

	[Fact]
	public void J19_SaveIssuesCodeAndRestoreBringsTheNameBackAndReloads()
	{
		using (StandInServer server = new StandInServer())
		{
			TestGame.NewGame();
			TestGame.CloseDialogs();
			TestGame.Find<Player>().SetPlayerName("ポチ");
			Host.Click("menu");
			Host.Click("data_save");
			Assert.Contains("データを保存し、機種変更コードを発行しますか？", Dialogs());
			Host.Click("OK");
			Assert.Contains("機種変更コードを発行しました", Dialogs());
			// The issued code is read from the dialog text as the run of capital letters and
			// digits after the label.
			string code = Regex.Match(Dialogs(), "機種変更コード: ([A-Z0-9]+)").Groups[1].Value;
			Assert.NotEmpty(code);

			server.Restart(); // the code outlives the server's run
			TestGame.NewGame(); // another device, later
			TestGame.CloseDialogs();
			Player before = TestGame.Find<Player>();
			Host.Click("menu");
			Host.Click("data_restore");
			// The input field drops the trailing line break, as the next check shows.
			Host.Type(code + "\r\n");
			Assert.Equal(code, TestGame.Find<DataTransferCodeInputPanel>().inputField.text);
			// ok is the input panel's button; success logs the message and reloads the game, so a
			// new Player instance holds the restored name.
			Host.Click("ok");
			Assert.True(TestGame.Logged("[DialogManager] 機種変更コードの入力に成功しました。データを復元します。"));
			Assert.NotSame(before, TestGame.Find<Player>());
			Assert.Equal("ポチ", TestGame.Find<Player>().GetPlayerName());
			Assert.Contains("ポチ", TestGame.Screen());
			Assert.Equal(0, Debug.ErrorCount);
		}
	}

	[Fact]
	public void J19_UnknownCodeFailedRequestOrNonJsonReplyGiveTheErrorDialog()
	{
		using (new StandInServer())
		{
			TestGame.NewGame();
			TestGame.CloseDialogs();
			Host.Click("menu");
			Host.Click("data_restore");
			Host.Type("NOSUCH00");
			Host.Click("ok");
			Assert.Contains("機種変更コードの入力に失敗しました。", Dialogs());
			Assert.Equal("柴犬", TestGame.Find<Player>().GetPlayerName());
			TestGame.CloseDialogs();

			// a failed request, then a reply that isn't JSON
			TestGame.ServerUrl = "http://127.0.0.1:9";
			SaveGivesErrorDialog();
			using (new MaintenancePage())
				SaveGivesErrorDialog();
		}
	}

	static void SaveGivesErrorDialog()
	{
		TestGame.Relaunch();
		TestGame.CloseDialogs();
		Host.Click("menu");
		Host.Click("data_save");
		Host.Click("OK");
		Assert.Contains("エラーが発生しました", Dialogs());
		TestGame.CloseDialogs();
	}
}
