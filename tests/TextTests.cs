/*
 * Checks every text type except NONE in each of the five locales, then that German falls back to
 * English and that English gives its record format and culture.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Every text in each of the five languages, and the fall-back of the others to English.
public class TextTests
{
	[Fact]
	public void EachLanguageHasItsOwnTableForEveryText()
	{
		int[] locales = { csLocale.KO, csLocale.EN, csLocale.JP, csLocale.CN, csLocale.TW };
		csText.Type last = csText.Type.NONE;
		foreach (csText.Type t in Enum.GetValues(typeof(csText.Type)))
			if (t > last) last = t;
		HashSet<string> seen = new HashSet<string>();
		try {
			foreach (int loc in locales) {
				csLocale.setLocale(loc);
				foreach (csText.Type t in Enum.GetValues(typeof(csText.Type)))
					if (t != csText.Type.NONE)
						Assert.NotNull(csText.get(t));
				// Five different strings for the highest type mean no two locales share one table.
				seen.Add(csText.get(last));
			}
			Assert.Equal(locales.Length, seen.Count);
			csLocale.setLocale(csLocale.DE);
			string de = csText.get(csText.Type.OK);
			csLocale.setLocale(csLocale.EN);
			Assert.Equal(csText.get(csText.Type.OK), de);
			Assert.Equal("12W-3L", string.Format(csText.get(csText.Type.RECORD_FORMAT), 12, 3));
			Assert.Equal("en-US", csLocale.getCulture());
		} finally {
			// Leaves later tests in English even after a failed assertion.
			csLocale.setLocale(csLocale.EN);
		}
	}
}
