/*
 * Drives the main menu scene: it shows the player's info, three champions, the current quarterly
 * ladder season and market-dependent ad items, and turns button presses into dialogs, level
 * changes, purchases and login choices. Awake stores the instance in theMain so the static
 * setInfoText can reach it. Start finds the Earth object into goEarth, which the static LockEarth,
 * StandBy and IsEarthEnlarged then use. Start sets up the ad items and then calls UpdateMyInfo,
 * which can override what Start chose.
 */
using System;
using UnityEngine;
using System.Globalization;

public class csMainMenu : csMobileHelper {
	
	/// <summary>
	/// Button IDs passed to OnClick; ids from 8800 to 8899 have no name here and carry a coin
	/// amount, handled in the default case.
	/// </summary>
	public enum ButtonIDs
    {
        Start = 0,
		Achieve=1, 
		Option = 2, 
		Ranking = 3, 
		RecordList = 4,
		Share =5,
		GooglePlusSignIn = 6,
		GooglePlusMultiplay = 7,
		Forum = 8,
		GuestSignIn=9,
        OpenMarket = 10,
        Champ1 = 11,
        Champ2 = 12,
        Champ3 = 13,
        OfflineMultiplay =14,

		Buy = 888,
		Buy_Cancel = 889,
        TapJoy = 8900, 
        MeTapsCoin = 8910,
	}
		
	public static csMainMenu theMain;
	public static GameObject goEarth;
	
	public GameObject goRatingMark;
	public GameObject goSignIn;
    public GameObject goGuestLogIn;

    public GameObject AdsRemoveItemAndroid;
    public GameObject AdsRemoveItemIOS;
    public GameObject AdsRemovedInfo;
    public GameObject BannerHouseAds;
    public csPlayerBoard myInfo;
	public csMsText csInfo;
    public csMsText titleHouseApp;
    public csMsText SeasonInfo;
    public csMsText SeasonDay;
    
    public csSideInfo[] Champions;

    public csMsText mtInvitation;
    public csMsText mtRound;
    public csSimpleMotion smInvitation;

    private void Awake()
    {
        theMain = this;
    }

    public static void setInfoText(string strText)
    {
        if (theMain) theMain.csInfo.UpdateText(strText == null ? "Copyright(c) 2017 ElroRo,Inc." : strText);
    }

    /// <summary>
    /// Zero or a negative count clears the badge text and stops its motion; for example 2 shows "2"
    /// and turns the motion on.
    /// </summary>
    public void setInvitation(int n)
    {
        mtInvitation.UpdateText(n > 0 ? n.ToString() : string.Empty);
        smInvitation.bOn = n > 0;
    }

    public override void Start()
    {
        base.Start();
        goEarth = GameObject.Find("_Scene/Earth");
        showSignIn(false);

        if (csGame.theGame != null)
        {
			csGame.theGame.OnStart();
            csGame.theGame.ShowBanner(false);
        }

        // When MARKET is 8 only the iOS ad-removal item is shown and the house banner is hidden;
        // any other value shows the Android item.
        if(csGameHelper.MARKET == 8 )
        {
            BannerHouseAds.SetActive(false);
            AdsRemoveItemIOS.SetActive(true);
            AdsRemoveItemAndroid.SetActive(false);
        }
        else
        {
            AdsRemoveItemIOS.SetActive(false);
            AdsRemoveItemAndroid.SetActive(true);
        }

        // The house banner stays only for MARKET 4; UpdateMyInfo then shows it only when the
        // advertised app is not installed.
        if(csGameHelper.MARKET != 4 )
        {
            BannerHouseAds.SetActive(false);
        }

        UpdateMyInfo();
    }
	
	public void showSignIn(bool bShow)
    {
        // The rating mark appears only when sign-in is shown and the locale index is 0.
        goRatingMark.SetActive(csLocale.getLocale() == 0 && bShow);
		goSignIn.SetActive(bShow);
        goGuestLogIn.SetActive(bShow);
    }

