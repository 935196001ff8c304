using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using M = csBoard.MSG_TYPE;

// The other phone of a match: a client of the server's real-time port (frames as PAGES.md says).
public class Peer : IDisposable
{
	public const int HELLO = 1, FIND = 2, TALK = 3, CONTENTS = 4, MATCHED = 6, DISCONNECTED = 7;
	public class F { public int Kind; public int[] I; public byte[] B; }
	readonly TcpClient tcp;
	readonly List<F> got = new List<F>();
	public readonly int Rid;

	public Peer(int port, int rid)
	{
		Rid = rid;
		tcp = new TcpClient("127.0.0.1", port);
		new Thread(Read) { IsBackground = true }.Start();
	}

	// MATCHED: gameRID, RID1, RID2; TALK: type, p1, p2, p3 + data; CONTENTS: rid, type + raw; DISCONNECTED: rid.
	void Read()
	{
		try {
			BinaryReader r = new BinaryReader(tcp.GetStream());
			while (true) {
				BinaryReader b = new BinaryReader(new MemoryStream(r.ReadBytes(r.ReadInt32())));
				F f = new F { Kind = b.ReadInt32() };
				List<int> i = new List<int> { b.ReadInt32() };
				for (int n = f.Kind == TALK ? 3 : f.Kind == CONTENTS ? 1 : 0; n > 0; n--) i.Add(b.ReadInt32());
				for (int p = f.Kind == MATCHED ? 0 : 2; p < 2; p++) {
					i.Add(b.ReadInt32()); b.ReadInt32(); b.ReadInt32(); b.ReadBytes(b.ReadInt32());
				}
				if (f.Kind == TALK || f.Kind == CONTENTS) f.B = b.ReadBytes(b.ReadInt32());
				f.I = i.ToArray();
				lock (got) got.Add(f);
			}
		} catch (Exception) { }
	}

	public void Send(int kind, params object[] fields)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(0); w.Write(kind);
		foreach (object o in fields)
			if (o is byte[] b) { w.Write(b.Length); w.Write(b); } else w.Write((int)o);
		w.Seek(0, SeekOrigin.Begin); w.Write((int)ms.Length - 4);
		tcp.GetStream().Write(ms.ToArray());
	}

	public void Talk(M t, int p1 = 0, int p2 = 0) { Send(TALK, (int)t, p1, p2, 0, 0, new byte[0]); }

	public void Clear() { lock (got) got.Clear(); }

	public F Take(Func<F, bool> m) { lock (got) { F f = got.FirstOrDefault(m); got.Remove(f); return f; } }

	public void Dispose() { tcp.Close(); }
}

// A match of my phone against the test's own client (Peer) through the server stand-in.
public abstract class MatchTest : ServerTest, IDisposable
{
	protected Peer peer;
	protected int gid;
	readonly bool bDouble = csOption.bDoubleClick;

	protected MatchTest(GameFixture fx) : base(fx) { }

	public virtual void Dispose()
	{
		if (peer != null) peer.Dispose();
		fx.server.AiWait = 1;
		csOption.bDoubleClick = bDouble;
	}

	protected static string T(csText.Type t) { return csText.get(t).Replace("\n", "\\n"); }

	protected string Line(string start)
	{
		return Show().Split('\n').FirstOrDefault(l => l.StartsWith(start))?.Substring(start.Length);
	}

	// The game on the server that rid plays, once it holds this many moves (its requests go in turn).
	protected csTextFile Current(int rid, int moves)
	{
		csTextFile cur = Get("current?rid=" + rid);
		for (int i = 0; i < 50 && !(cur.readScene(49) && cur.getIntArg(1) == moves); i++) {
			Run("wait 0.1");
			cur = Get("current?rid=" + rid);
		}
		Assert.True(cur.readScene(49));
		Assert.Equal(moves, cur.getIntArg(1));
		return cur;
	}

	// The next frame the peer got that matches, waiting for it while the game runs.
	protected Peer.F Await(Func<Peer.F, bool> m)
	{
		for (int i = 0; i < 50; i++) {
			Peer.F f = peer.Take(m);
			if (f != null) return f;
			Run("wait 0.1");
		}
		throw new Xunit.Sdk.XunitException("the peer got no such frame");
	}

