using System;
using System.Linq;
using UnityEngine;
using Xunit;

// My data as the server keeps it: the name set in the options, my board and the champions on the
// main menu, and a result the board reports.
public class ProfileTests : ServerTest, IDisposable
{
	bool bSignedIn;

	public ProfileTests(GameFixture fx) : base(fx) { }

	public void Dispose()
	{
		if (!bSignedIn)
			return;
		csGame.popup = null;
		Application.LoadLevel("MainMenu");
		Run("wait 0.5", "click Option", "click SIGN_OUT", "click MAINMENU", "wait 1", "click GuestSignIn", "wait 1");
	}

	// The "me" scene the server answers my phone's login with: RID RP LC VICTORY WIN DRAW LOSE PURCHASED RANK LASTRANK.
	csTextFile Me()
	{
		csTextFile f = Get("login?uuid=" + csGame.my.UUID);
		f.readScene(1);
		return f;
	}

	void Restart()
	{
		Application.LoadLevel("Intro");
		Run("wait 0.5", "key", "wait 1");
	}

	[Fact]
	public void ANameSetInTheOptionsReachesTheServerTheMenuAndTheRanking()
	{
		Run("click Option", "click CHANGE_NAME");					// a guest may not
		Assert.Contains("dialog: " + csText.get(csText.Type.GUEST_DONTDOTHAT).Replace("\n", "\\n"), Show());
		bSignedIn = true;
		Run("click DlgButton0", "click SIGN_OUT", "click MAINMENU", "wait 1", "click GooglePlusSignIn", "wait 1");
		Run("click Option", "click CHANGE_NAME", "type 오델로 챔피언 2026", "wait 0.5");
		Assert.Contains("text msName: 오델로 챔피\n", Show());		// 16 bytes of UTF-8 at most
		Run("click MAINMENU", "wait 1");
		Assert.Equal("오델로 챔피", Me().readNextLine());
		Assert.Contains("text tName: 오델로 챔피\n", Show());
		csDlgRanking.rankASP = null;
		Run("click Ranking", "wait 1");
		Assert.Equal(2, Show().Split(new[] { "text Name: 오델로 챔피\n" }, StringSplitOptions.None).Length - 1);	// my row and the ladder's
	}

	[Fact]
	public void MyBoardAndTheChampionsOnTheMenuComeFromTheServer()
	{
		int champ = NewPlayer("Champ");
		for (int i = 0; i < 3; i++)									// a finals won
			Play(champ, NewPlayer("Loser" + i), 1);
		foreach (int d in new[] { 1, -1 }) {						// beaten by the one below me, then beating the one above
			csTextFile me = Me();
			for (int i = 0; i < 5 && Math.Sign(me.getIntArg(8) - me.getIntArg(9)) != d; i++, me = Me())
				Play(csGame.my.RID, Next(d), -d);
			int rp = me.getIntArg(1), win = me.getIntArg(4), lose = me.getIntArg(6), rank = me.getIntArg(8), last = me.getIntArg(9);
			Restart();
			Assert.Equal("MainMenu", host.Level);
			string s = Until("text txtRank: " + rank + "\n");
			Assert.Contains("text txtRank: " + rank + "\n", s);
			Assert.Contains("text txtRankDiff: " + (d > 0 ? "▼" + (rank - last) : "▲" + (last - rank)) + "\n", s);
			Assert.Contains("text txtRating: " + rp + "\n", s);
			Assert.Contains("text tRecord: " + string.Format(csText.get(csText.Type.RECORD_FORMAT), win, lose) + "\n", s);
			Assert.Contains("text txtWinRatio: " + win * 100 / (win + lose) + "%\n", s);
		}
		string[] names = Champions();
		Assert.NotEmpty(names);
		string show = Show();
		for (int i = 0; i < 3; i++)
			Assert.Equal(i < names.Length, show.Contains("text Champion" + (i + 1) + "Name: " + (i < names.Length ? names[i] : "")));
	}

	[Fact]
	public void AResultTheBoardReportsCountsOnTheServerAndAFinalsWinOpensTheCeremony()
	{
		int foe = NewPlayer("Semi");
		foreach (int r in new[] { -1, 1, 1 })						// a loss, then on to the finals
			Play(csGame.my.RID, foe, r);
		csTextFile me = Me();
		Assert.Equal(2, me.getIntArg(2));
		int rp = me.getIntArg(1), victory = me.getIntArg(3), win = me.getIntArg(4);
		csGame.nStar = csGame.MAX_STAR;
		csOption.bDoubleClick = false;
		Run("click Start", "wait 3");								// a computer player after a second
		Assert.Equal("Ingame", host.Level);
		Assert.Matches("text P2Label: .* Computer\n", Show());

		// The last position, placed as the board places moves, with my (white) closing move left.
		Setup(4, csRuleO.UT_WHITE, 0, 0, csRuleO.UT_BLACK, 0, 1);
		Run("tap 0 2", "wait 1");
		me = Me();
		Assert.True(me.getIntArg(1) > rp);
		Assert.Equal(win + 1, me.getIntArg(4));
		Assert.Equal(victory + 1, me.getIntArg(3));
		Assert.Equal(0, me.getIntArg(2));							// a new ladder round
		Assert.Equal("Ceremony", host.Level);
		Assert.Equal(victory + 1, csGame.my.Victory);
		Assert.Contains("text Title: " + string.Format(csText.get(csText.Type.VICTORY_CEREMONY), victory + 1), Show());
		Run("wait 30");												// the cities the win opened show their cards in turn
	}

	// The player next to me on the ladder, below (1) or above (-1).
	int Next(int d)
	{
		csTextFile f = Get("ranking?rid=" + csGame.my.RID + "&count=10000");
		f.readScene(11);
		int rank = f.getIntArg(0);
		while (f.readNextScene())
			if (f.getIntArg(0) == rank + d)
				return f.getIntArg(3);
		return NewPlayer("Next");
	}

	// The champions' names in the server's order.
	string[] Champions()
	{
		string[] lines = Page("login?uuid=" + csGame.my.UUID).Split('\n');
		return lines.Select((l, i) => l.StartsWith("#5 ") ? lines[i + 1] : null).Where(l => l != null).ToArray();
	}
}
