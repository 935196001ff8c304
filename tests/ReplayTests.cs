using System.Linq;
using UnityEngine;
using Xunit;

// A record's replay on the board (csBoard in replay), opened from the record list.
public class ReplayTests : ServerTest
{
	// Fourteen moves of a real game, white (player 1) first, and the rows 3 to 6 they leave.
	static readonly string[] MOVES = "1,4,5|0,5,3|1,4,2|0,5,1|1,4,1|0,3,5|1,6,0|0,5,2|1,5,4|0,6,1|1,3,2|0,5,0|1,4,0|0,5,5".Split('|');
	const string START = "...BW...|...WB...|........|........", AFTER1 = "...BW...|...WWW..|........|........",
		AFTER3 = "...BW...|..WWWW..|...B....|........", AFTER10 = "...BBB..|.WWBBW..|.WBWW...|WB......",
		AFTER11 = "..WBBB..|.WWWBW..|.WBWW...|WB......", AFTER14 = "..WBBB..|WWWWBB..|WBBBBB..|WB......";

	public ReplayTests(GameFixture fx) : base(fx)
	{
		csGame.nUsedTurn = 0;
		csOption.bDoubleClick = false;
	}

	string Board() { return string.Join("|", Enumerable.Range(3, 4).Select(r => Row(r))); }

	string Open(int record)
	{
		DoubleTap<csRecord>("pfRecord(Clone)", r => r.idRecord == record);
		return Show();
	}

	[Fact]
	public void ControlsStepThroughTheRealMovesAndAMoveMarksItModified()
	{
		int kim = NewPlayer("Kim");
		int g = Play(csGame.my.RID, kim, -1, MOVES);
		Run("click RecordList", "wait 1");
		string s = Open(g);
		Assert.Equal("Ingame", host.Level);
		Assert.EndsWith(" " + csSideInfo.ShortName(csGame.my.Name, 10), s.Split('\n').First(l => l.StartsWith("text P1Label: ")));
		Assert.Matches("text P2Label: .* Kim\n", s);
		Assert.Contains("text MoveCounter: 0/14", s);
		Assert.Equal(START, Board());

		Run("click Forward");
		Assert.Equal(AFTER1, Board());
		Run("click Forward10");
		Assert.Equal(AFTER11, Board());
		Run("click Backward");
		Assert.Equal(AFTER10, Board());
		Run("click Forward10");									// stops at the end
		Assert.Equal(AFTER14, Board());
		Assert.Contains("text MoveCounter: 14/14", Show());
		Run("click Backward10", "click Backward");
		Assert.Equal(AFTER3, Board());
		Run("click Rewind");
		Assert.Equal(START, Board());

		Run("click AutoReplay", "wait 3.2", "click AutoReplay");	// a move a second
		Assert.Equal(AFTER3, Board());
		Run("click ReplaySpeed");
		Assert.Contains("text Delay: 10", Show());
		Run("click ReplaySpeed", "click ReplaySpeed", "click ReplaySpeed");	// 10, 5, 2, 1
		Assert.Contains("text Delay: 1\n", Show());

		Run("click Rewind", "tap 4 5");							// the recorded move goes on with the record
		Assert.Contains("text MoveCounter: 1/14", Show());
		Assert.Equal(Color.white, host.Board.mtMoveCounter.sft.FontColor);
		Run("tap 5 3", "tap 6 2");								// then white leaves it
		Assert.Contains("text MoveCounter: 3/3", Show());
		Assert.Equal(Color.red, host.Board.mtMoveCounter.sft.FontColor);
		Run("click Backward", "click Forward");					// backward to where it left restores the record
		Assert.Contains("text MoveCounter: 3/14", Show());
		Assert.Equal(AFTER3, Board());
		Assert.Equal(Color.white, host.Board.mtMoveCounter.sft.FontColor);

		Run("click Exit", "click DlgButton0", "wait 1");
		Assert.Equal("RecordList", host.Level);
	}

	[Fact]
	public void ARecordOutsideTheFreeReplaysOpensItsPurchaseDialog()
	{
		int g = Play(csGame.my.RID, NewPlayer("Lee"), 1, MOVES[0]);
		csGame.nUsedTurn = 11;										// past the ten free replays
		Run("click RecordList", "wait 1");
		string s = Open(g);
		Assert.Equal("RecordList", host.Level);
		Assert.Contains("dialog: " + string.Format(csText.get(csText.Type.IAP_REPLAY_END), 30).Replace("\n", "\\n"), s);
		Run("click DlgButton0", "wait 0.5");						// no store: the purchase is unavailable
		Assert.Contains("dialog: " + csText.get(csText.Type.DLG_NETWORKFAIL).Replace("\n", "\\n"), Show());
	}
}