	protected Peer.F Talked(M t, params int[] p)
	{
		return Await(f => f.Kind == Peer.TALK && f.I[0] == (int)t && p.Select((v, i) => f.I[i + 1] == v).All(x => x));
	}

	// Start on the menu pairs me (first, so player 1, white) with the peer; the READY handshake follows.
	protected void Match()
	{
		if (peer != null) peer.Dispose();
		if (host.Level != "MainMenu") {
			csGame.popup = null;
			Application.LoadLevel("MainMenu");
			Run("wait 1");
		}
		fx.server.AiWait = 60;
		Play(NewPlayer("Foe"), csGame.my.RID, 1);					// a loss: no finals win opens the ceremony
		csGame.nStar = csGame.MAX_STAR;
		csOption.bDoubleClick = true;
		peer = new Peer(fx.server.RtPort, NewPlayer("Rival"));
		Run("click Start", "wait 1");
		peer.Send(Peer.FIND, peer.Rid, 0);
		gid = Await(f => f.Kind == Peer.MATCHED).I[0];
		Talked(M.READY, csGame.my.RID, 0);
		Assert.Equal("Ingame", host.Level);
		Assert.True(host.Board.IsShown(csBoard.DLG_TYPE.DLG_WAIT_ENTER));
		Assert.Equal(csBoard.PLAYER_TYPE.NONE, csBoard.player1);
		peer.Talk(M.READY, peer.Rid, 0);
		Run("wait 0.2");
		Assert.False(host.Board.IsShown(csBoard.DLG_TYPE.DLG_WAIT_ENTER));
		Assert.Equal(csBoard.PLAYER_TYPE.LOCAL, csBoard.player1);
		Assert.Equal(csBoard.PLAYER_TYPE.REMOTE, csBoard.player2);
		Assert.Equal(gid, csGame.nGameRID);
	}

	// My move (two taps) as the peer sees it.
	protected void Move(int r, int c)
	{
		Run("tap " + r + " " + c, "tap " + r + " " + c);
		Talked(M.MOVE, 1, r << 16 | c);
	}

	// The peer's move (black) on the server as its phone reports it, once my move before it is there.
	protected void Record(int r, int c)
	{
		for (int i = 0; i < 20 && Get("record?gid=" + gid + "&side=0&lt=5000&move=0," + r + "," + c).getIntArg(2) == 0; i++)
			Run("wait 0.1");
	}

	protected void PeerMove(int r, int c)
	{
		peer.Talk(M.MOVE, 0, r << 16 | c);
		Record(r, c);
		Run("wait 0.2");
	}

	// Moves "rc" alternately from white (mine), e.g. "23 22 45".
	protected void Play(string moves, bool bWhite = true)
	{
		foreach (string m in moves.Split(' ')) {
			if (bWhite) Move(m[0] - '0', m[1] - '0'); else PeerMove(m[0] - '0', m[1] - '0');
			bWhite = !bWhite;
		}
	}
}

// Issue 5: real-time play against the computer and against another player.
public class RealTimeTests : MatchTest
{
	public RealTimeTests(GameFixture fx) : base(fx) { }

	static int Count(string s, char c) { return s.Count(x => x == c); }

	// Start on the menu, after a loss (no finals win opens the ceremony): the computer, one tap a move.
	void StartComputerGame()
	{
		Play(NewPlayer("Foe"), csGame.my.RID, 1);
		csGame.nStar = csGame.MAX_STAR;
		csOption.bDoubleClick = false;
		Run("click Start", "wait 2");
	}

	[Fact]
	public void TheComputerIsFoundByStartAndPlaysLegalMovesOnItsThread()
	{
		StartComputerGame();
		Assert.Equal("Ingame", host.Level);
		Assert.Matches("Computer$", Line("text P2Label: "));
		Assert.Equal(csBoard.PLAYER_TYPE.AI, csBoard.player2);
		string t = Line("text P1Time: ");
		Run("wait 2");
		Assert.True(string.CompareOrdinal(Line("text P1Time: "), t) < 0);	// my clock runs, the computer's waits
		Assert.Equal("05:00", Line("text P2Time: "));
		Run("tap 2 3");
		string before = string.Concat(Enumerable.Range(0, 8).Select(Row));
		for (int i = 0; i < 150 && host.Board.rule.nTurn < 2; i++) Run("wait 0.1");	// its thread sleeps up to 3 s, then searches
		string after = string.Concat(Enumerable.Range(0, 8).Select(Row));
		int flips = Count(before, 'W') - Count(after, 'W');
		Assert.True(flips > 0 && Count(after, 'B') == Count(before, 'B') + flips + 1);	// a legal black move
		Assert.Equal(1, Enumerable.Range(0, 64).Count(i => before[i] == '.' && after[i] == 'B'));
		Assert.True(host.Board.p2Clock.Get() < 6240);				// its clock ran while it thought
		csTextFile cur = Current(csGame.my.RID, 2);					// both moves on the server
		Run("click Exit", "click DlgButton0", "wait 1");			// left before the fourth move: discarded
		Assert.Equal(101, Result(cur.getIntArg(0)));
	}

