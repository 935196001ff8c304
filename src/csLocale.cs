/*
 * Keeps the current UI language as an index into three parallel arrays: locale code,
 * system-language name and nation code. The int constants are those array positions.
 * getDefaultLocale derives an index from the device language, and setLocale and getLocale store
 * and read it. getCulture and getLanguage build strings from the arrays at that index, and
 * Convert2ISOToLong turns a two-letter country code into an English country name.
 */
using System;
using System.Globalization;
using UnityEngine;

public class csLocale
{
	public const int KO = 0;
	public const int EN = 1;
	public const int JP = 2;
	public const int DE = 3;
	public const int TW = 4;
	public const int CN = 5;
	public const int ES = 6;
	public const int PT = 7;
	public const int RU = 8;
	public const int IN = 9;

	/// <summary>
	/// Entries starting with "@" are skipped by getDefaultLocale, so only KO, EN, JP, TW and CN can
	/// be picked automatically. TW and CN share "zh". getCulture and getLanguage index these arrays
	/// with curLoc directly, so curLoc must be 0 to 9.
	/// </summary>
	private static string[] txtLocale = { "ko", "en", "ja", "@de",  "zh", "zh", "@es", "@pt", "@ru", "@in"};
	private static string[] txtMap    = { "korean", "english", "japanese", "german", "chinesetraditional", "chinesesimplified", "spanish", "portuguese", "russian", "indonesian"};
	private static string[] txtNation = { "KR", "US", "JP", "DE", "TW", "CN", "ES", "PT", "RU", "ID"};
	
	private static int curLoc = KO;
	
	public static void setLocale(int loc){
		curLoc = loc;
	}
	
	public static int getLocale(){
		return curLoc;
	}
	
	/// <summary>
	/// MARKET 1 returns KO before the language is considered. Chinese is split by the Java locale:
	/// exactly "zh_CN" gives simplified, and anything else, including null, gives traditional. The
	/// loop then returns the first non-"@" entry whose txtMap contains the lowercased language,
	/// e.g. "japanese" gives 2; a skipped or unmatched language such as "german" gives EN.
	/// </summary>
	public static int getDefaultLocale(){
		string loc = Application.systemLanguage.ToString().ToLower();
		if(csGameHelper.MARKET == 1)
			return KO;

		if(loc != null && loc.CompareTo("chinese")==0){
			string retval = csGameHelper.GetLocale();		// java locale
			if(retval != null && retval.CompareTo("zh_CN")==0)	//simpleCN
				loc = "chinesesimplified";
			else
				loc = "chinesetraditional";		// default CN
		}

		for(int i=0; i<txtLocale.Length; i++){
			if(txtLocale[i].StartsWith("@"))
				continue;

			if(txtMap[i].Contains(loc))
				return i;
		}

		return EN;
	}
	
	/// <summary>
	/// For example, JP gives "ja-JP" and CN gives "zh-CN".
	/// </summary>
	public static string getCulture(){
		return txtLocale[curLoc] + "-" + txtNation[curLoc];
	}
	
	public static string getLanguage(){
		return txtLocale[curLoc];
	}

	/// <summary>
	/// Gives an English country name for a two-letter code, taking the bracketed part of the first
	/// culture whose name ends in "-CODE", e.g. "Korean (Korea)" gives "Korea".
	/// </summary>
	public static string Convert2ISOToLong(string name){
		// Upper-casing lets "kr" match culture names such as "ko-KR". The first specific culture
		// ending in "-KR" wins, and its bracketed text is used, or the whole EnglishName if it has
		// no bracket.
		name = name.ToUpper();
		RegionInfo region = null;

		foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
	    {
	        if (ci.ToString().ToUpper().EndsWith("-" + name))
	        {
	        	string strName = ci.EnglishName;
				if(strName.Contains("(")){
					int nStart = strName.IndexOf('(');
					strName = strName.Substring(nStart+1, strName.IndexOf(')')-nStart-1);
				}
	        	return strName;
	       }
	    }
		
        // Reached only when no culture matched. If RegionInfo rejects the code, a small fixed list
        // is tried; any other code is returned as the upper-cased input.
        try
        {
            region = new RegionInfo(name);
        }
        catch (Exception ex)
		{
            switch (name.ToLower())
            {
                case "ad": return "Andorra";
                case "aq": return "Antarctica";
                case "bt": return "Bhutan";
                case "gg": return "Guernsey";
                case "gw": return "Guinea-Bissau";
                case "ht": return "Haiti";
                case "im": return "Isle of Man";
                case "je": return "Jersey";
                case "ls": return "Lesotho";
                case "me": return "Montenegro";
                case "na": return "Namibia";
                case "ps": return "Palestine, State of";
                case "rs": return "Serbia";
            }
        }	

		return region != null ? region.EnglishName : name;
	} 

}
