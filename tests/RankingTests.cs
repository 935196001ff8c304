using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// A test whose other side is its own client of the server stand-in: players it registers and games
// it reports as their phones would, through the server's pages.
public abstract class ServerTest : GameTest
{
	static readonly HttpClient http = new HttpClient();

	protected ServerTest(GameFixture fx) : base(fx) { }

	protected string Url { get { return "http://127.0.0.1:" + fx.server.HttpPort; } }

	protected string Page(string page)
	{
		return http.GetStringAsync(Url + "/" + page).Result;
	}

	protected csTextFile Get(string page)
	{
		return new csTextFile(Page(page));
	}

	protected int NewPlayer(string name, string loc = "kr")
	{
		csTextFile f = Get("login?uuid=t4-" + Guid.NewGuid().ToString("N") + "&name=" + Uri.EscapeDataString(name) + "&loc=" + loc);
		f.readScene(1);
		return f.getIntArg(0);
	}

	// A game of p1 (moving first) against p2 with these moves, ended with r (1: p1 won); returns its id.
	protected int Play(int p1, int p2, int r, params string[] moves)
	{
		int g = Get("match?p1=" + p1 + "&p2=" + p2).getIntArg(2);
		for (int i = 0; i < moves.Length; i++)
			Get("record?gid=" + g + "&side=" + (i % 2 == 0 ? 1 : 0) + "&move=" + moves[i] + "&lt=6000");
		Get("result?gid=" + g + "&r=" + r);
		return g;
	}

	// The game's result on the server, once the game's report has reached it (its requests go in turn).
	protected int Result(int g)
	{
		int r = Get("result?gid=" + g).getIntArg(1);
		for (int i = 0; i < 50 && r == GameServer.Game.NONE; i++) {
			Run("wait 0.1");
			r = Get("result?gid=" + g).getIntArg(1);
		}
		Run("wait 0.3");											// and its reply has reached the game
		return r;
	}

	// Taps twice the row object (name) whose script matches, where it shows.
	protected void DoubleTap<T>(string name, Func<T, bool> match) where T : Component
	{
		string click = "click " + name + " none";
		int i = 0;
		foreach (GameObject go in host.Objects) {
			T c = go.GetComponent<T>();
			if (go.name != name || !go.activeInHierarchy || !c || !go.GetComponent<BoxCollider>())
				continue;
			if (match(c))
				click = "click " + name + " " + i;
			i++;
		}
		Run(click, click, "wait 1");
	}
}

// The ladder ranking (csDlgRanking, csRanker) against the server's ranking page.
public class RankingTests : ServerTest
{
	public RankingTests(GameFixture fx) : base(fx) { }

	// The rows as the screen shows them, "rank|(last rank)|RP|victories|record", my own row first.
	List<string> Shown()
	{
		List<string> rows = new List<string>();
		foreach (string line in Show().Split('\n')) {
			if (line.StartsWith("text Rank: "))
				rows.Add("");
			foreach (string key in new[] { "Rank", "LSR", "RP", "Victory", "Record" })
				if (line.StartsWith("text " + key + ": "))
					rows[rows.Count - 1] += (key == "Rank" ? "" : "|") + line.Substring(line.IndexOf(':') + 2);
		}
		return rows;
	}

	static string Rank(int n) { return n > 0 ? n.ToString() : "---"; }

	// The same from the server: my rank and last rank, then a row a player.
	List<string> Ladder()
	{
		csTextFile f = Get("ranking?rid=" + csGame.my.RID + "&from=0&count=100");
		f.readScene(11);
		List<string> rows = new List<string> { f.getIntArg(0) + "|(" + Rank(f.getIntArg(1)) + ")|" + csGame.my.RP + "|" + csGame.my.Victory + "|" + csDlgRanking.getRecordString(csGame.my) };
		while (f.readNextScene()) {
			player p = new player { Win = f.getIntArg(4), Lose = f.getIntArg(6) };
			rows.Add(f.getIntArg(0) + "|(" + Rank(f.getIntArg(7)) + ")|" + f.getIntArg(1) + "|" + f.getIntArg(2) + "|" + csDlgRanking.getRecordString(p));
		}
		return rows;
	}

	[Fact]
	public void LadderListsPlayersByRpAndIsReusedFor300sAndARowOpensItsRecords()
	{
		int ann = NewPlayer("Ann", "kr"), bob = NewPlayer("Bob", "jp");
		for (int i = 0; i < 5; i++)
			Play(ann, NewPlayer("Foe" + i), 1);
		Play(ann, bob, 1);
		Play(bob, csGame.my.RID, 1);				// I lost: my rank has a last rank
		csDlgRanking.rankASP = null;
		Run("click Ranking", "wait 1");
		List<string> before = Ladder();
		Assert.Equal(before, Shown());
		csRanker row = host.Objects.Select(o => o.GetComponent<csRanker>()).First(r => r && r.one != null && r.one.Name == "Ann");
		Assert.Equal("kr", row.tLoc.renderer.material.mainTexture.name);	// her nation's flag

		Play(bob, ann, 1);
		Run("click toMainMenu", "wait 1", "click Ranking", "wait 1");
		Assert.Equal(before, Shown());						// within 300 s the list is not asked again
		Run("wait 300", "click toMainMenu", "wait 1", "click Ranking", "wait 1");
		Assert.NotEqual(before, Ladder());
		Assert.Equal(Ladder(), Shown());

		DoubleTap<csRanker>("pfRanker(Clone)", r => r.one.RID == ann);
		Assert.Equal("RecordList", host.Level);
		string s = Show();
		Assert.Contains("text Name: Ann\ntext Nation: " + csLocale.Convert2ISOToLong("kr"), s);	// her panel
		Assert.Equal(7, s.Split(new[] { " pfRecord(Clone)" }, StringSplitOptions.None).Length - 1);	// her 7 games
		Assert.Contains("text Name: Bob", s);
	}
}
