using System;
using UnityEngine;
using Xunit;

// The record list (csDlgRecordList): my games, favourites, another player's by ID, paging, its cache.
public class RecordListTests : ServerTest, IDisposable
{
	const string WARN = "sound: pfSpotSound(Clone): Play warn";
	readonly int myRid;

	public RecordListTests(GameFixture fx) : base(fx)
	{
		csGame.nUsedTurn = 0;		// my own records replay free
		myRid = csGame.my.RID;		// once signed in
	}

	public void Dispose()
	{
		csGame.my.RID = myRid;
		PlayerPrefs.SetString("ServerURL", Url);
	}

	static int Rows(string show)
	{
		return show.Split(new[] { " pfRecord(Clone)" }, StringSplitOptions.None).Length - 1;
	}

	string Title(int type, int page)
	{
		return "text Title: " + csText.get(csText.Type.RL_TITLE).Split('/')[type] + "\\nPage " + page + "/";
	}

	// The ID box that OnGUI draws over the title area while my RID is 100 or below.
	string TouchIdBox()
	{
		Vector3 s = Camera.main.WorldToScreenPoint(host.Find("TitleArea").renderer.bounds.center);
		return "touch " + (int)s.x + " " + (int)(Screen.height - s.y);
	}

	[Fact]
	public void ListsMineFavouritesAndByIdWithPagingAndACache()
	{
		int cho = NewPlayer("Cho"), dan = NewPlayer("Dan", "jp");
		int mine = Play(csGame.my.RID, cho, -1, "1,4,5", "0,5,3");
		for (int i = 0; i < 11; i++)
			Play(cho, dan, 1, "1,4,5");
		Run("click RecordList", "wait 1");
		string s = Show();
		Assert.Contains(Title(0, 1), s);
		Assert.Contains("text Name: " + csGame.my.Name + "\n", s);	// my panel
		Assert.Contains("text Name: Cho\n", s);						// the opponent of my game

		// a replay and back: the list comes from the cache although the server has one game more
		Play(csGame.my.RID, dan, 1);
		DoubleTap<csRecord>("pfRecord(Clone)", r => r.idRecord == mine);
		Assert.Equal("Ingame", host.Level);
		Run("click Exit", "click DlgButton0", "wait 1");
		Assert.Equal("RecordList", host.Level);
		Assert.DoesNotContain("text Name: Dan\n", Show());
		Run("click Favorites", "wait 1");							// the records I replayed
		s = Show();
		Assert.Contains(Title(1, 1), s);
		Assert.Contains("text Name: Cho\n", s);

		// another player's list by ID, ten rows a page, refused past the ends with the warning sound
		csGame.my.RID = 100;
		Run("wait 0.1", TouchIdBox(), "type " + cho, "wait 1");
		s = Show();
		Assert.Contains(Title(0, 1), s);
		Assert.Contains("text Name: Cho\ntext Nation: " + csLocale.Convert2ISOToLong("kr"), s);
		Assert.Equal(10, Rows(s));
		Run("click PrevPage", "wait 0.5");
		Assert.Contains(WARN, Show());
		Run("click NextPage", "wait 1");
		s = Show();
		Assert.Contains(Title(0, 2), s);
		Assert.Equal(2, Rows(s));
		Run("click NextPage", "wait 0.5");
		s = Show();
		Assert.Contains(WARN, s);
		Assert.Contains(Title(0, 2), s);
		Run("click PrevPage", "wait 1");
		Assert.Equal(10, Rows(Show()));

		Run(TouchIdBox(), "type " + cho, "wait 1", TouchIdBox(), "type ", "wait 1");	// an empty box lists ID 0: nobody
		s = Show();
		Assert.Contains(Title(0, 1), s);
		Assert.Equal(0, Rows(s));
		Run(TouchIdBox(), "type " + cho, "wait 1", TouchIdBox(), "type " + cho + "0000000000", "wait 1");	// so does one past an int
		Assert.Equal(0, Rows(Show()));
	}

	[Fact]
	public void AServerErrorLeavesTheListsUsable()
	{
		csDlgRanking.rankASP = null;
		PlayerPrefs.SetString("ServerURL", Url + "/missing");		// every page answers 404
		string fail = "alarm: " + csText.get(csText.Type.DLG_NETWORKFAIL);
		Run("click Ranking", "wait 1");
		Assert.Contains(fail, Until(fail));
		string loc = csGame.my.LOC;
		csGame.my.LOC = null;										// as before any login reply: no country
		Run("wait 3", "click toMainMenu", "wait 1", "click RecordList", "wait 1");
		string s = Until(fail);
		csGame.my.LOC = loc;
		Assert.Contains(fail, s);
		Assert.Equal(0, Rows(s));
		Run("wait 3", "click toMainMenu", "wait 1");
		Assert.Equal("MainMenu", host.Level);

		PlayerPrefs.SetString("ServerURL", Url);					// the next visit asks again
		Run("click Ranking", "wait 1");
		Assert.Contains("text Rank: 1\n", Until("text Rank: 1\n"));
		Run("click toMainMenu", "wait 1", "click RecordList", "wait 1");
		Assert.Contains(Title(0, 1), Until(Title(0, 1)));
		Assert.DoesNotContain("alarm:", Show());
	}
}