	// Issue 9: the lowered chat log lies over no cell, on my view nor on the turned one of player 2's phone.
	[Fact]
	public void EveryCellIsTouchedClearOfTheLoweredChatLogAndTheCornerIsPlayed()
	{
		StartComputerGame();
		csBoard b = host.Board;
		RaycastHit hit;
		foreach (float turn in new[] { 180f, 0f }) {
			b.transform.rotation = Quaternion.Euler(0, turn, 0);		// as CheckView turns it
			for (int i = 0; i < 64; i++)
				Assert.False(Physics.Raycast(Camera.main.ScreenPointToRay(Host.GameHost.CellOnScreen(b, i / 8, i % 8)), out hit, Mathf.Infinity, 1 << 8),
					turn + " " + i / 8 + " " + i % 8);
		}
		Setup(0, csRuleO.UT_WHITE, 5, 2, csRuleO.UT_BLACK, 6, 1,
			csRuleO.UT_BLACK, 3, 3, csRuleO.UT_WHITE, 3, 4);			// black keeps a move: the game goes on
		Run("tap 7 0");
		Assert.Equal("W.......", Row(7));
		Assert.Equal(".W......", Row(6));
		Run("click MsgMin", "wait 2");								// opened, then lowered again: its strip stays
		Assert.True(csMsgLogDialog.bMaximized);
		Run("click MsgMin", "wait 2");
		Assert.False(csMsgLogDialog.bMaximized);
		Assert.InRange(Camera.main.WorldToScreenPoint(host.Find("MsgMin").transform.position).y, 0f, 480f);
		Run("click Exit", "click DlgButton0", "wait 1");
	}

	[Fact]
	public void AMatchHandshakesMovesWithFocusEndsWithTheResultOnBothSidesAndIsPlayedAgain()
	{
		Match();
		int won = csGame.my.Win;
		Run("tap 2 3");
		Talked(M.NEXTFOCUS, 2, 3);									// my focus mark on the other side
		Run("tap 2 3");
		Talked(M.MOVE, 1, 2 << 16 | 3);
		Talked(M.LEFTTIME, csGame.my.RID);
		peer.Talk(M.NEXTFOCUS, 2, 2);
		Run("wait 0.2");
		Assert.Contains("sound: Board: PlayOneShot light", Show());	// its focus mark on mine
		PeerMove(2, 2);
		Assert.Equal("..BW....", Row(2));
		Play("45 35 25 13 03 24 21");
		Assert.StartsWith(T(csText.Type.DLG_CHOWIN_BYSCORE), Line("dialog: "));
		Run("wait 0.5");
		Assert.Equal(1, Result(gid));
		for (int i = 0; i < 50 && csGame.my.Win == won; i++) Run("wait 0.1");	// my record comes with the next reply
		Assert.Equal(won + 1, csGame.my.Win);
		csTextFile rec = Get("records?rid=" + peer.Rid);
		Assert.True(rec.readScene(2));
		Assert.Equal(1, rec.getIntArg(2));							// its loss

		Run("click DlgButton0");
		foreach (csBoard.REGAME a in new[] { csBoard.REGAME.No, csBoard.REGAME.Not_Enough_Star }) {
			Run("click Exit", "click DlgButton1");					// re-game
			Assert.True(host.Board.IsShown(csBoard.DLG_TYPE.DLG_WAIT4REGAME));
			Talked(M.ReqReGame, csGame.my.RID);
			peer.Talk(M.AckReGame, (int)a);
			Run("wait 0.2");
			Assert.Equal(T(a == csBoard.REGAME.No ? csText.Type.REGAME_DECLINED : csText.Type.REGAME_NOT_ENOUGH_STAR), Line("dialog: "));
			Run("click DlgButton0");
		}
		int bought = csGame.my.Purchased;							// the won game's city may have added stars
		csGame.nStar = csGame.my.Purchased = 0;
		peer.Talk(M.ReqReGame, peer.Rid);
		Talked(M.AckReGame, (int)csBoard.REGAME.Not_Enough_Star);	// I have no star
		csGame.nStar = csGame.MAX_STAR;
		csGame.my.Purchased = bought;
		peer.Talk(M.ReqReGame, peer.Rid);
		Run("wait 0.2", "click DlgButton1");						// I say yes
		Talked(M.AckReGame, (int)csBoard.REGAME.OK);
		Run("click Exit", "click DlgButton1");						// and ask myself: yes starts a new game
		Talked(M.ReqReGame);
		peer.Talk(M.AckReGame, (int)csBoard.REGAME.OK);
		int g2 = Talked(M.RestartGame).I[1];
		Run("wait 0.2");
		Assert.True(g2 > gid);
		Assert.Equal(g2, csGame.nGameRID);
		Assert.Equal("...BW...", Row(3));
		Assert.Contains("turn: 0", Show());

		gid = g2;													// the opponent leaves mid-game
		Play("23 22 45 35");
		peer.Dispose();
		Run("wait 0.5");
		Assert.True(host.Board.IsShown(csBoard.DLG_TYPE.DLG_DISCONNECT_OPPONENT));
		Run("wait 30");
		Assert.Equal(T(csText.Type.DLG_CHOWIN) + T(csText.Type.INFO_GIVEUP), Line("dialog: "));
		Assert.Equal(1, Result(g2));
	}

