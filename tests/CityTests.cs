using System.Linq;
using UnityEngine;
using Xunit;

// A city achievement as a won game opens it (csBoard calls csAchievement.Open).
public class CityTests : RestartTest
{
	public CityTests(GameFixture fx) : base(fx) { }

	int Lit()
	{
		return host.Objects.Count(g => g.name == "Star 1(Clone)" && g.activeInHierarchy && g.transform.parent.name == "Earth");
	}

	[Fact]
	public void AnOpenedCityShowsItsCardAddsItsStarsAndLightsTheGlobeOnce()
	{
		int city = Enumerable.Range(0, 20).First(i => !csCity.isOpened(i) && csCity.getScore(i) > 1);
		int stars = csGame.my.Purchased + csCity.getScore(city), lit = Lit();
		csAchievement.Open((csAchievement.Type)city);
		Run("wait 0.5");
		Assert.NotNull(host.Find("city(Clone)"));		// its texts are hidden, so the card shows them empty
		Assert.Equal(stars, csGame.my.Purchased);
		Assert.Equal(stars, PlayerPrefs.GetInt("Purchased"));
		Assert.Equal(lit + 1, Lit());
		Run("wait 5");
		Assert.Null(host.Find("city(Clone)"));

		csAchievement.Open((csAchievement.Type)city);			// won again the same way
		Run("wait 1");
		Assert.Null(host.Find("city(Clone)"));
		Assert.Equal(stars, csGame.my.Purchased);

		Restart();												// the stars and the light stay
		Assert.Equal(stars, csGame.my.Purchased);
		Assert.Contains("text tPurchased: +" + stars, Show());
		Assert.Equal(lit + 1, Lit());
	}
}
