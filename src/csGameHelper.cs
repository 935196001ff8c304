/*
 * Connects game code to the Android host activity through Unity's AndroidJavaClass and
 * AndroidJavaObject: each wrapper gets the current activity from UnityPlayer and calls a named
 * Java method on it, either an instance or a static method. Most wrappers catch and ignore any
 * exception, so a failed call simply does nothing. A synchronized queue lets other threads hand
 * delegates to Update, which runs them on the main thread each frame. GetAppParameter overwrites
 * the static defaults for market, version, country and retail mode with values from Java; csLocale
 * reads MARKET. Wrappers that return a value fall back to false or null on failure, and
 * OpenBrowser falls back to Application.OpenURL.
 */
using UnityEngine;
using System;
using System.Collections;

public class csGameHelper : csMobileHelper
{
	public static int MARKET = 4;
    public static string VERSION_NAME = "2.04.04";
    public static string VERSION_CODE = "20160113";

    public static string ISOCOUNTRY = string.Empty;

    public enum RetailMode { Regular, AsiaDigi };
	public static RetailMode RETAIL_MODE = RetailMode.Regular;
	
    //thread queue prototype
	public delegate void _runOnUIthread();
	/// <summary>
	/// The synchronized wrapper lets Enqueue from any thread and Dequeue in Update proceed without
	/// racing; each entry is a _runOnUIthread delegate.
	/// </summary>
	private static System.Collections.Queue _threads = System.Collections.Queue.Synchronized(new System.Collections.Queue());

    /// <summary>
    /// The whole queue is drained in one frame, including delegates added while draining, because
    /// Count is checked again on every pass; an exception from a delegate escapes Update and leaves
    /// the remaining entries for the next frame.
    /// </summary>
    public override void Update()
    {
        //Main thread function, called once per frame
		while (_threads.Count > 0)
			((_runOnUIthread)_threads.Dequeue())();
    }

    public void RunOnUIThread(_runOnUIthread proc) {
        //Android doesn't allow non-UI thread update its UI, so update it on update() callback
        _threads.Enqueue(proc);
    }
	
	/// <summary>
	/// Calls a no-argument instance method named strFunc on the current activity; any exception is
	/// caught and ignored.
	/// </summary>
	public void MakeJavaCall(string strFunc){
		try {
			AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			ajo.Call(strFunc);
		}
		catch(Exception e){
		}
	}
	
	/// <summary>
	/// Has no try, so an exception here reaches the caller; every wrapper below calls it inside its
	/// own try.
	/// </summary>
	public static AndroidJavaObject MainActivity(){
		AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		return ajc.GetStatic<AndroidJavaObject>("currentActivity");
	}
	
	public virtual void PrepareNextInterstitial(){
		MakeJavaCall("PrepareNextInterstitial");
	}
	
	/// <summary>
	/// The Java call is deferred to the next Update through the queue, so this try only guards the
	/// enqueue; an exception from blockAds is thrown from Update instead.
	/// </summary>
	public void SetAdsBlock(bool bBlock){
		try {
			RunOnUIThread(delegate {
				MainActivity().CallStatic("blockAds", "Ex", bBlock);
			});
		}
		catch(Exception e){
		}
	}
	
	public virtual void ShowFullScreen(){
		MakeJavaCall("ShowFullScreen");
	}
	
	public void Share(){
		MakeJavaCall("Share");
	}

	/// <summary>
	/// Returns false without calling Java when csOption.bVideoAds is off, and also when the call
	/// throws.
	/// </summary>
	public bool IsRewardVideoAvailable(bool bCheckCoolTime){
		try {
			if(csOption.bVideoAds)
				return MainActivity().Call<bool>("IsRewardVideoAvailable", bCheckCoolTime);
		}
		catch(Exception e){ }

		return false;
	}

	public void ShowRewardVideo(bool bResetCoolTime){
		try {
			MainActivity().Call("ShowRewardVideo", bResetCoolTime);
		}
		catch(Exception e){ }
	}
	
