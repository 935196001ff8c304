using System;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The ceremony that a finals win (seen in the server's reply) opens.
public class CeremonyTests : RestartTest
{
	public CeremonyTests(GameFixture fx) : base(fx) { }

	string Page(string query)
	{
		using (HttpClient c = new HttpClient())
			return c.GetStringAsync("http://127.0.0.1:" + fx.server.HttpPort + "/" + query).Result;
	}

	int Register(string uuid)
	{
		return int.Parse(Page("login?uuid=" + uuid).Split('\n')[0].Split(' ')[1]);
	}

	[Fact]
	public void AFinalsWinOpensTheCeremonyWithMyVictoryCountAndItReturns()
	{
		string uuid = Guid.NewGuid().ToString();
		int me = Register(uuid), other = Register(Guid.NewGuid().ToString());
		for (int i = 0; i < 3; i++) {							// quarter-finals, semi-finals and finals won
			string gid = Page("match?p1=" + me + "&p2=" + other).Split('\n')[0].Split(' ')[3];
			Page("result?gid=" + gid + "&r=1");
		}
		Install(uuid);											// a phone that saw none of them
		PlayerPrefs.SetInt("nStar", 0);
		PlayerPrefs.SetString("NextStar", (DateTime.UtcNow.Ticks + TimeSpan.TicksPerHour).ToString());
		for (int i = 0; i < 25 && host.Level != "Ceremony"; i++)		// the login's reply opens it
			Run("wait 0.2");
		Assert.Equal("Ceremony", host.Level);
		Assert.Equal(csGame.MAX_STAR, csGame.nStar);			// the stars are filled
		string s = Until("text Title: ");
		Assert.Contains("text Title: " + string.Format(csText.get(csText.Type.VICTORY_CEREMONY), 1), s);
		Assert.Contains("text Info: " + csText.get(csText.Type.VICTORY_INFO).Replace("\n", "\\n"), s);
		int back = csGame.GetParentLevel();
		Run("click toMainMenu", "wait 1");
		Assert.Equal(back < 0 ? (int)csGame.Game.MainMenu : back, Application.loadedLevel);
	}
}
