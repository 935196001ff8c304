using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// One game a process: the host and the server stand-in are started once, and the tests of the
// collection share them, each going on from the main menu.
public class GameFixture : IDisposable
{
	public readonly GameServer.Server server = new GameServer.Server(0) { AiWait = 1 };
	public readonly GameHost host = new GameHost();
	public readonly string prefs = Path.Combine(Path.GetTempPath(), "othello-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	public GameFixture()
	{
		server.Start();
		host.Start("http://127.0.0.1:" + server.HttpPort, prefs);
	}

	public void Dispose()
	{
		server.Stop();
		File.Delete(prefs);
	}
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

[Collection("game")]
public abstract class GameTest
{
	protected readonly GameFixture fx;
	protected GameHost host { get { return fx.host; } }

	protected GameTest(GameFixture fx)
	{
		this.fx = fx;
		if (host.Level == "Intro" || host.Level == "TOU2015") {
			Run("wait 4");
			if (host.Level == "TOU2015")
				Run("click Accept", "wait 4");
			if (host.Find("GuestSignIn"))
				Run("click GuestSignIn", "wait 1");
		}
		csGame.popup = null;
		Application.LoadLevel("MainMenu");		// a dialog left open by an earlier test goes with its level
		Run("wait 1");
	}

	// Runs commands, failing on an error line, and returns what the last one printed.
	protected string Run(params string[] commands)
	{
		string r = null;
		foreach (string c in commands) {
			r = host.Run(c);
			Assert.False(r.StartsWith("error"), c + ": " + r);
		}
		return r;
	}

	protected string Show() { return host.Show(); }

	// The screen once it shows text, the game running up to seconds for it (a server's reply comes in its own time).
	protected string Until(string text, float seconds = 5)
	{
		string s = Show();
		for (int i = 0; i < seconds * 10 && !s.Contains(text); i++) {
			Run("wait 0.1");
			s = Show();
		}
		return s;
	}

	// An empty board with these pieces, placed as the board places a move, at turn nTurn.
	protected csBoard Setup(int nTurn, params int[] pieces)
	{
		csBoard b = host.Board;
		b.rule.reset();
		foreach (piece p in b.pcs) UnityEngine.Object.Destroy(p.go);
		b.pcs.Clear();
		for (int i = 0; i < pieces.Length; i += 3)
			b.updateMove(pieces[i], pieces[i + 1], pieces[i + 2]);
		b.rule.nTurn = nTurn;
		Run("wait 0.2");
		return b;
	}

	// The board's cells as the show command prints them, row by row.
	protected string Row(int r)
	{
		foreach (string line in Show().Split('\n'))
			if (line.StartsWith("board " + r + ":"))
				return line.Substring(line.IndexOf(':') + 1).Trim();
		return null;
	}
}
