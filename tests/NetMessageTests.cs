/*
 * Plays private matches against the other phone's messages sent through peer.Talk and checks how
 * csBoard takes each one. After each message the game runs a few tenths of a second, then the test
 * reads the turn, board rows, alarm or dialog from the screen. Result(gid) gives the server's
 * record of the game: 1 for a counted win, 101 for a game given up too early to count.
 */
using UnityEngine;
using Xunit;
using M = csBoard.MSG_TYPE;

// What csBoard.OnNetMessage takes from the other phone, and what it refuses.
public class NetMessageTests : MatchTest
{
	public NetMessageTests(GameFixture fx) : base(fx) { }

	[Fact]
	public void FocusMovesAPassAndAnExpiryFromTheOtherSideAreTakenAndWrongMovesRefused()
	{
		Match();
		// The payload packs the row above bit 16 and the column below it, so 2 << 16 | 3 names row
		// 2, column 3. Neither message is taken while the game stands at turn 0.
		peer.Talk(M.MOVE, 0, 2 << 16 | 2);							// my turn, not its
		peer.Talk(M.MOVE, 1, 2 << 16 | 3);
		Run("wait 0.2");
		Assert.Contains("turn: 0", Show());
		Assert.Equal("........", Row(2));
		Move(2, 3);
		peer.Talk(M.MOVEFOCUS, 4, 2);
		Run("wait 0.2");
		Assert.NotNull(host.Find("pfLightFocus(Clone)"));
		peer.Talk(M.CLEARFOCUS);
		Run("wait 0.2");
		Assert.Null(host.Find("pfLightFocus(Clone)"));
		foreach (int[] m in new[] { new[] { 1, 2, 2 }, new[] { 0, 0, 0 }, new[] { 0, 8, 2 }, new[] { 0, 2, 3 } })
			peer.Talk(M.MOVE, m[0], m[1] << 16 | m[2]);				// white's, no flip, off the board, taken
		Run("wait 0.2");
		// All four were refused, so the turn and row 2 stay as the one accepted move left them.
		Assert.Contains("turn: 1", Show());
		Assert.Equal("...W....", Row(2));
		PeerMove(2, 2);
		Move(4, 5);
		peer.Talk(M.SKIP_TURN);										// it passes
		Run("wait 0.2");
		string s = Show();
		// A pass advances the turn like a move: three moves and the pass bring it from 0 to 4.
		Assert.Contains("turn: 4", s);
		Assert.Contains("alarm: " + string.Format(csText.get(csText.Type.INFO_STALEMATE_NOMOVE), csText.get(csText.Type.RL_SIDE).Split('/')[1]), s);
		peer.Talk(M.EXPIRED, peer.Rid);								// its clock ran out
		Run("wait 0.5");
		// The other side's clock running out ends the game as a win here, and the server counts
		// it.
		Assert.Equal(T(csText.Type.DLG_CHOWIN) + T(csText.Type.INFO_TIMEOUT), Line("dialog: "));
		Assert.Equal(1, Result(gid));
	}

	[Fact]
	public void AGiveUpBeforeTheFourthMoveIsDiscardedAndAfterItWinsAndEndsTheReGame()
	{
		Match();
		peer.Talk(M.QUIT, peer.Rid, (int)csBoard.QUIT_TYPE.GIVEUP);
		Run("wait 0.5");
		// A give-up at turn 0 closes the game with no dialog.
		Assert.Null(Line("dialog: "));
		Assert.Equal(101, Result(gid));

		Match();
		Run("click Exit");											// my give-up is a plain exit so early
		Assert.Equal(csText.get(csText.Type.DLG_EXIT), Line("dialog button DlgButton0: "));
		Run("click DlgButton0", "wait 1");
		// The exit still sends the other side a QUIT of type GIVEUP under this player's RID.
		Talked(M.QUIT, csGame.my.RID, (int)csBoard.QUIT_TYPE.GIVEUP);
		Assert.Equal("MainMenu", host.Level);
		Assert.Equal(101, Result(gid));

		Match();
		// Four moves put the game at turn 4, so this give-up is counted as a win.
		Play("23 22 45 35");
		peer.Talk(M.QUIT, peer.Rid, (int)csBoard.QUIT_TYPE.GIVEUP);
		Run("wait 0.5");
		Assert.Equal(T(csText.Type.DLG_CHOWIN) + T(csText.Type.INFO_GIVEUP), Line("dialog: "));
		Assert.Equal(1, Result(gid));
		// Asking for a re-game after the other side has left is answered with the opponent-quit
		// dialog.
		Run("click DlgButton0", "click Exit", "click DlgButton1");	// a re-game: it has left
		Assert.Equal(T(csText.Type.REGAME_OPPONENT_QUIT), Line("dialog: "));
	}

	[Fact]
	public void AReadyFromTheOtherSideAtAnotherTurnSyncsMyBoardFromTheServer()
	{
		Match();
		Move(2, 3);
		Record(2, 2);												// its move, whose message was lost
		// The READY names turn 2 while this board stands at turn 1. Afterwards row 2 holds both
		// pieces and the turn is 2.
		peer.Talk(M.READY, peer.Rid, 2);							// it comes back
		Run("wait 1");
		string s = Show();
		Assert.Contains("alarm: " + csText.get(csText.Type.INFO_TEXT).Split('/')[3], s);
		Assert.Contains("turn: 2", s);
		Assert.Equal("..BW....", Row(2));
		Move(4, 5);													// and play goes on
	}

	[Fact]
	public void WhenTheOtherSideHasNoMoveOnlyItsPassIsCounted()
	{
		Match();
		Play("23 22 21 11 32 20 00 24 10 42 30");					// black, the other side, has no move now
		peer.Talk(M.SKIP_TURN);
		Run("wait 0.2");
		// The other side's pass moves the turn from 11 to 12, and the next move is this side's.
		Assert.Contains("turn: 12", Show());
		Move(2, 5);
	}

	[Fact]
	public void LeavingWhileTheOtherSideIsGoneCountsTheWinItsWaitWouldGive()
	{
		Match();
		Play("23 22 45 35");
		// The other side drops off before the exit.
		peer.Dispose();
		Run("wait 0.5", "click Exit", "click DlgButton0", "wait 1");	// no 30 s wait
		Assert.Equal("MainMenu", host.Level);
		// Leaving now counts as a win and clears nGameRID.
		Assert.Equal(1, Result(gid));
		Assert.Equal(0, csGame.nGameRID);
	}
}