	[Fact]
	public void APassAndLeftTimesReachTheOtherSideAndAGiveUpIsConfirmed()
	{
		Match();
		Play("23 22 54 13 03 04 11 02");							// white has no move now
		Talked(M.SKIP_TURN);
		Assert.Contains("alarm: " + string.Format(csText.get(csText.Type.INFO_STALEMATE_NOMOVE), csText.get(csText.Type.RL_SIDE).Split('/')[0]), Show());
		PeerMove(2, 0);
		Assert.Contains("turn: 10", Show());
		peer.Clear();
		Run("wait 7");
		int lt = Talked(M.LEFTTIME, csGame.my.RID).I[2];			// my left time every 10 s, since the pass
		Assert.InRange(lt - host.Board.p1Clock.Get(), 0, 16);
		peer.Talk(M.LEFTTIME, peer.Rid, 3000);						// 187.5 s: 97.5 s and three periods
		Run("wait 0.2");
		Assert.Equal("01:38", Line("text P2Time: "));
		Assert.Equal("3", Line("text P2Extend: "));

		Run("click Exit", "click DlgButton0");						// give up, then confirm
		Assert.True(host.Board.IsShown(csBoard.DLG_TYPE.DLG_CONFIRM_GIVEUP));
		Run("click DlgButton0", "wait 1");
		Talked(M.QUIT, csGame.my.RID, (int)csBoard.QUIT_TYPE.GIVEUP);
		Assert.Equal("MainMenu", host.Level);
		Assert.Equal(-1, Result(gid));
	}

	[Fact]
	public void ClocksRunMainTimeThenThreePeriodsAndExpiryEndsTheGameOnBothSides()
	{
		Match();
		Play("23 22 45 35");
		Run("wait 280");
		Assert.Matches("00:[12]\\d", Line("text P1Time: "));
		Assert.Equal("3", Line("text P1Extend: "));
		foreach (string n in new[] { "2", "1" }) {
			Run("wait 30");
			Assert.Matches("00:[12]\\d", Line("text P1Time: "));
			Assert.Equal(n, Line("text P1Extend: "));
		}
		Move(2, 5);
		Assert.Equal("00:30", Line("text P1Time: "));				// a period used in part comes back whole
		Run("wait 383");
		Assert.Equal("0", Line("text P2Extend: "));
		Run("wait 8");												// the other's clock ran out on my board
		Assert.True(host.Board.IsShown(csBoard.DLG_TYPE.DLG_WAIT_TIMEOUTCONFIRM));
		Run("wait 6");
		Assert.Equal(T(csText.Type.DLG_CHOWIN) + T(csText.Type.INFO_TIMEOUT), Line("dialog: "));
		Assert.Equal(1, Result(gid));

		Match();													// mine runs out
		Play("23 22 45 35");
		Run("wait 392");
		Talked(M.EXPIRED, csGame.my.RID);
		Assert.Equal(T(csText.Type.DLG_HANWIN) + T(csText.Type.INFO_TIMEOUT), Line("dialog: "));
		Assert.Equal(-1, Result(gid));
	}

