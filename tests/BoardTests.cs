using System.Collections;
using System.Threading;
using UnityEngine;
using Xunit;

// csRuleO as csBoard joins it, on the offline two-player board that the main menu opens.
public class BoardTests : GameTest
{
	const int B = csRuleO.UT_BLACK, W = csRuleO.UT_WHITE;

	public BoardTests(GameFixture fx) : base(fx)
	{
		csOption.bDoubleClick = false;
		Run("click OfflineMultiplay", "wait 4");
	}

	[Fact]
	public void OfflineGameTakesMovesByTouchAndFlips()
	{
		Assert.Equal("Ingame", host.Level);
		Assert.Equal("...BW...", Row(3));
		Run("tap 2 2");								// white moves first: no line closes here
		Assert.Equal("........", Row(2));
		Run("tap 3 3");								// a taken cell
		Assert.Contains("turn: 0", Show());
		Run("tap 2 3");
		Assert.Equal("...W....", Row(2));
		Assert.Equal("...WW...", Row(3));
		Assert.Contains("turn: 1", Show());
		Run("tap 2 2");								// black now closes the diagonal
		Assert.Equal("..BW....", Row(2));
		Assert.Equal("...BW...", Row(3));
		Run("click Exit", "click DlgButton1", "wait 1");	// restart
		Assert.Equal("...BW...", Row(3));
		Assert.Contains("turn: 0", Show());
		Run("click Exit", "click DlgButton0", "wait 4");	// back to the menu
		Assert.Equal("MainMenu", host.Level);
	}

	[Fact]
	public void AMoveFlipsInAllEightDirections()
	{
		csBoard b = Setup(1,
			B, 1, 1, B, 1, 3, B, 1, 5, B, 3, 1, B, 3, 5, B, 5, 1, B, 5, 3, B, 5, 5,
			W, 2, 2, W, 2, 3, W, 2, 4, W, 3, 2, W, 3, 4, W, 4, 2, W, 4, 3, W, 4, 4,
			W, 7, 6, W, 7, 7);
		Assert.True(b.rule.isValidMove(B, 3, 3));
		Assert.False(b.rule.isValidMove(B, 7, 5));		// a run of whites to the edge closes nothing
		Run("tap 3 3");
		Assert.Equal("..BBB...", Row(2));
		Assert.Equal(".BBBBB..", Row(3));
		Assert.Equal("..BBB...", Row(4));
		Assert.Equal(17.5f, b.getScore(false));			// black's half point
		Assert.Equal(2f, b.getScore(true));
	}

	[Fact]
	public void ASideWithNoMovePassesAndNeitherEndsTheGame()
	{
		csBoard b = Setup(4, W, 0, 0, B, 0, 1, W, 7, 0, B, 7, 1, B, 5, 5);
		Run("tap 0 2", "wait 0.5");					// black is left with no move: it passes
		Assert.Contains("turn: 6", Show());
		Assert.Contains("alarm: " + string.Format(csText.get(csText.Type.INFO_STALEMATE_NOMOVE),
			csText.get(csText.Type.RL_SIDE).Split('/')[1]), Show());
		Run("wait 3", "tap 7 2", "wait 0.5");			// neither has a move: 5 white, 1 black
		Assert.Contains("dialog: " + csText.get(csText.Type.DLG_CHOWIN_BYSCORE), Show());
		Run("click DlgButton0");

		Setup(4, W, 0, 0, B, 0, 1, B, 5, 5, B, 5, 7, B, 7, 5);
		Run("tap 0 2", "wait 0.5");					// 3 against 3: black's half point wins
		Assert.Contains("dialog: " + csText.get(csText.Type.DLG_HANWIN_BYSCORE), Show());
		Run("click DlgButton0");
	}

	[Fact]
	public void TheComputerChoosesALegalMoveAtItsDeepestSearch()
	{
		csBoard b = host.Board;
		Run("tap 2 3", "tap 2 2", "tap 2 1");
		b.rule.clone(b.ai);
		b.ai.setAIparam(0.5f, 0.5f, 0.5f, 4);
		Vector3 result = new Vector3(-2, 0, 0);
		ManualResetEvent done = new ManualResetEvent(false);
		b.ai.doAI(B, v => { result = v; done.Set(); });
		Assert.True(done.WaitOne(20000));
		ArrayList moves = b.rule.findMove(B);
		Assert.Contains(new Vector2(result.x, result.y), moves.ToArray());
		Assert.InRange(result.z, 0f, 1f);
	}
}
