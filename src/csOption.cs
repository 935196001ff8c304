/*
 * Drives the options screen: it toggles the settings held in static flags, shows them as localized
 * labels, and writes them to PlayerPrefs. Awake restores the saved values before Start draws the
 * screen. Each button press goes through the integer OnClick, which flips or acts on one setting
 * and then redraws every label. A name change opens the touch keyboard; OnGUI polls it each frame
 * until it is done or cancelled. Leaving through the main-menu button saves the settings and
 * returns to the previous level.
 */
using UnityEngine;

public class csOption : csMobileHelper
{
	public Transform txtMusic;
	public Transform txtEffect;
	public Transform txtVoice;
	public Transform txtView;
	public Transform txtMove;
	public Transform txtCheck;
	public Transform txtHeat;
	public Transform txtInfo;
	public Transform txtRating;
	public Transform txtVideoAds;
	public Transform txtCommLagWarn;
	
	public Transform inputBox;
	public Renderer btnLogout;
	public Material[] matLogout;
	
	/// <summary>
	/// Static, so these settings outlive the screen and other code can read them; load and save
	/// keep them in step with PlayerPrefs.
	/// </summary>
	public static bool bVoice = true;
	public static bool bCheckAlarm = true;
	public static bool bVideoAds = true;
	public static bool bDoubleClick = false;
	public static bool bTopView = false;
	public static bool bHeatReduce = false;
	public static bool bCommLagWarn = false;
	
	/// <summary>
	/// Values 0 to 13 and 999 are the buttons on the screen. The locale buttons start at 1000 so
	/// that subtracting LOC_KOREA gives the locale index.
	/// </summary>
	enum ButtonID {
		MUSIC = 0,
		EFFECT,
		VIEW,
		MOVE,
		
		VOICE,
		IAP_CHECK_NOTIFY,
		IAP_RESET_RECORD,
		RATING,
		VIDEO_ADS,
		SIGN_OUT,
		
		CHANGE_NAME,
		HEAT_REDUCE,
		REPORT,
		COMM_LAG_WARN,
		
		
		MAINMENU = 999,
		LOC_KOREA = 1000,
		LOC_USA,
		LOC_JPN,
		LOC_GER,
		LOC_CHN
	}

	public GUISkin Skin;
	public csMsText msName;
	
	[HideInInspector] public string strOldName;
	[HideInInspector] public string strMaking;
	private TouchScreenKeyboard keyboard;
	/// <summary>
	/// Set only while the touch keyboard is open for a name change; OnGUI does nothing when it is
	/// false.
	/// </summary>
	private bool bEditName = false;
	
	void Awake()
	{
		load();
	}
	
	public override void Start()
	{
		base.Start();
		
		// A null name is replaced with an empty string so that the later comparison with
		// strOldName and the text update have a value to use.
		if (csGame.my.Name == null) csGame.my.Name = string.Empty;
		strOldName = csGame.my.Name;

		setText(txtInfo, "V " + csGameHelper.VERSION_NAME + "\nBuild " + csGameHelper.VERSION_CODE + "\n");
		// The rating button is shown only for locale 0.
		txtRating.gameObject.SetActive(csLocale.getLocale() == 0);
		
		// Picks the logout button material by the login type's enum value, so matLogout needs one
		// entry per login type.
		btnLogout.material = matLogout[(int)csGame.typeLogIn];
		updateDisplay();
		// Setting the dirty flag makes the next Update redraw the labels and hide the wait
		// indicator.
		csGame.bDirty = true;
	}
	
	public override void Update()
	{
		base.Update();
		
		if (csGame.theGame != null && csGame.bDirty) {
			csGame.bDirty = false;
			updateDisplay();
			csGame.theGame.ShowWait(false);
		}
	}
	
