using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Tests that start the game again: on this phone (Restart), or on a new phone with its own
// PlayerPrefs (Install), which is put back after the test.
public abstract class RestartTest : GameTest, IDisposable
{
	string file;

	protected RestartTest(GameFixture fx) : base(fx) { }

	protected void Restart()
	{
		Application.LoadLevel("Intro");
		Run("wait 0.5");
		if (host.Level == "Intro")
			Run("key");
		Run("wait 1");
	}

	protected void Install(string uuid = null)
	{
		PlayerPrefs.Save();
		file = Path.Combine(Path.GetTempPath(), "othello-install-" + Guid.NewGuid().ToString("N") + ".prefs");
		EngineHost.SetPrefsFile(file);
		PlayerPrefs.SetString("ServerURL", "http://127.0.0.1:" + fx.server.HttpPort);
		if (uuid != null)
			PlayerPrefs.SetString("UUID", uuid);
		Application.LoadLevel("Intro");
	}

	public void Dispose()
	{
		if (file == null)
			return;
		EngineHost.SetPrefsFile(fx.prefs);
		File.Delete(file);
		Restart();
	}

	// The first line of the screen that starts so, less that start.
	protected string Line(string start)
	{
		return Show().Split('\n').FirstOrDefault(l => l.StartsWith(start))?.Substring(start.Length);
	}

	protected int Stars()
	{
		return host.Objects.Count(g => g.name == "pfStar(Clone)" && g.activeInHierarchy && g.transform.parent.name == "MyInfo");
	}
}

// The intro: the terms page for a new user, the main menu for a returning one, and the sign-in.
public class IntroTests : RestartTest
{
	public IntroTests(GameFixture fx) : base(fx) { }

	[Fact]
	public void ANewUserAcceptsTheTermsAndAReturningUserGoesStraightToTheMenu()
	{
		int rid = csGame.my.RID;
		Install();
		Run("wait 1");
		Assert.Equal("Intro", host.Level);
		Run("wait 2.5");
		Assert.Equal("TOU2015", host.Level);
		Run("click Accept", "wait 1");
		Assert.Equal("MainMenu", host.Level);
		string uuid = PlayerPrefs.GetString("UUID");
		Assert.NotEqual("", uuid);
		Assert.True(csGame.my.RID > 0 && csGame.my.RID != rid);	// registered on the server

		Application.LoadLevel("Intro");
		Run("wait 1");
		Assert.Equal("Intro", host.Level);
		Run("key");													// ends the wait
		Assert.Equal("MainMenu", host.Level);
		Assert.Equal(uuid, csGame.my.UUID);
	}

	[Fact]
	public void ANewUserSignsInWithGooglePlayOrAsGuest()
	{
		Install();
		Run("wait 4", "click Accept", "wait 1");
		Assert.Contains("GooglePlusSignIn GuestSignIn", Line("buttons: "));
		Run("click GooglePlusSignIn", "wait 1");
		string name = Social.localUser.userName;
		Assert.Equal(csGame.LOGIN_TYPE.GooglePlay, csGame.typeLogIn);
		Assert.Equal(name, csGame.myOrgName);						// the server took the name
		Assert.Contains("text tName: " + name, Show());
		Assert.DoesNotContain("SignIn", Line("buttons: "));

		Run("click Option", "click SIGN_OUT", "click MAINMENU", "wait 1");
		Assert.False(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated());
		Assert.Equal(-1, PlayerPrefs.GetInt("LogIn"));
		Assert.Contains("GooglePlusSignIn GuestSignIn", Line("buttons: "));
		Run("click GuestSignIn", "wait 1");
		Assert.Equal(csGame.LOGIN_TYPE.Anonymous, csGame.typeLogIn);
		Assert.Equal(1, PlayerPrefs.GetInt("LogIn"));
		Assert.Equal("Guest", csGame.myOrgName);
		Assert.Contains("text tName: Guest", Show());
		Assert.DoesNotContain("SignIn", Line("buttons: "));
	}
}
