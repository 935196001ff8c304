/*
 * A full star count is set, Start is clicked while tmJobBlock is 1000, and the single queued
 * FIND_MATCH job is checked and then cleared by DropMatchSearch before it runs. The tests then
 * check the star count in csGame, in PlayerPrefs "nStar" and on screen.
 */
using UnityEngine;
using Xunit;

// Stars: a match costs one, one comes back every half hour, and with none the menu says so.
public class StarTests : RestartTest
{
	public StarTests(GameFixture fx) : base(fx) { }

	// The match search the Start button queues is another job's: it is held back and dropped here.
	void DropMatchSearch()
	{
		csGame.MainJob.Clear();
		// Undoes the block set before each click, so a second Start has to set it again.
		csGame.tmJobBlock = 0;
		if (host.Level != "MainMenu") {
			Application.LoadLevel("MainMenu");
			Run("wait 0.5");
		}
	}

	[Fact]
	public void AMatchCostsAStarThatComesBackAfterHalfAnHour()
	{
		csGame.nStar = csGame.MAX_STAR;
		csGame.fLeftTimeNextTurn = csGame.STAR_WAIT;
		Application.LoadLevel("MainMenu");
		Run("wait 0.5");
		int used = csGame.my.UsedStar;
		csGame.tmJobBlock = 1000;
		Run("click Start");
		Assert.Equal(new[] { csGame.JOB.FIND_MATCH }, csGame.MainJob.ToArray());
		DropMatchSearch();
		// One match from a full count leaves 2; waiting 1801 brings it back to 3.
		Assert.Equal(2, csGame.nStar);
		Assert.Equal(used + 1, csGame.my.UsedStar);
		Assert.Equal(2, PlayerPrefs.GetInt("nStar"));
		Assert.Equal(2, Stars());

		Run("wait 1801");
		Assert.Equal(3, csGame.nStar);
		Assert.Equal(3, PlayerPrefs.GetInt("nStar"));
		Assert.Equal(3, Stars());
		Assert.DoesNotContain("pfStarBurst", Show());
	}

	[Fact]
	public void WithNoStarLeftABoughtOneIsSpentThenTheShortageDialogShows()
	{
		int purchased = csGame.my.Purchased;
		csGame.nStar = 0;
		csGame.my.Purchased = 1;
		csGame.tmJobBlock = 1000;
		Run("click Start");
		// With nStar at 0, the bought star pays for the match.
		Assert.Equal(0, csGame.my.Purchased);
		Assert.Single(csGame.MainJob);
		DropMatchSearch();
		csGame.tmJobBlock = 1000;
		Run("click Start");
		Assert.Contains("dialog: " + csText.get(csText.Type.NOT_ENOUGH_RESERVED_HEART).Replace("\n", "\\n"), Show());
		Assert.Empty(csGame.MainJob);
		Assert.Equal(new[] { 0, 0 }, new[] { csGame.nStar, csGame.my.Purchased });
		Run("click DlgButton0");
		DropMatchSearch();
		// Restores a full count and the saved purchases, so later tests start from them.
		csGame.nStar = csGame.MAX_STAR;
		csGame.my.Purchased = purchased;
		csGame.setUserData();
	}
}