	private void updateDisplay() {
		setText(txtMusic, csText.get(bMusic ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		setText(txtEffect, csText.get(bEffect ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		setText(txtVoice, csText.get(bVoice ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		setText(txtView, csText.get(bTopView ? csText.Type.OPT_TOP : csText.Type.OPT_SIDE));
		setText(txtMove, csText.get(bDoubleClick ? csText.Type.OPT_DOUBLE : csText.Type.OPT_ONE));
		setText(txtCheck, csText.get(bCheckAlarm ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		setText(txtHeat, csText.get(bHeatReduce ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		setText(txtVideoAds, csText.get(bVideoAds ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		setText(txtCommLagWarn, csText.get(bCommLagWarn ? csText.Type.OPT_ON : csText.Type.OPT_OFF));
		
		msName.UpdateText(csGame.my.Name, 0);
	}
	
	/// <summary>
	/// Redraws this screen's labels, then finds every GameObject in the scene and tells each
	/// csMsText on it to reload its text in the new locale.
	/// </summary>
	private void OnLocaleChanged() {
		updateDisplay();
		
		Object[] all = GameObject.FindObjectsOfType(typeof(GameObject));

		foreach (GameObject o in all) {
			csMsText csmt = (csMsText)o.GetComponent(typeof(csMsText));
			if (csmt != null) csmt.OnLocaleChanged();
		}
	}
	
	/// <summary>
	/// EscapeURL encodes a space as '+'. Swapping that for %20 keeps spaces as spaces in the mail
	/// subject and body, so "a b" becomes "a+b" and then "a%20b".
	/// </summary>
	string URLEscape(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
	
	public override void OnClick(csButton button) {
		OnClick(button.buttonID, null);
	}
	
	public override bool OnClick(int idButton, object param)
	{
		switch ((ButtonID)idButton) { 
		case ButtonID.MUSIC:
			bMusic = !bMusic;
			break;
		case ButtonID.EFFECT:
			bEffect = !bEffect;
			break;
		case ButtonID.VOICE:
			bVoice = !bVoice;
			break;
		case ButtonID.VIEW:
			bTopView = !bTopView;
			break;
		case ButtonID.MOVE:
			bDoubleClick = !bDoubleClick;
			break;
		case ButtonID.HEAT_REDUCE:
			bHeatReduce = !bHeatReduce;
			csGame.UpdateFrameRate();
			break;
		case ButtonID.COMM_LAG_WARN:
			bCommLagWarn = !bCommLagWarn;
			break;
		case ButtonID.IAP_CHECK_NOTIFY:
			bCheckAlarm = !bCheckAlarm;
			if (!bCheckAlarm) csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.OPT_CHECKOFF_HELP));
			break;
		// The same button opens or closes the editor. Pressing it while the keyboard is open
		// clears the draft and closes the keyboard without changing the name. Anonymous users get
		// a message instead of a keyboard.
		case ButtonID.CHANGE_NAME:
			if (keyboard != null) {
				strMaking = string.Empty;
				CloseKeyboard();
			} else {
				if (csGame.typeLogIn == csGame.LOGIN_TYPE.Anonymous) {
					csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.GUEST_DONTDOTHAT));
				} else {
					bEditName = true;
					strMaking = csGame.my.Name;
					keyboard = TouchScreenKeyboard.Open(csGame.my.Name, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
				}
			}
			break;
		case ButtonID.IAP_RESET_RECORD:
			csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_BUY_WITH_STAR,
				string.Format(csText.get(csText.Type.IAP_MESSAGE), csText.get(csText.Type.IAP_RESET_RECORD), 10)).nParam = 2;
			break;
		case ButtonID.RATING:
			csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_REVIEW_BONUS, null);
			break;
		case ButtonID.REPORT:
			Application.OpenURL("mailto:help@support.example?subject=" + URLEscape("WRC Issue Report") + "&body=" + URLEscape(
					"REG ID:" + csGame.my.RID + "\r\n" +
					"H/W:" + SystemInfo.deviceModel + "\r\n" +
					"S/W:" + csGameHelper.VERSION_CODE + "\r\n"));
			break;
		case ButtonID.VIDEO_ADS:
			bVideoAds = !bVideoAds;
			break;
		// An anonymous user's name is forced to "Guest". UpdateName runs only if the name differs
		// from the one seen at Start. This case returns early and skips the redraw, because the
		// screen is being left.
		case ButtonID.MAINMENU:
			if (csGame.typeLogIn == csGame.LOGIN_TYPE.Anonymous) csGame.my.Name = "Guest";
			if (strOldName != csGame.my.Name)
				csGame.theGame.UpdateName();
			save();
			csGame.ReturnLevel();
			return true;
		case ButtonID.LOC_KOREA:
		case ButtonID.LOC_USA:
		case ButtonID.LOC_JPN:
		case ButtonID.LOC_GER:
		case ButtonID.LOC_CHN:
			// Maps the button to a locale index, for example LOC_JPN (1002) minus LOC_KOREA (1000)
			// gives 2.
			csLocale.setLocale(idButton - (int)ButtonID.LOC_KOREA);
			OnLocaleChanged();
			break;
		case ButtonID.SIGN_OUT:
			if (csRealTimeManager.Instance != null) csRealTimeManager.Instance.CleanUp();
			csGame.theGame.OnSignOut();
			break;
		default:
			break;
		}
		
		updateDisplay();
		return true;
	}
	
	public static void save()
	{
		PlayerPrefs.SetInt("Music", bMusic ? 1 : 0);
		PlayerPrefs.SetInt("Effect", bEffect ? 1 : 0);
		PlayerPrefs.SetInt("Voice", bVoice ? 1 : 0);

		PlayerPrefs.SetInt("bDoubleClick", bDoubleClick ? 1 : 0);
		PlayerPrefs.SetInt("bTopView", bTopView ? 1 : 0);
		// The alarm flag is stored under "bCheckAlarm2", so the load call must read that same key.
		PlayerPrefs.SetInt("bCheckAlarm2", bCheckAlarm ? 1 : 0);
		PlayerPrefs.SetInt("bHeatReduce", bHeatReduce ? 1 : 0);
		
		PlayerPrefs.SetInt("iBgTile", csBoard.iBackgroundTile);
		PlayerPrefs.SetInt("VideoAds", bVideoAds ? 1 : 0);
		PlayerPrefs.SetInt("CommLagWarn", bCommLagWarn ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// The defaults apply when a key is missing: music, effects, voice and the check alarm are on;
	/// double-click, top view, heat reduction, video ads and lag warning are off; the background
	/// tile is 18. The locale is not read from these preferences and is reset to the default on
	/// every load.
	/// </summary>
	public static void load()
	{
		bMusic = PlayerPrefs.GetInt("Music", 1) == 1;
		bEffect = PlayerPrefs.GetInt("Effect", 1) == 1;
		bVoice = PlayerPrefs.GetInt("Voice", 1) == 1;
		
		bDoubleClick = PlayerPrefs.GetInt("bDoubleClick", 0) == 1;
		bTopView = PlayerPrefs.GetInt("bTopView", 0) == 1;
		
		csLocale.setLocale(csLocale.getDefaultLocale());

		bCheckAlarm = PlayerPrefs.GetInt("bCheckAlarm2", 1) == 1;
		bHeatReduce = PlayerPrefs.GetInt("bHeatReduce", 0) == 1;
		
		csBoard.iBackgroundTile = PlayerPrefs.GetInt("iBgTile", 18);
		bVideoAds = PlayerPrefs.GetInt("VideoAds", 0) == 1;
		bCommLagWarn = PlayerPrefs.GetInt("CommLagWarn", 0) == 1;
	}
	
	/// <summary>
	/// Turns the keyboard off if it is still active, drops it, ends editing and redraws the name.
	/// The redraw shows either the new name or the old one after a cancel.
	/// </summary>
	private void CloseKeyboard()
	{
		if (keyboard != null && keyboard.active) keyboard.active = false;
		keyboard = null;
		bEditName = false;
		msName.UpdateText(csGame.my.Name, 0);
	}
	
	private void OnGUI() {
		if (!bEditName) return;
		
		SetGUIMatrix();
		GUI.skin = Skin;
		
		Rect rect = new Rect();
		Vector3 min = GUI.matrix.inverse.MultiplyPoint(Camera.main.WorldToScreenPoint(inputBox.renderer.bounds.min));
		Vector3 max = GUI.matrix.inverse.MultiplyPoint(Camera.main.WorldToScreenPoint(inputBox.renderer.bounds.max));
		rect.width = max.x - min.x;
		rect.height = max.y - min.y;
		rect.x = min.x;
		// Screen points have their origin at the bottom and GUI points at the top, so y is flipped
		// against DefaultScreenHeight.
		rect.y = DefaultScreenHeight - min.y - rect.height;
		
		GUIStyle gsText = GUI.skin.GetStyle("TextField");
		gsText.alignment = TextAnchor.MiddleLeft;
		
		if (keyboard != null) {
			if (keyboard.wasCanceled) CloseKeyboard();
			else if (keyboard.done) {
				// The typed text is trimmed and cut to at most 16 UTF-8 bytes before it becomes
				// the name.
				csGame.my.Name = makeShort(keyboard.text.Trim(), 16);
				CloseKeyboard();
			}
		}
	}
	
	/// <summary>
	/// Tries prefixes from longest to shortest and returns the first one whose UTF-8 size fits
	/// nBytes and that does not end on a high surrogate, so no character is split in half. For
	/// example, ten Hangul syllables at 3 bytes each are 30 bytes; five of them take 15 bytes and
	/// fit in 16. An empty string skips the loop and is returned as is.
	/// </summary>
	string makeShort(string raw, int nBytes)
	{
		char[] chArray = raw.ToCharArray();
		
		for(int i = chArray.Length; i > 0; i--) {
			if (System.Text.Encoding.UTF8.GetBytes(chArray, 0, i).Length <= nBytes && !char.IsHighSurrogate(chArray[i - 1])) {
				return new string(chArray, 0, i);
			}
		}
		return raw;
	}
}
