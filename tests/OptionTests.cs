/*
 * Drives the options screen with Run commands and reads back what Show prints, comparing it with
 * the option fields in memory and with PlayerPrefs. Names, Keys and Defaults are parallel arrays
 * with the same index order as States and Set, so toggle i, its saved key and its field line up.
 * The first test flips every toggle and checks its label, dialog and frame rate. It confirms the
 * values are written only on leaving to the main menu and survive a restart. The other tests
 * switch the language and back, and check the bug report mail and a record reset whose purchase
 * fails.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The options screen: toggles, their saving, the language, the bug report and the record reset.
public class OptionTests : RestartTest
{
	static readonly string[] Names = { "MUSIC", "EFFECT", "VOICE", "VIEW", "MOVE", "IAP_CHECK_NOTIFY", "HEAT_REDUCE", "VIDEO_ADS", "COMM_LAG_WARN" };
	static readonly string[] Keys = { "Music", "Effect", "Voice", "bTopView", "bDoubleClick", "bCheckAlarm2", "bHeatReduce", "VideoAds", "CommLagWarn" };
	/// <summary>
	/// Value used for an option whose key was never saved; index i matches Names and Keys.
	/// </summary>
	static readonly bool[] Defaults = { true, true, true, false, false, true, false, false, false };

	public OptionTests(GameFixture fx) : base(fx) { }

	static bool[] States()
	{
		return new[] { csMobileHelper.bMusic, csMobileHelper.bEffect, csOption.bVoice, csOption.bTopView, csOption.bDoubleClick,
			csOption.bCheckAlarm, csOption.bHeatReduce, csOption.bVideoAds, csOption.bCommLagWarn };
	}

	static void Set(bool[] s)
	{
		csMobileHelper.bMusic = s[0]; csMobileHelper.bEffect = s[1]; csOption.bVoice = s[2]; csOption.bTopView = s[3];
		csOption.bDoubleClick = s[4]; csOption.bCheckAlarm = s[5]; csOption.bHeatReduce = s[6]; csOption.bVideoAds = s[7];
		csOption.bCommLagWarn = s[8];
	}

	static bool[] Saved()
	{
		// A missing key yields Defaults[i], not 0, and only a stored 1 counts as on.
		return Keys.Select((k, i) => PlayerPrefs.GetInt(k, Defaults[i] ? 1 : 0) == 1).ToArray();
	}

	// What each toggle's label says for the options in memory, in the current language.
	static string[] Expected()
	{
		bool[] s = States();
		// Index 3 (VIEW) reads top or side and index 4 (MOVE) reads double or one click; every
		// other toggle reads on or off.
		return s.Select((on, i) => csText.get(i == 3 ? (on ? csText.Type.OPT_TOP : csText.Type.OPT_SIDE)
			: i == 4 ? (on ? csText.Type.OPT_DOUBLE : csText.Type.OPT_ONE) : on ? csText.Type.OPT_ON : csText.Type.OPT_OFF)).ToArray();
	}

	string[] Labels()
	{
		string[] lines = Show().Split('\n');
		// The 10 skipped characters are "text txt" and ": ". For MUSIC the prefix "text txtMUSIC:
		// " is 15 long, so the label starts right after it. A toggle not on screen gives null.
		return Names.Select(n => lines.FirstOrDefault(l => l.StartsWith("text txt" + n + ": "))?.Substring(n.Length + 10)).ToArray();
	}

	void Toggle(string name)
	{
		Run("click " + name);
		// Some toggles open a dialog, and it is closed so the next click reaches the options
		// screen.
		if (Show().Contains("dialog:"))
			Run("click DlgButton0");
	}

	[Fact]
	public void EachToggleShowsItsStateAndIsSavedByTheMenuButton()
	{
		Run("click Option");
		bool[] before = States();
		for (int i = 0; i < Names.Length; i++) {
			string old = Labels()[i];
			Run("click " + Names[i]);
			Assert.NotEqual(old, Labels()[i]);
			Assert.Equal(Expected()[i], Labels()[i]);
			if (i == 5)		// the check alarm turned off explains itself
				Assert.Equal(!csOption.bCheckAlarm, Show().Contains("dialog: " + csText.get(csText.Type.OPT_CHECKOFF_HELP).Replace("\n", "\\n")));
			// Heat reduction sets the target frame rate to 30 when on and 60 when off.
			if (i == 6)
				Assert.Equal(csOption.bHeatReduce ? 30 : 60, Application.targetFrameRate);
			if (Show().Contains("dialog:"))
				Run("click DlgButton0");
		}
		bool[] after = States();
		Assert.Equal(before.Select(b => !b), after);
		Assert.Equal(before, Saved());					// nothing is written before leaving
		string[] labels = Labels();
		Run("click MAINMENU", "wait 0.5");
		Assert.Equal("MainMenu", host.Level);
		Assert.Equal(after, Saved());

		Set(before);										// the game stops: only what was saved is left
		Restart();
		// Restart reloads the options from PlayerPrefs, so they must equal the flipped values, not
		// the starting ones Set just put in memory.
		Assert.Equal(after, States());
		Run("click Option");
		Assert.Equal(labels, Labels());

		// Flipping every toggle again and leaving writes the starting values back, so later tests
		// see the same saved options.
		foreach (string n in Names)
			Toggle(n);
		Run("click MAINMENU", "wait 0.5");
		Assert.Equal(before, Saved());
	}

	[Fact]
	public void ALanguageButtonSwitchesEveryTextOnScreen()
	{
		Run("click Option");
		string[] en = Labels();
		Run("click LOC_KOREA");
		Assert.Equal(csLocale.KO, csLocale.getLocale());
		string[] ko = Labels();
		Assert.NotEqual(en, ko);
		Assert.Equal(Expected(), ko);

		Run("click MAINMENU", "wait 0.5");
		string s = Show();
		Assert.Contains("text mtRound: " + csText.get(csText.Type.DLG_LC + csGame.my.LC), s);
		Assert.Contains("text tRecord: " + string.Format(csText.get(csText.Type.RECORD_FORMAT), csGame.my.Win, csGame.my.Lose), s);
		// The season number is the quarter of the year: month 5 gives (5 + 2) / 3 = 2.
		Assert.Contains("text SeasonInfo: " + string.Format(csText.get(csText.Type.LADDER_SEASONINFO), DateTime.Now.Year, (DateTime.Now.Month + 2) / 3), s);

		Run("click Option", "click LOC_USA");
		Assert.Equal(en, Labels());
		Run("click MAINMENU", "wait 0.5");
	}

	[Fact]
	public void TheBugReportOpensAMailAndTheRecordResetStaysUnpaid()
	{
		Run("click Option");
		Show();
		Run("click REPORT");
		string url = Line("url: ");
		Assert.StartsWith("mailto:help@support.example?subject=WRC%20Issue%20Report&body=", url);
		// Spaces anywhere in the URL must be percent-encoded, never written as '+'.
		Assert.DoesNotContain("+", url);
		// Skipping the 6 characters of "&body=" and unescaping the rest gives the body, whose
		// first line carries my RID.
		Assert.StartsWith("REG ID:" + csGame.my.RID + "\r\n", Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6)));

		int purchased = csGame.my.Purchased, win = csGame.my.Win, lose = csGame.my.Lose;
		Run("click IAP_RESET_RECORD");
		// The confirm dialog fills the purchase message with the reset item's name and 10.
		Assert.Contains("dialog: " + string.Format(csText.get(csText.Type.IAP_MESSAGE), csText.get(csText.Type.IAP_RESET_RECORD), 10)
			.Replace("\n", "\\n"), Show());
		Run("click DlgButton0");							// OK: no store answers
		Assert.Contains("dialog: " + csText.get(csText.Type.DLG_NETWORKFAIL), Show());
		Run("click DlgButton0", "wait 1");
		Assert.DoesNotContain("dialog:", Show());
		// A failed purchase leaves the purchase count and the win and loss record unchanged.
		Assert.Equal(new[] { purchased, win, lose }, new[] { csGame.my.Purchased, csGame.my.Win, csGame.my.Lose });
		Run("click MAINMENU", "wait 0.5");
	}
}
