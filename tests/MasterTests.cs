/*
 * Checks the CSV-backed master tables: lookups by id with their fallback, weighted random picks,
 * and the parsing done by MasterTableBase on a temporary file. The third test points
 * Resources.Root at a temp folder and restores it in finally, so later tests read the real tables
 * again.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MasterTests
{
	[Fact]
	public void J22_TablesLoadFromTheirCsvAndAnswerById()
	{
		TestGame.NewGame();
		Assert.Equal("のんびり柴日和", BgmMasterManager.Instance.Get(1).name);
		Assert.True(BgmMasterManager.Instance.Get(1).isDefaultOpen);
		Assert.Equal("bg/walk_1", WalkMasterManager.Instance.Get(1).bg);
		Assert.Equal(3, ItemMasterManager.Instance.Get(3).itemId);
		Assert.Equal("otete", TrickMasterManager.Instance.Get(1).trigger);
		Assert.Equal(6, ShopMasterManager.Instance.GetAll().Select(m => m.type).Distinct().Count());
		Assert.Equal(500, VideoRewardPointMasterManager.Instance.GetForceFirstResult().pt);
		// an unknown id gives the first row
		Assert.Equal(1, ShopMasterManager.Instance.Get(999).shopId);
		Assert.Equal(1, TrickMasterManager.Instance.Get(999).trickId);
		// IsExist still reports the unknown id as absent, although Get falls back to a row.
		Assert.False(TrickMasterManager.Instance.IsExist(999));
	}

	[Fact]
	public void J22_WeightedPicksStayInTheirRouteAndFollowTheWeights()
	{
		TestGame.NewGame();
		// A fixed seed makes the 2000 picks repeatable, so the ratio checks below give the same
		// result on every run.
		UnityEngine.Random.InitState(7);
		var picks = Enumerable.Range(0, 2000).Select(_ => ItemMasterManager.Instance.GetRandomItem(1)).ToList();
		Assert.All(picks, m => Assert.Equal(1, m.walkId));
		var byWeight = picks.GroupBy(m => m.weight).ToDictionary(g => g.Key, g => g.Count());
		// Weight 60 should come up about 7.5 times as often as weight 8, so requiring more than 3
		// times leaves room for chance.
		Assert.True(byWeight[60] > byWeight[8] * 3);

		var rewards = Enumerable.Range(0, 2000).Select(_ => VideoRewardPointMasterManager.Instance.GetRandomResult().pt).ToList();
		Assert.True(rewards.Count(p => p == 15) > rewards.Count(p => p == 1000) * 5);
		Assert.Contains(1000, rewards);
	}

	[Fact]
	public void MasterTableBase_JoinsQuotedLinesAndSkipsRowsOfTheWrongWidth()
	{
		string root = Resources.Root;
		string dir = Path.Combine(Path.GetTempPath(), "master-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		try
		{
			// Row 1 has a quoted line break, row 2 has seven fields for six headers, then comes a
			// blank line, row 3 is plain and row 4 has a quoted comma; only rows 1, 3 and 4 load.
			File.WriteAllText(Path.Combine(dir, "Items.csv"),
				"itemId,rarity,name,description,walkId,weight\r\n" +
				"1,1,石,\"丸い\n石\",1,5\r\n" +
				"2,2,too,many,columns,1,5\r\n" +
				"\r\n" +
				"3,3,枝,細い,1,2\r\n" +
				"4,1,葉,\"緑の,葉\",1,3\r\n");
			Resources.Root = dir;
			Debug.Lines.Clear();
			var table = new MasterTableBase<ItemMaster>();
			table.Load("Items");

			Assert.Equal(new[] { 1, 3, 4 }, table.All.Select(m => m.itemId));
			Assert.Equal("丸い\n石", table.All[0].description);
			Assert.Equal("緑の,葉", table.All[2].description);
			Assert.Equal(2, table.All[1].weight);
			Assert.Contains(Debug.Lines, l => l.StartsWith("[Warning]") && l.Contains("2,2,too,many"));
		}
		finally
		{
			Resources.Root = root;
			Directory.Delete(dir, true);
		}
	}
}