    public void UpdateMyInfo()
    {
        if(myInfo!=null)myInfo.UpdateMyInfo(csGame.my);
        // The round text is chosen by offsetting from DLG_LC by the player's LC value.
        mtRound.UpdateText(csText.get(csText.Type.DLG_LC + csGame.my.LC));
        // Three slots are assumed in both csGame.champions and Champions; an empty champion hides
        // its slot.
        for (int i = 0; i < 3; ++i)
        {
            if (csGame.champions[i] != null)
            {
                Champions[i].gameObject.SetActive(true);
                Champions[i].Set(csGame.champions[i]);
            }
            else Champions[i].gameObject.SetActive(false);
        }

        if (csGameHelper.MARKET == 4)
        {
            BannerHouseAds.SetActive(!csGameHelper.IsInstalled(csGame.strHouseURL));
            titleHouseApp.UpdateText(csGame.strHouseApp);
        }

        // Once bProperty[4] is set, both ad-removal items are hidden and the removed notice shows
        // instead, overriding Start's market choice.
        if(csGame.bProperty[4])
        {
            AdsRemoveItemIOS.SetActive(false);
            AdsRemoveItemAndroid.SetActive(false);
            AdsRemovedInfo.SetActive(true);
        }

        int nYear = System.DateTime.Now.Year;
        // Quarter number from the month: for May, (5 - 1) / 3 + 1 = 2, so the season runs from
        // April 1 to June 30 of the current year.
        int nQ = (System.DateTime.Now.Month - 1) / 3 + 1;

        SeasonInfo.UpdateText(string.Format(csText.get(csText.Type.LADDER_SEASONINFO), nYear, nQ));
        string strTime = string.Empty;
        DateTime dtFirst = new DateTime(nYear, nQ * 3 - 2, 1);
        // The quarter's last day comes from DaysInMonth, so 30- and 31-day final months both end
        // correctly.
        DateTime dtEnd = new DateTime(nYear, nQ * 3, DateTime.DaysInMonth(nYear, nQ * 3));

        try
        {
            // Dates use the month names of the locale's culture; if that culture can't be built or
            // used, the catch formats them with the current culture.
            DateTimeFormatInfo fi = DateTimeFormatInfo.GetInstance(new System.Globalization.CultureInfo(csLocale.getCulture()));
            strTime = "(" + dtFirst.ToString("yyyy MMM d", fi) + "~" + dtEnd.ToString("yyyy MMM d", fi) + ")";
        }
        catch
        {
            strTime = "(" + dtFirst.ToString("yyyy MMM d") + "~" + dtEnd.ToString("yyyy MMM d") + ")";
        }
        
        SeasonDay.UpdateText(strTime);
    }

    public override bool OnClick(int idButton, object param)
    {
        // While a popup is open every button is ignored and reported as failed.
        if (csGame.popup!=false) return false;

        // Guest players can't use the forum, online multiplayer or achievements; they get the
        // limited-function dialog instead.
        if(csGame.typeLogIn == csGame.LOGIN_TYPE.Anonymous)
        {
            if(idButton == (int)ButtonIDs.Forum || idButton==(int)ButtonIDs.GooglePlusMultiplay || idButton == (int)ButtonIDs.Achieve)
            {
                csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_LIMITED_FUNCTION, null);
                return false;
            }
        }