	[Fact]
	public void ChatTextGoesBothWaysWithItsAlarmAndPages()
	{
		Match();
		Run("click MsgMin", "wait 1", "click MsgSend", "type hello", "wait 0.2");
		Peer.F f = Await(x => x.Kind == Peer.CONTENTS);
		Assert.Equal(new[] { csGame.my.RID, 0 }, f.I);
		Assert.Equal("hello", Encoding.UTF8.GetString(f.B));
		Assert.Equal(string.Format(csText.get(csText.Type.INFO_INCOMMING_MSG), 1, 1), Line("text Title: "));
		Assert.Equal("hello", Line("text Message: "));
		peer.Send(Peer.CONTENTS, peer.Rid, 0, 0, Encoding.UTF8.GetBytes("안녕 hi"));
		Run("wait 0.2");
		string s = Show();
		Assert.Contains("text Title: " + string.Format(csText.get(csText.Type.INFO_INCOMMING_MSG), 2, 2), s);
		Assert.Contains("text From: Rival\n", s);
		Assert.Contains("text Message: 안녕 hi\n", s);
		Assert.Contains("sound: pfSpotSound(Clone): Play incomming", s);
		Run("click MsgBack");
		Assert.Equal("hello", Line("text Message: "));
		Run("click MsgBack", "wait 0.2");							// no page before the first
		s = Show();
		Assert.Contains("sound: pfSpotSound(Clone): Play ButtonFail", s);
		Assert.Contains("text Title: " + string.Format(csText.get(csText.Type.INFO_INCOMMING_MSG), 1, 2), s);
		Run("click MsgForward");
		Assert.Equal("안녕 hi", Line("text Message: "));
	}

	[Fact]
	public void AVoiceMessageFromTheServerIsPlayedInAGame()
	{
		csGame.nStar = csGame.MAX_STAR;
		Run("click Start", "wait 2");
		Assert.Equal("Ingame", host.Level);
		Show();														// the sounds so far
		byte[] pcm = new byte[16000];
		for (int i = 0; i < 8000; i++) BitConverter.GetBytes((short)(8000 * Math.Sin(i / 10.0))).CopyTo(pcm, i * 2);
		Assert.True(fx.server.SendVoice(csGame.my.RID, pcm));
		Run("wait 0.2");
		Assert.Contains("sound: Voice: Play Voice", Show());
		Run("wait 2");
		Assert.Null(host.Find("Voice"));							// gone once played
	}

	[Fact]
	public void AGameLeftByARestartComesBackWithItsMovesAndClocksAndGoesOn()
	{
		Match();
		Play("23 22 45");
		string[] rows = Enumerable.Range(0, 8).Select(Row).ToArray();
		csGame.net.Close();											// the phone's game ends
		Await(x => x.Kind == Peer.DISCONNECTED);
		// a new process: its one recovery check not yet made
		typeof(csGame).GetField("bRecoveryChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Application.LoadLevel("Intro");
		Run("wait 0.5", "key", "wait 1");
		Assert.Equal("Ingame", host.Level);
		Assert.Equal(rows, Enumerable.Range(0, 8).Select(Row).ToArray());
		Assert.Contains("turn: 3", Show());
		csTextFile cur = Get("current?rid=" + peer.Rid);
		Assert.True(cur.readScene(49));
		int s = (int)Math.Ceiling(cur.getIntArg(2) / 16f - 90);		// my left time less three periods
		Assert.Equal(string.Format("{0:00}:{1:00}", s / 60, s % 60), Line("text P1Time: "));
		Assert.Matches("03:4[123]", Line("text P2Time: "));			// 5000/16 s less three periods, running
		Talked(M.READY, csGame.my.RID, 3);
		peer.Talk(M.READY, peer.Rid, 3);
		PeerMove(3, 5);
		Assert.Contains("turn: 4", Show());
		Move(2, 5);
		Current(peer.Rid, 5);
	}
}