	public virtual void ShowBanner(bool bShow){
		try {
			MainActivity().Call("ShowBanner", bShow);
		}
		catch(Exception e){
		}
	}

	/// <summary>
	/// Returns false if the static Java call throws.
	/// </summary>
	public static bool IsInstalled(string strPackage){
		bool bOK = false;
		try {
			bOK = MainActivity().CallStatic<bool>("isInstalledPackage", strPackage);
		}
		catch(Exception e){
		}
		
		return bOK;
	}
	
	/// <summary>
	/// Fields are assigned in order, so if one call throws, the earlier ones keep their new values
	/// and the later ones keep their defaults; retailMode is cast straight to the enum (0 Regular,
	/// 1 AsiaDigi).
	/// </summary>
	public virtual void GetAppParameter(){
		try {
			AndroidJavaObject ajo = MainActivity();
			MARKET = ajo.Call<int>("getMarket");
			VERSION_NAME = ajo.Call<string>("getVersionName");
			VERSION_CODE = ajo.Call<string>("getVersionCode");
			ISOCOUNTRY = ajo.CallStatic<string>("getCountry");
			RETAIL_MODE = (RetailMode)ajo.GetStatic<int>("retailMode");
		}
		catch(Exception e){
		}
	}
	
	/// <summary>
	/// Returns null when the Java call fails; getDefaultLocale treats null as not "zh_CN".
	/// </summary>
	public static string GetLocale(){
		string str = null;
		try {
			AndroidJavaObject ajo = MainActivity();
			str = ajo.CallStatic<string>("getLocale");
		}
		catch(Exception e){
		}
		
		return str;
	}
	
	public virtual void UpdateGame(){
		MakeJavaCall("UpdateGame");
	}
	
	/// <summary>
	/// bShowOffer picks which of two Java methods is called.
	/// </summary>
	public virtual void TapJoyLink(bool bShowOffer = false){
		if(bShowOffer)
			MakeJavaCall("ShowOffer");
		else
			MakeJavaCall("UseTapJoy");
	}
	
	public virtual void MeTapsCoinLink(){
		MakeJavaCall("UseMeTapsCoin");
	}
	
	public virtual void MakeMoney(int nItemType){
		try {
			MainActivity().Call("MakeMoney", nItemType);
		}
		catch(Exception e){
		}
	}
	
	/// <summary>
	/// On Android this opens an in-app web window at rc, with each coordinate truncated to int; on
	/// any other platform, or if the Java call throws, it falls through to Application.OpenURL.
	/// </summary>
	public static void OpenBrowser(string url, Rect rc){
		try {
			if(Application.platform == RuntimePlatform.Android){
				MainActivity().Call("OpenWebWindow", url, (int)rc.x, (int)rc.y, (int)rc.width, (int)rc.height);
				return;
			}
		}
		catch(Exception e){
		}
		
		Application.OpenURL(url);
	}
	
	/// <summary>
	/// Unlike OpenBrowser, there is no fallback, so off Android this does nothing.
	/// </summary>
	public static void OpenMarket(string strMarketParam){
		try {
			if(Application.platform == RuntimePlatform.Android){
				MainActivity().CallStatic("goDownload", strMarketParam);
				return;
			}
		}
		catch(Exception e){
		}
	}
	
	public static void ShowPlusButton(bool bShow, int left=0, int top=0){
		try {
			if(Application.platform == RuntimePlatform.Android){
				MainActivity().Call("ShowPlusButton", bShow, left, top);
				return;
			}
		}
		catch(Exception e){
		}
	}
	
	/// <summary>
	/// Returns false only when the Java call threw, so the caller can tell whether the wait
	/// indicator was actually toggled.
	/// </summary>
	public virtual bool ShowWait(bool bShow){
		try {
			MainActivity().CallStatic("showWait", bShow);
		}
		catch(Exception e){
			return false;
		}
		
		return true;
	}
}