        switch ((ButtonIDs)idButton)
        {
            case ButtonIDs.Start:
                // With fewer than 3 stars and a reward video ready, the player chooses how to
                // play; otherwise a match search starts only when no main job is queued, and a
                // busy queue leaves the press with no effect.
                if(csGame.nStar < 3 && csGame.theGame.IsRewardVideoAvailable(false))
                {
                    csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_CHOOSE_PLAY, null);
                }
                else if (csGame.MainJob.Count == 0)
                {
                    csGame.theGame.UseTurn(csGame.JOB.FIND_MATCH,1,false);
                }
                break;
			case ButtonIDs.OfflineMultiplay:		csGame.theGame.LocalMatch();						break;
            case ButtonIDs.GooglePlusMultiplay:
                {
                    if (csGame.typeLogIn == csGame.LOGIN_TYPE.Anonymous)
                    {
                        csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.GUEST_DONTDOTHAT));
                    }
                    else
                    {
                        // Purchased stars count with earned ones; with none, the not-enough-stars
                        // text goes into the choose-play dialog if a reward video is ready, else
                        // into a simple text dialog.
                        int ptStar = csGame.nStar + csGame.my.Purchased;
                        if (ptStar < 1)
                        {
                            csGame.theGame.CreateDialog(csGame.theGame.IsRewardVideoAvailable(false) ? csGame.DLG_TYPE.DLG_CHOOSE_PLAY : csGame.DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.GP_MATCH_NOTENOUGHSTAR));
                        }
                        else
                        {
                            csGame.theGame.OnStartInvite();
                        }
                    }
                }
                break;
            case ButtonIDs.Buy:						ShowAnimation("_UI", "InApps", true);	break;
            case ButtonIDs.Buy_Cancel:				ShowAnimation("_UI", "InApps", false);	break;
            case ButtonIDs.Achieve:					Social.ShowAchievementsUI();			break;
            case ButtonIDs.Option:                  csGame.CallLevel((int)csLevel.csLEVELS.OPTION_LEVEL,false); break;
            case ButtonIDs.Ranking:                 csGame.CallLevel((int)csLevel.csLEVELS.RANK_LEVEL,false); break;
			case ButtonIDs.RecordList:				
                csDlgRecordList.setNID(csGame.my);
                csGame.CallLevel((int)csLevel.csLEVELS.SELETBOARD_LEVEL,false);                 
                break;
			case ButtonIDs.Share:					csGame.theGame.Share();								break;
            case ButtonIDs.TapJoy:                  csGame.theGame.TapJoyLink(false);                   break;
            case ButtonIDs.MeTapsCoin:              csGame.theGame.MeTapsCoinLink();                    break;
            case ButtonIDs.GooglePlusSignIn:		csGame.theGame.OnSelectLogin(csGame.LOGIN_TYPE.GooglePlay);	break;
            case ButtonIDs.GuestSignIn:             csGame.theGame.OnSelectLogin(csGame.LOGIN_TYPE.Anonymous);        break;
			case ButtonIDs.Forum:
				{
                    string URL              = "http://elroro.example/MobileBBS/Login.asp?param=";
                    string BoardIdx         =  "3\b";
                    string UID              = "0\b";
                    string PID              = csGame.my.RID + "\b";
                    string Name             = csGame.myOrgName + "\b";
                    string lang             = csLocale.getLanguage();
                    // Board index, zero, the player's RID and original name are each ended with a
                    // backspace character, the language code is appended, and the whole is Base64
                    // URL-safe encoded into the query parameter.
                    string encodedKey       = csTextFile.StringToBase64URLSafe(BoardIdx + UID + PID + Name + lang);
					// The browser opens at 90% of the screen's width and height.
					Rect rc=new Rect(0,0,Screen.width*0.9f,Screen.height*0.9f);
					csGameHelper.OpenBrowser(URL + encodedKey,rc);
				}
				break;
            case ButtonIDs.OpenMarket:
                csGameHelper.OpenMarket(csGame.strHouseURL);
                break;
            case ButtonIDs.Champ1:
            case ButtonIDs.Champ2:
            case ButtonIDs.Champ3:
                // Champ1 to Champ3 map to champion indexes 0 to 2 by subtracting Champ1's value
                // 11.
                csDlgRecordList.setNID(csGame.champions[idButton - (int)ButtonIDs.Champ1]);
                csGame.CallLevel((int)csLevel.csLEVELS.SELETBOARD_LEVEL, false); 
                break;
                
            default:
                // For example id 8850 passes 50 to MakeMoney; Buy (888) and TapJoy (8900) fall
                // outside this range.
                if (idButton >= 8800 && idButton < 8800 + 100)
                {
                    int point = idButton - 8800;
                    csGame.theGame.MakeMoney(point);
                }
                break;
        }

        // Every case that gets here reports success, even when no action was taken.
        return true;
    }

	public override void OnClick(csButton button)
	{
        OnClick((int)button.buttonID,null);
    }

    /// <summary>
    /// Any Earth x scale other than 0.75 counts as enlarged; no Earth found means false.
    /// </summary>
    public static bool IsEarthEnlarged()
    {
        return goEarth != null && goEarth.transform.localScale.x != 0.75f;
    }

	public static void LockEarth(int nCity,bool bDisplayCity=false)
    {
        if (goEarth == null) return;

        // A city index of 0 or more freezes all movement and rotation and turns the Earth to that
        // city's angle, labelling the city only when bDisplayCity is set; a negative index frees
        // rotation about Y and lets the Earth idle.
        if (nCity >= 0)
        {
            goEarth.transform.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY;
            goEarth.GetComponent<csEarth>().SetDestination(csCity.getCityAngle(nCity), bDisplayCity ? nCity : -1);
        }
        else
        {
            goEarth.transform.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY;
            goEarth.GetComponent<csEarth>().SetIdle();
        }
    }

    public static void StandBy()
    {
        if (goEarth == null) return;

        // Freezes the Earth fully, aims it at city 0 without labelling a city, then sets it idle.
        goEarth.transform.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY;
        goEarth.GetComponent<csEarth>().SetDestination(csCity.getCityAngle(0),-1, true);
        goEarth.GetComponent<csEarth>().SetIdle();
    }
}
