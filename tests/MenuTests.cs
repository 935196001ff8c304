/*
 * Checks the main menu against csGame's state: the record, stars and star countdown set before the
 * level loads, the season dates for the current quarter, where each button leads, that the
 * phone-only offers change nothing, and the guest dialog whose Google Play sign-in leads on to the
 * forum link. The tests share one running game, so two of them put back what they change: the star
 * count and countdown, and the guest login.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The main menu: my board, the season, and where each button leads.
public class MenuTests : RestartTest
{
	public MenuTests(GameFixture fx) : base(fx) { }

	[Fact]
	public void MyBoardShowsMyRecordStarsRoundAndSeason()
	{
		// These values are set before MainMenu loads again, so the menu shows them on its board.
		csGame.nStar = 2;
		csGame.fLeftTimeNextTurn = 125;
		Application.LoadLevel("MainMenu");
		Run("wait 0.5");
		player me = csGame.my;
		string s = Show();
		Assert.Contains("text tName: " + me.Name, s);
		Assert.Contains("text txtRank: " + csGame.nRank, s);
		Assert.Contains("text txtRating: " + me.RP, s);
		Assert.Contains("text tRecord: " + string.Format(csText.get(csText.Type.RECORD_FORMAT), me.Win, me.Lose), s);
		Assert.Contains("text mtRound: " + csText.get(csText.Type.DLG_LC + me.LC), s);
		Assert.Equal(2, Stars());
		Assert.Contains("text pfStarBurst(Clone): 02:04", s);		// 125 s less the half second run

		// The season is the calendar quarter. In May, (5 - 1) / 3 * 3 + 1 = 4 gives a first day of
		// 1 April, and (5 + 2) / 3 = 2 is the season's number. Three months on less one day gives
		// a last day of 30 June.
		DateTime now = DateTime.Now, first = new DateTime(now.Year, (now.Month - 1) / 3 * 3 + 1, 1);
		// The expected dates use an en-US culture, so the month abbreviations don't follow the
		// test machine's locale.
		CultureInfo en = new CultureInfo("en-US");
		Assert.Contains("text SeasonInfo: " + string.Format(csText.get(csText.Type.LADDER_SEASONINFO), now.Year, (now.Month + 2) / 3), s);
		Assert.Contains("text SeasonDay: (" + first.ToString("yyyy MMM d", en) + "~" + first.AddMonths(3).AddDays(-1).ToString("yyyy MMM d", en) + ")", s);
		// Full stars and a full wait are put back for the tests that run after this one.
		csGame.nStar = csGame.MAX_STAR;
		csGame.fLeftTimeNextTurn = csGame.STAR_WAIT;
	}

	[Fact]
	public void ButtonsLeadToTheirScreensAndPhoneOnlyOffersDoNothing()
	{
		Run("click Option");
		Assert.Equal("Option", host.Level);
		Run("click MAINMENU", "wait 0.5");
		Assert.Equal("MainMenu", host.Level);
		Run("click OfflineMultiplay", "wait 1");
		Assert.Equal("Ingame", host.Level);
		Run("click Exit", "click DlgButton0", "wait 4");
		Assert.Equal("MainMenu", host.Level);

		// A speed of 1 plays the InApps clip forward, sliding the panel in. A speed of -1 plays it
		// backwards, sliding it out.
		Animation ui = GameObject.Find("_UI").animation;			// the shop panel slides in and back
		Run("click Buy");
		Assert.True(ui.IsPlaying("InApps"));
		Assert.Equal(1f, ui["InApps"].speed);
		Run("wait 1", "click Buy_Cancel");
		Assert.True(ui.IsPlaying("InApps"));
		Assert.Equal(-1f, ui["InApps"].speed);

		Show();
		// None of these offers may change the level, open a dialog, print a URL or show the
		// ads-removed text.
		foreach (string b in new[] { "Share", "OpenMarket", "TapJoy", "MeTapsCoin", "AdsRemoveItemAndroid" }) {
			Run("click " + b, "wait 0.5");
			string s = Show();
			Assert.Equal("MainMenu", host.Level);
			Assert.DoesNotContain("dialog:", s);
			Assert.DoesNotContain("url:", s);
			Assert.DoesNotContain("text AdsRemovedInfo", s);
		}
		Assert.False(csGame.bProperty[(int)csGame.Property.ADS_FREE]);	// nothing bought
	}

	[Fact]
	public void GuestsAreLimitedAndTheForumLinkCarriesMyKey()
	{
		Assert.Equal(csGame.LOGIN_TYPE.Anonymous, csGame.typeLogIn);
		foreach (string b in new[] { "Forum", "GooglePlusMultiplay", "Achieve" }) {
			Run("click " + b);
			Assert.Contains("dialog: " + csText.get(csText.Type.GUEST_DONTDOTHAT).Replace("\n", "\\n"), Show());
			Run("click DlgButton1");									// cancel
			Assert.DoesNotContain("dialog:", Show());
		}
		// The second click must not leave the menu while the guest dialog is open.
		Run("click Forum", "click Option");							// ignored while the dialog is open
		Assert.Equal("MainMenu", host.Level);
		Run("click DlgButton0", "wait 1");							// sign in with Google Play
		Assert.Equal(csGame.LOGIN_TYPE.GooglePlay, csGame.typeLogIn);

		Show();
		Run("click Forum");
		string url = Line("url: ");
		const string page = "http://elroro.example/MobileBBS/Login.asp?param=";
		Assert.StartsWith(page, url);
		// The key must be base64url. Its alphabet is mapped back to standard base64, and it is
		// padded to a multiple of four: a 10-character key gets (4 - 2) % 4 = 2 '=' and a
		// 12-character key gets none.
		string key = url.Substring(page.Length);
		Assert.DoesNotMatch("[+/=]", key);
		key = key.Replace('-', '+').Replace('_', '/');
		key += new string('=', (4 - key.Length % 4) % 4);
		// The decoded fields are joined by backspace characters, with the player's RID, name and
		// language after two leading fields.
		Assert.Equal("3\b0\b" + csGame.my.RID + "\b" + csGame.myOrgName + "\b" + csLocale.getLanguage(),
			Encoding.UTF8.GetString(Convert.FromBase64String(key)));

		// The test returns to a guest login, which the other tests expect.
		Run("click Option", "click SIGN_OUT", "click MAINMENU", "wait 1", "click GuestSignIn", "wait 1");
		Assert.Equal(csGame.LOGIN_TYPE.Anonymous, csGame.typeLogIn);
	}
}
