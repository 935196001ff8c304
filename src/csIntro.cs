/*
 * Runs the intro scene: on start it loads user data and, on Android, asks the Java side to set up
 * ads. It then moves on after three seconds, an accepted invitation or a key press.
 */
using UnityEngine;

public class csIntro : csMobileHelper
{
    private float tmWait = 3.0f;

    public override void Start()
    {
        base.Start();
        csGame.getUserData();
        
        if (Application.platform == RuntimePlatform.Android)
        {
            if( csOption.bVideoAds)
            {
                csGame.theGame.MakeJavaCall("makeupVideoAds");
            }
            csGame.theGame.MakeJavaCall("initializeBlockableAds");
        }
        
        if (csGame.nGameRID != 0 || csGame.mAcceptedInvitation != null)
            Application.LoadLevel("MainMenu");		// a long period for between Splash and here. we skip intro
    }

    public override void Update()
    {
        base.Update();

        tmWait -= Time.deltaTime;

        if (tmWait < 0 || csGame.mAcceptedInvitation != null || csGame.IsKeyDowned()) { LoadNext(); }
    }

    private void LoadNext()
    {
        // A player with no UUID goes to the TOU2015 scene first, with csGame.OnEventResult
        // registered as its callback.
        if (csGame.my.UUID != string.Empty)
            Application.LoadLevel("MainMenu");
        else
        {
            csSimpleTextView2.setCallBack(csGame.OnEventResult);
            Application.LoadLevel("TOU2015");
        }

    }
}
