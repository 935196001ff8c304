using System;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Private matches by invitation through the Google Play room (csRealTimeManager): the other phone's
// part in the room is played by the host's commands, its part on the server by the test's own client.
public class InviteTests : ServerTest, IDisposable
{
	public InviteTests(GameFixture fx) : base(fx) { }

	public void Dispose()
	{
		csGame.popup = null;
		Application.LoadLevel("MainMenu");
		Run("wait 0.5");
		if (csGame.typeLogIn == csGame.LOGIN_TYPE.GooglePlay)
			Run("click Option", "click SIGN_OUT", "click MAINMENU", "wait 1");
		if (host.Find("GuestSignIn"))
			Run("click GuestSignIn", "wait 1");
		csGame.nStar = csGame.MAX_STAR;
		csGame.setUserData();
	}

	// The other phone on the server's real-time port: frames of 32-bit little-endian ints.
	sealed class Phone : IDisposable
	{
		readonly TcpClient c;
		readonly int rid;

		public Phone(int port, int rid, int ridInviter)
		{
			c = new TcpClient("127.0.0.1", port);
			this.rid = rid;
			Send(2, rid, ridInviter);								// FIND, naming the other back
		}

		public void Ready() { Send(3, 0, rid, 0, 0, 0, 0); }		// TALK READY at turn 0, no data

		void Send(params int[] v)
		{
			byte[] b = new byte[4 + 4 * v.Length];
			BitConverter.GetBytes(4 * v.Length).CopyTo(b, 0);
			for (int i = 0; i < v.Length; i++)
				BitConverter.GetBytes(v[i]).CopyTo(b, 4 + 4 * i);
			c.GetStream().Write(b, 0, b.Length);
		}

		public void Dispose() { c.Close(); }
	}

	void SignIn()
	{
		Run("click Option", "click SIGN_OUT", "click MAINMENU", "wait 1", "click GooglePlusSignIn", "wait 1");
		csGame.nStar = csGame.MAX_STAR;
	}

	static string Esc(csText.Type t) { return csText.get(t).Replace("\n", "\\n"); }

	string Room() { return Run("room"); }

	int SentMine() { return Room().Split('\n').Count(l => l == "room sent: " + csGame.my.RID); }

	// Whether the alarm shows within a few seconds (alarms queued before it show first).
	bool Alarm(csText.Type t)
	{
		string alarm = "alarm: " + Esc(t) + "\n";
		return Until(alarm, 8).Contains(alarm);
	}

	// The other's RID comes into the room: the server pairs us and the board starts, both ready.
	int Match(Phone other, int opp)
	{
		Run("peer " + opp);
		for (int i = 0; i < 50 && (host.Level != "Ingame" || host.Board == null); i++) Run("wait 0.1");
		Assert.Equal("Ingame", host.Level);
		Assert.True(host.Board.bPrivateGame);
		other.Ready();
		for (int i = 0; i < 50 && Show().Contains("dialog:"); i++) Run("wait 0.1");
		Assert.DoesNotContain("dialog:", Show());
		return csGame.nGameRID;
	}

	[Fact]
	public void AnInviteOpensTheRoomAndTheAcceptedOnePlaysAPrivateMatch()
	{
		SignIn();
		Run("click GooglePlusMultiplay");
		Assert.Contains("room: waiting", Room());
		Assert.Contains("dialog: " + Esc(csText.Type.GP_MATCH_WAIT), Show());
		Run("declined");
		Assert.True(Alarm(csText.Type.GP_MATCH_DECLINED));
		Assert.DoesNotContain("dialog:", Show());
		Assert.Contains("room: none", Room());
		Run("click GooglePlusMultiplay", "click DlgButton0");		// cancelled while it waits
		Assert.True(Alarm(csText.Type.GP_MATCH_CANCELED));
		Assert.Contains("room: none", Room());

		int opp = NewPlayer("Friend"), sent = SentMine();
		Run("click GooglePlusMultiplay", "accepted");
		Assert.Contains("room: connected", Room());
		Assert.Equal(sent + 1, SentMine());							// my RID crossed the room
		Assert.True(Alarm(csText.Type.GP_MATCH_ACCEPTED));
		using (Phone other = new Phone(fx.server.RtPort, opp, csGame.my.RID)) {
			int gid = Match(other, opp);
			Assert.Equal(csGame.MAX_STAR - 1, csGame.nStar);		// the inviter pays a star
			Assert.Equal(new[] { csGame.my.RID, opp }.OrderBy(r => r), new[] { csBoard.p1.RID, csBoard.p2.RID }.OrderBy(r => r));
			host.Board.rule.nTurn = 4;								// past the opening, where a give-up counts
			Run("click Exit", "click DlgButton0", "click DlgButton0", "wait 1");
			Assert.Equal(GameServer.Game.DISCARD, Result(gid));		// discarded, not counted
		}
		Assert.Equal("MainMenu", host.Level);
		Assert.Contains("room: none", Room());
	}

	[Fact]
	public void AnInvitationIsCountedAndJoinedFromTheInboxOrFromOutsideTheGame()
	{
		SignIn();
		int opp = NewPlayer("Inviter"), sent = SentMine();
		Run("invited");
		Assert.True(Alarm(csText.Type.GP_MATCH_INCOMING));
		Assert.Contains("text mtInvitation: 1\n", Show());
		Run("click GooglePlusMultiplay");							// from the inbox
		Assert.DoesNotContain("text mtInvitation:", Show());
		Assert.Contains("room: connected", Room());
		Assert.Equal(sent + 1, SentMine());
		using (Phone other = new Phone(fx.server.RtPort, opp, csGame.my.RID)) {
			Match(other, opp);
			Assert.Equal(csGame.MAX_STAR, csGame.nStar);			// the invited one plays free
			Run("click Exit", "click DlgButton0", "wait 1");
		}
		Assert.Equal("MainMenu", host.Level);
		Assert.Contains("room: none", Room());

		csGame.nStar = 0;											// joining needs no star
		csGame.setUserData();
		sent = SentMine();
		Application.LoadLevel("Intro");
		Run("wait 0.3", "invited accepted");						// accepted on the phone's notice
		Assert.Equal("MainMenu", host.Level);						// the intro's wait skipped
		Run("wait 0.5");
		Assert.Contains("room: connected", Room());
		Assert.Equal(sent + 1, SentMine());
		Assert.Null(csGame.mAcceptedInvitation);
		Run("invited accepted", "wait 0.5");						// another, while that room is still connected
		Assert.Equal(sent + 2, SentMine());
	}

	[Fact]
	public void SigningOutLeavesTheRoom()
	{
		SignIn();
		Run("click GooglePlusMultiplay", "accepted", "wait 0.5");
		Assert.Contains("room: connected", Room());
		Run("click Option", "click SIGN_OUT", "click MAINMENU", "wait 1");
		Assert.Contains("room: none", Room());
		Assert.Null(csRealTimeManager.Instance);
	}

	[Fact]
	public void AGuestOrAPlayerWithoutStarsCannotInvite()
	{
		Run("invited accepted", "wait 0.5");						// a guest's accepted invitation is refused
		Assert.Contains("dialog: " + Esc(csText.Type.GUEST_DONTDOTHAT), Show());
		Assert.Contains("room: none", Room());
		Run("click DlgButton0");
		SignIn();
		csGame.nStar = 0;
		csGame.my.Purchased = 0;
		Run("click GooglePlusMultiplay");
		Assert.Contains("dialog: " + Esc(csText.Type.GP_MATCH_NOTENOUGHSTAR), Show());
		Assert.Contains("room: none", Room());
	}
}
