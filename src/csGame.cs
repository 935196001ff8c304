/*
 * Keeps the user's data in PlayerPrefs, gives stars back over time, and runs the menus' dialogs,
 * alarms and matchmaking jobs from one object that survives level loads. Update is the loop. It
 * refills stars, shows one queued alarm at a time, joins an invitation accepted outside the game,
 * runs at most one queued JOB once tmJobBlock runs out, relights the globe and ends a forced 60
 * fps period. getUserData loads the saved state and setUserData writes it back after each change.
 * Server pages are asked through AskPage, whose ticket counters make replies arrive in the order
 * the pages were asked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// The game's controller: made in the Intro level and kept across levels. Holds the user's data,
/// the level stack, the dialogs and alarms of the menus, the stars and the main jobs.
/// </summary>
public class csGame : csGameHelper
{
	/// <summary>
	/// Game values are the level indices given to Application.LoadLevel; Level's PLAY and STANDBY
	/// share 3, the Ingame index.
	/// </summary>
	public enum Game { Intro = 0, TOU2015, MainMenu, Ingame, Option, Ranking, Ceremony, RecordList };
	public enum Level { MAIN_MENU = 2, PLAY = 3, STANDBY = 3 };
	/// <summary>
	/// A DLG_TYPE becomes the dialog's nDlgID, which OnDlgReturn switches on to act on the pressed
	/// button's index.
	/// </summary>
	public enum DLG_TYPE {
		DLG_SIMPLE_TEXT = 0, DLG_CHOOSE_PLAY, DLG_LIMITED_FUNCTION, DLG_WAIT4RESPONSE,
		DLG_FAVORITE_10WINS, DLG_FAVORITE_BUY_REPLAY, DLG_BUY_WITH_STAR, DLG_REVIEW_BONUS
	};
	public enum JOB { FIND_MATCH = 0, MULTIPLAYER_HANDSHAKE, CLEAR };
	public enum LOGIN_TYPE { GooglePlay = 0, Anonymous };
	/// <summary>
	/// bProperty is sized by MAX, so it holds five flags and ADS_FREE is the last one.
	/// </summary>
	public enum Property { ADS_FREE = 4, MAX };
	public enum IAP_ID { REPLAY = 0 };

	public delegate void OnParseASP(csTextFile src);
	public delegate void OnTextMessage(int rid, byte[] raw);

	public const int MAX_STAR = 3;
	/// <summary>
	/// 30 * 60 = 1800 seconds, so one star comes back every half hour while below MAX_STAR.
	/// </summary>
	public const float STAR_WAIT = 30 * 60;		// seconds until one star comes back

	public static csGame theGame;

	// user data
	public static player my = new player();
	/// <summary>
	/// The name the server last confirmed; whenever my.Name differs from it, UpdateName sends the
	/// new one.
	/// </summary>
	public static string myOrgName = string.Empty;
	public static player[] champions = new player[3];
	public static int nRank, nLastRank;
	public static int nStar = MAX_STAR;
	/// <summary>
	/// Seconds until the next star comes back; it is reset to STAR_WAIT whenever the stars are
	/// full.
	/// </summary>
	public static float fLeftTimeNextTurn = STAR_WAIT;
	public static int nUsedTurn;
	public static int nGameRID;
	public static bool bDirty;
	/// <summary>
	/// bLoginChosen says whether the user has picked a sign-in at all; it is saved as "LogIn" = -1
	/// when not.
	/// </summary>
	public static LOGIN_TYPE typeLogIn = LOGIN_TYPE.Anonymous;
	static bool bLoginChosen;
	public static bool[] bProperty = new bool[(int)Property.MAX];
	public static ShopItem[] iteminfos = { new ShopItem((int)IAP_ID.REPLAY, 30, 0, 1, false) };
	public static string strHouseURL = string.Empty;
	public static string strHouseApp = string.Empty;
	public static Dictionary<int, string> LOCs = new Dictionary<int, string>();
	public static Dictionary<int, string> imgURLs = new Dictionary<int, string>();
	public static Dictionary<string, Texture> imgCache = new Dictionary<string, Texture>();

	// network (issues 4/5)
	public static csNetwork net;
	/// <summary>
	/// Queue.Synchronized wraps these so that adding and taking from more than one thread is
	/// locked.
	/// </summary>
	public static Queue netMsgs = Queue.Synchronized(new Queue());
	public static Queue netVoice = Queue.Synchronized(new Queue());
	public static OnTextMessage cbOnTextMessage;
	public static Invitation mAcceptedInvitation;
	public static bool bBlockReturnOnDisconnect;
	/// <summary>
	/// bFinding is true while a FindMatch request is out, and CLEAR and OnMatched reset it.
	/// bRecoveryChecked lets RecoverGame run at most once per run.
	/// </summary>
	static bool bFinding, bRecoveryChecked;

	// screen
	public static csDialog popup;
	/// <summary>
	/// Alarms wait here and Update shows them one at a time, each for 3 seconds.
	/// </summary>
	public static Queue<csAlarmMessage> ShortMsgQue = new Queue<csAlarmMessage>();
	public static Queue<JOB> MainJob = new Queue<JOB>();
	/// <summary>
	/// Seconds before the next MainJob may run; it counts down only while a job is queued.
	/// </summary>
	public static float tmJobBlock;
	/// <summary>
	/// Level indices pushed by CallLevel and popped by ReturnLevel.
	/// </summary>
	static Stack<int> stkLevel = new Stack<int>();
	/// <summary>
	/// Time.time until which 60 fps is forced; 0 means no such period.
	/// </summary>
	static float tmFullFrame;

	public AudioClip sndNotice, sndWarnning, sndAccepted, sndDeclined;
	csSimpleText stAlarm;
	GameObject goLitEarth;
	/// <summary>
	/// The globe object and the open-city bits that were last lit; the globe is lit again when
	/// either changes.
	/// </summary>
	long nLitCities = -1;

	void Awake() {
		// theGame is set first so that the static methods can reach this instance, and
		// DontDestroyOnLoad keeps it across levels.
		theGame = this;
		DontDestroyOnLoad(gameObject);
		GetAppParameter();
		sndNotice = Resources.Load<AudioClip>("Sound/notice");
		sndWarnning = Resources.Load<AudioClip>("Sound/warning");
		sndAccepted = Resources.Load<AudioClip>("Sound/accepted");
		sndDeclined = Resources.Load<AudioClip>("Sound/declined");
		GooglePlayGames.PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
	}

	public override void Start() {
		base.Start();
		if (!audio)
			gameObject.AddComponent<AudioSource>();
	}

	public override void Update() {
		base.Update();

		// The leftover is carried: with 1 star, 0.02 s left and a 0.033 s frame, the timer reaches
		// -0.013, the stars become 2 and the timer becomes 1799.987. Each returned star is saved
		// at once.
		if (nStar < MAX_STAR && (fLeftTimeNextTurn -= Time.deltaTime) <= 0) {
			nStar++;
			fLeftTimeNextTurn += STAR_WAIT;
			setUserData();
			if (csMainMenu.theMain) csMainMenu.theMain.UpdateMyInfo();
		}

		// A new alarm starts only after the last one has been destroyed 3 seconds later, and only
		// while there is a main camera to place it.
		if (!stAlarm && ShortMsgQue.Count > 0 && Camera.main) {
			csAlarmMessage m = ShortMsgQue.Dequeue();
			stAlarm = csSimpleText.Create(FindUIPosition(Camera.main, 0, 0, -3), m.strMessage);
			Destroy(stAlarm.gameObject, 3);
			if (m.clip) PlayOneShot(m.clip);
		}

		// an invitation accepted outside the game is joined on the main menu
		if (mAcceptedInvitation != null && csMainMenu.theMain && !popup)
			OnStartInvite();

		// Dequeues one job per frame at most, and only once the block has counted down to zero.
		if (MainJob.Count > 0 && (tmJobBlock -= Time.deltaTime) <= 0) {
			switch (MainJob.Dequeue()) {
			case JOB.FIND_MATCH:
				ConnectNet();
				// RID 0 asks for any opponent. The CLEAR queued below runs 60 s later unless
				// OnMatched empties the queue first.
				net.FindMatch(0);
				bFinding = true;
				csMainMenu.setInfoText(string.Format(csText.get(csText.Type.DLG_MATCH), my.Name));
				csMainMenu.StandBy();
				MainJob.Enqueue(JOB.CLEAR);		// gives up when no match came in time; OnMatched drops it
				tmJobBlock = 60;
				break;
			case JOB.MULTIPLAYER_HANDSHAKE:
				// my RID into the room; once the opponent's came, the server matches the two (the inviter pays a star)
				csRealTimeManager rtm = csRealTimeManager.Instance;
				// Without a manager, the dequeued job is dropped.
				if (rtm == null)
					break;
				if (popup && popup.nDlgID == (int)DLG_TYPE.DLG_WAIT4RESPONSE)
					Destroy(popup.gameObject);
				rtm.SendGameData();
				// The game data is sent on every run of this job; the match request goes on only
				// once the opponent's RID is known and no request is already out.
				if (rtm.ridMatchOpponent == 0 || bFinding)
					break;
				if (!rtm.bInvitation && nStar + my.Purchased < 1) {		// the inviter's star is still owed
					OnShortageOfHeart();
					rtm.CleanUp();
					break;
				}
				// UseTurn queues CLEAR, and the tmJobBlock of 60 set after it keeps that CLEAR
				// waiting while the match is sought.
				UseTurn(JOB.CLEAR, 1, rtm.bInvitation);		// CLEAR gives up when no match came in time
				tmJobBlock = 60;
				ConnectNet();
				net.FindMatch(rtm.ridMatchOpponent);
				bFinding = true;
				// Shows the sixth '/'-separated part of INFO_TEXT.
				csMainMenu.setInfoText(csText.get(csText.Type.INFO_TEXT).Split('/')[5]);
				break;
			// Closes the popup and the wait sign. It reports a failed match only when a request
			// was still out, and then closes the connection and the real-time room.
			case JOB.CLEAR:
				if (popup) Destroy(popup.gameObject);
				popup = null;
				ShowWait(false);
				if (bFinding) {
					bFinding = false;
					net.Close();
					if (csRealTimeManager.Instance != null) csRealTimeManager.Instance.CleanUp();
					ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.DLG_MATCHFAIL), sndDeclined));
				}
				csMainMenu.setInfoText(null);
				csMainMenu.LockEarth(-1);
				break;
			}
		}

		// opened cities lit on the main menu's globe
		if (csMainMenu.goEarth && (goLitEarth != csMainMenu.goEarth || nLitCities != csCity.status)) {
			csEarth earth = csMainMenu.goEarth.GetComponent<csEarth>();
			if (earth && earth.renderer)
				for (int i = 0; i < 20; i++)
					if (csCity.isOpened(i)) earth.EnlightenCity(i);
			goLitEarth = csMainMenu.goEarth;
			nLitCities = csCity.status;
		}

		// Once the forced period has passed, UpdateFrameRate may drop back to 30 fps.
		if (tmFullFrame > 0 && Time.time > tmFullFrame) {
			tmFullFrame = 0;
			UpdateFrameRate();
		}
	}

	#region user data
	/// <summary>
	/// Loads the saved user with defaults for a first run; myOrgName falls back to the loaded name.
	/// </summary>
	public static void getUserData() {
		my.RID = PlayerPrefs.GetInt("RID", 0);
		my.UUID = PlayerPrefs.GetString("UUID", string.Empty);
		my.Name = PlayerPrefs.GetString("Name", "Guest");
		my.RP = PlayerPrefs.GetInt("RP", 0);
		my.LC = PlayerPrefs.GetInt("LC", 0);
		my.Victory = PlayerPrefs.GetInt("Victory", 0);
		my.Win = PlayerPrefs.GetInt("Win", 0);
		my.Draw = PlayerPrefs.GetInt("Draw", 0);
		my.Lose = PlayerPrefs.GetInt("Lose", 0);
		my.Purchased = PlayerPrefs.GetInt("Purchased", 0);
		my.UsedStar = PlayerPrefs.GetInt("UsedStar", 0);
		myOrgName = PlayerPrefs.GetString("OrgName", my.Name);
		nGameRID = PlayerPrefs.GetInt("nGameRID", 0);
		nUsedTurn = PlayerPrefs.GetInt("nUsedTurn", 0);
		int nLogIn = PlayerPrefs.GetInt("LogIn", -1);
		bLoginChosen = nLogIn >= 0;
		typeLogIn = nLogIn == (int)LOGIN_TYPE.GooglePlay ? LOGIN_TYPE.GooglePlay : LOGIN_TYPE.Anonymous;
		// The city bits are a long, which SetInt's int can't hold, so they are stored as text.
		csCity.status = long.Parse(PlayerPrefs.GetString("City", "0"));

		// stars that came back while the game was off
		nStar = PlayerPrefs.GetInt("nStar", MAX_STAR);
		// NextStar holds the UTC ticks at which the next star is due. If 2 stars were saved and
		// that moment was 40 minutes ago, the timer reads -2400; the loop makes 3 stars at -600
		// and stops at MAX_STAR. The default "0" lies far in the past and so fills the stars.
		long tNext = long.Parse(PlayerPrefs.GetString("NextStar", "0"));
		fLeftTimeNextTurn = (float)(tNext - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond;
		while (nStar < MAX_STAR && fLeftTimeNextTurn <= 0) {
			nStar++;
			fLeftTimeNextTurn += STAR_WAIT;
		}
		// Full stars restart the wait, so the next used star takes a whole STAR_WAIT to come back.
		if (nStar >= MAX_STAR)
			fLeftTimeNextTurn = STAR_WAIT;

		csOption.load();
		UpdateFrameRate();
		// A saved UUID means the user is registered and logs in now; a new user gets one in
		// OnEventResult.
		if (my.UUID != string.Empty && theGame)
			theGame.Login();
	}

	/// <summary>
	/// Writes every field getUserData reads, with nulls stored as empty text, and flushes with
	/// Save.
	/// </summary>
	public static void setUserData() {
		PlayerPrefs.SetInt("RID", my.RID);
		PlayerPrefs.SetString("UUID", my.UUID == null ? string.Empty : my.UUID);
		PlayerPrefs.SetString("Name", my.Name == null ? string.Empty : my.Name);
		PlayerPrefs.SetInt("RP", my.RP);
		PlayerPrefs.SetInt("LC", my.LC);
		PlayerPrefs.SetInt("Victory", my.Victory);
		PlayerPrefs.SetInt("Win", my.Win);
		PlayerPrefs.SetInt("Draw", my.Draw);
		PlayerPrefs.SetInt("Lose", my.Lose);
		PlayerPrefs.SetInt("Purchased", my.Purchased);
		PlayerPrefs.SetInt("UsedStar", my.UsedStar);
		PlayerPrefs.SetString("OrgName", myOrgName == null ? string.Empty : myOrgName);
		PlayerPrefs.SetInt("nGameRID", nGameRID);
		PlayerPrefs.SetInt("nUsedTurn", nUsedTurn);
		PlayerPrefs.SetInt("LogIn", bLoginChosen ? (int)typeLogIn : -1);
		PlayerPrefs.SetString("City", csCity.status.ToString());
		PlayerPrefs.SetInt("nStar", nStar);
		// The inverse of getUserData: the seconds left are turned into the absolute UTC tick at
		// which the star is due, so time spent with the game off still counts.
		PlayerPrefs.SetString("NextStar", (DateTime.UtcNow.Ticks + (long)(fLeftTimeNextTurn * TimeSpan.TicksPerSecond)).ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The terms page's answer: accepted makes the user (a new UUID, registered on the server) and
	/// goes to the main menu.
	/// </summary>
	public static void OnEventResult(bool bResult) {
		// Refusing the terms quits the application.
		if (!bResult) {
			Application.Quit();
			return;
		}
		my.UUID = Guid.NewGuid().ToString();
		setUserData();
		theGame.Login();
		Application.LoadLevel((int)Game.MainMenu);
	}
	#endregion

	#region levels
	/// <summary>
	/// Pushes the current level so that ReturnLevel comes back to it.
	/// </summary>
	public static void CallLevel(int nLevel, bool bAds) {
		stkLevel.Push(Application.loadedLevel);
		Application.LoadLevel(nLevel);
	}

	public static void ReturnLevel() {
		// With nothing pushed, it returns to the main menu.
		Application.LoadLevel(stkLevel.Count > 0 ? stkLevel.Pop() : (int)Game.MainMenu);
	}

	public static void ReturnLevelWithADs() {
		ReturnLevel();
	}

	/// <summary>
	/// Returns -1 when no level has been pushed.
	/// </summary>
	public static int GetParentLevel() {
		return stkLevel.Count > 0 ? stkLevel.Peek() : -1;
	}
	#endregion

	#region screen
	public static void SetFullFrameRate(int nSeconds) {
		// Max only lengthens the period: at Time.time 100 with nSeconds 5 and a deadline of 110
		// already set, it stays 110.
		tmFullFrame = Mathf.Max(tmFullFrame, Time.time + nSeconds);
		Application.targetFrameRate = 60;
	}

	public static void UpdateFrameRate() {
		// Runs at 30 fps only when heat reduction is on and no forced period is running.
		Application.targetFrameRate = csOption.bHeatReduce && tmFullFrame == 0 ? 30 : 60;
	}

	public static bool IsKeyDowned() {
		return Input.anyKeyDown || Input.GetKeyDown(KeyCode.Escape);
	}

	/// <summary>
	/// texts[0] is the message and the rest are buttons, so a button's place in the array is the
	/// nResult OnDlgReturn receives. The dialog has no countdown.
	/// </summary>
	public csDialog CreateDialog(DLG_TYPE type, string strMsg = null) {
		string[] texts = null;
		int nParam = 0;

		switch (type) {
		case DLG_TYPE.DLG_SIMPLE_TEXT:
			texts = new string[] { strMsg, csText.get(csText.Type.OK) };
			break;
		case DLG_TYPE.DLG_CHOOSE_PLAY:
			nParam = strMsg == null ? 1 : 0;		// 1: asked on Start, so not watching starts the match
			texts = new string[] { strMsg == null ? csText.get(csText.Type.PLAY_CHOICE_INFO) : strMsg,
				csText.get(csText.Type.PLAY_WATCH), csText.get(csText.Type.PLAY_NOTWATCH) };
			break;
		case DLG_TYPE.DLG_LIMITED_FUNCTION:
			texts = new string[] { csText.get(csText.Type.GUEST_DONTDOTHAT),
				csText.get(csText.Type.GP_SIGNIN), csText.get(csText.Type.CANCEL) };
			break;
		case DLG_TYPE.DLG_WAIT4RESPONSE:
			texts = new string[] { csText.get(csText.Type.GP_MATCH_WAIT), csText.get(csText.Type.CANCEL) };
			break;
		// Buttons map to OK = 0, watch = 1 and cancel = 2, as OnDlgReturn reads them.
		case DLG_TYPE.DLG_FAVORITE_10WINS:
			texts = new string[] { strMsg, csText.get(csText.Type.OK),
				csText.get(csText.Type.PLAY_WATCH), csText.get(csText.Type.CANCEL) };
			break;
		case DLG_TYPE.DLG_FAVORITE_BUY_REPLAY:
		case DLG_TYPE.DLG_BUY_WITH_STAR:
			texts = new string[] { strMsg, csText.get(csText.Type.OK), csText.get(csText.Type.CANCEL) };
			break;
		case DLG_TYPE.DLG_REVIEW_BONUS:
			texts = new string[] { csText.get(csText.Type.LEAVE_MSG_BONUS),
				csText.get(csText.Type.OPT_RATING), csText.get(csText.Type.CANCEL) };
			break;
		}

		// Only one popup exists at a time. Destroying the old one does not call its Return, so
		// OnDlgReturn is not called for it.
		if (popup) Destroy(popup.gameObject);
		GameObject go = csDialog.Create((int)type, texts, this,
			Camera.main ? FindUIPosition(Camera.main, 0, 0, -5) : Vector3.zero, null, null, false, 0);
		popup = go.GetComponent<csDialog>();
		popup.nParam = nParam;
		return popup;
	}

	public override bool OnDlgReturn(csDialog dialog) {
		// The dialog has already destroyed itself, so popup is cleared first. A timed-out dialog
		// (nResult -1) matches no case.
		popup = null;
		switch ((DLG_TYPE)dialog.nDlgID) {
		case DLG_TYPE.DLG_CHOOSE_PLAY:
			if (dialog.nResult == 0)
				ShowRewardVideo(true);
			else if (dialog.nResult == 1 && dialog.nParam == 1 && MainJob.Count == 0)
				UseTurn(JOB.FIND_MATCH, 1, false);
			break;
		case DLG_TYPE.DLG_LIMITED_FUNCTION:
			if (dialog.nResult == 0)
				OnSelectLogin(LOGIN_TYPE.GooglePlay);
			break;
		case DLG_TYPE.DLG_WAIT4RESPONSE:
			if (dialog.nResult == 0) {
				// Cancelling the wait cleans up the real-time manager, leaves the room and tells
				// the user.
				if (csRealTimeManager.Instance != null) csRealTimeManager.Instance.CleanUp();
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();		// CleanUp leaves only a connected room
				ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.GP_MATCH_CANCELED), sndDeclined));
			}
			break;
		case DLG_TYPE.DLG_FAVORITE_10WINS:
			if (dialog.nResult == 1)
				ShowRewardVideo(true);
			else if (dialog.nResult == 0)
				OnPurchase();
			break;
		case DLG_TYPE.DLG_FAVORITE_BUY_REPLAY:
		case DLG_TYPE.DLG_BUY_WITH_STAR:
			if (dialog.nResult == 0)
				OnPurchase();
			break;
		case DLG_TYPE.DLG_REVIEW_BONUS:
			if (dialog.nResult == 0)
				OpenMarket(string.Empty);
			break;
		}
		return true;
	}

	// No store can be reached: every purchase is unavailable.
	void OnPurchase() {
		CreateDialog(DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.DLG_NETWORKFAIL));
	}
	#endregion

	#region stars and jobs
	public void UseTurn(JOB job, int nTurn, bool bFree) {
		// Stars are spent before purchased ones: with 1 star, 2 purchased and nTurn 2, n is 1,
		// leaving 0 stars and 1 purchased, and UsedStar rises by 2.
		if (!bFree) {
			if (nStar + my.Purchased < nTurn) {
				OnShortageOfHeart();
				return;
			}
			int n = Mathf.Min(nStar, nTurn);
			nStar -= n;
			my.Purchased -= nTurn - n;
			my.UsedStar += nTurn;
		}
		// Free jobs skip payment but still count as a used turn and are saved before the job is
		// queued.
		nUsedTurn++;
		setUserData();
		if (csMainMenu.theMain) csMainMenu.theMain.UpdateMyInfo();
		MainJob.Enqueue(job);
	}

	public void OnShortageOfHeart() {
		CreateDialog(DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.NOT_ENOUGH_RESERVED_HEART));
	}
	#endregion

	#region sign-in and menu
	public void OnStart() {
		// Offers the sign-in choice until one is made, and shows the waiting invitation count.
		if (!bLoginChosen && csMainMenu.theMain) csMainMenu.theMain.showSignIn(true);
		if (csMainMenu.theMain) csMainMenu.theMain.setInvitation(nInvitations);
		UpdateFrameRate();
		// A game left unfinished (nGameRID set) is checked once per run.
		if (nGameRID != 0 && !bRecoveryChecked)
			RecoverGame();
		bRecoveryChecked = true;
	}

	public void OnSelectLogin(LOGIN_TYPE type) {
		if (csMainMenu.theMain) csMainMenu.theMain.showSignIn(false);
		// Anonymous needs no round trip. A platform sign-in is authenticated and its callback
		// moved to the UI thread.
		if (type == LOGIN_TYPE.Anonymous) {
			OnLogin(false);
			return;
		}
		ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.INFO_TEXT).Split('/')[8], sndNotice));
		Social.localUser.Authenticate(bOK => RunOnUIThread(() => {
			if (!bOK) ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.DLG_NETWORKFAIL), sndDeclined));
			// OnLogin runs even on failure, with false, so a failed sign-in leaves the user as an
			// anonymous Guest.
			OnLogin(bOK);
		}));
	}

	void OnLogin(bool bGooglePlay) {
		typeLogIn = bGooglePlay ? LOGIN_TYPE.GooglePlay : LOGIN_TYPE.Anonymous;
		bLoginChosen = true;
		my.Name = bGooglePlay ? Social.localUser.userName : "Guest";
		// The server is told only when the name differs from the one it confirmed.
		if (my.Name != myOrgName) UpdateName();
		setUserData();
		if (csMainMenu.theMain) csMainMenu.theMain.UpdateMyInfo();
	}

	public void OnSignOut() {
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		typeLogIn = LOGIN_TYPE.Anonymous;
		bLoginChosen = false;
		my.Name = "Guest";
		if (my.Name != myOrgName) UpdateName();
		setUserData();
	}

	/// <summary>
	/// Offline two players on this phone: both sides local, no game RID, so no clock and no report.
	/// </summary>
	public void LocalMatch() {
		csBoard.p1 = my;
		csBoard.p2 = new player();
		csBoard.p2.Name = csText.get(csText.Type.GUEST);
		csBoard.player1 = csBoard.PLAYER_TYPE.LOCAL;
		csBoard.player2 = csBoard.PLAYER_TYPE.LOCAL;
		CallLevel((int)Game.Ingame, false);
	}

	/// <summary>Opens the real-time connection unless it is open; matches come to OnMatched.</summary>
	public static void ConnectNet() {
		// One csNetwork is made and reused; it is only reconnected when it is closed.
		if (net == null) {
			net = new csNetwork();
			net.cbOnMatched = theGame.OnMatched;
		}
		if (!net.IsConnected())
			net.Connect(my.RID);
	}

	/// <summary>
	/// The server paired me: a person's game starts with the board's READY handshake (both NONE), a
	/// computer player's (RID 50..99) at once, played by the AI on this phone.
	/// </summary>
	public void OnMatched(int nRID) {
		bFinding = false;
		// Emptying MainJob drops the pending CLEAR, so the found match is not cancelled 60 s
		// later.
		MainJob.Clear();
		tmJobBlock = 0;
		// The two players are read from the connection in order, first p1 and then p2.
		csBoard.p1 = ReadPlayer(null);
		csBoard.p2 = ReadPlayer(null);
		StartMatch(nRID, false);
	}

	player ReadPlayer(csTextFile src) {
		player p = new player();
		if (src == null)
			p.Receive(net);
		else {
			p.RID = src.getIntArg(0);
			p.RP = src.getIntArg(1);
			p.LC = src.getIntArg(2);
			p.Name = src.readNextLine();
			p.LOC = src.readNextLine();
		}
		// A player with my RID is returned as the my object itself, which StartMatch's reference
		// comparison with the opponent relies on.
		return p.RID == my.RID ? my : p;
	}

	void StartMatch(int nRID, bool bRecovery) {
		player opp = csBoard.GetOpponent();
		csBoard.PLAYER_TYPE me = csBoard.PLAYER_TYPE.LOCAL, other = csBoard.PLAYER_TYPE.AI;
		if (opp.RID < 50 || opp.RID > 99) {
			me = bRecovery ? csBoard.PLAYER_TYPE.LOCAL : csBoard.PLAYER_TYPE.NONE;
			other = bRecovery ? csBoard.PLAYER_TYPE.REMOTE : csBoard.PLAYER_TYPE.NONE;
		}
		csBoard.player1 = csBoard.p1 == opp ? other : me;
		csBoard.player2 = csBoard.p2 == opp ? other : me;
		nGameRID = nRID;
		setUserData();
		// Network messages from before this game are discarded.
		netMsgs.Clear();
		CallLevel((int)Game.Ingame, false);
	}

	/// <summary>A game left by a restart: read back from the server and continued on the board.</summary>
	void RecoverGame() {
		csMainMenu.setInfoText(csText.get(csText.Type.INFO_TEXT).Split('/')[3]);
		RequestCurrentGame(src => {
			csMainMenu.setInfoText(null);
			// The reply must name the saved game, carry 3 as its second argument and contain scene
			// 49; otherwise the saved game is forgotten and the user is told.
			if (src.getIntArg(0) != nGameRID || src.getIntArg(1) != 3 || !src.readScene(49)) {
				nGameRID = 0;
				setUserData();
				CreateDialog(DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.DLG_RECOVERY_FAIL));
				return;
			}
			// Scene 49 gives the move log and both clocks, and scene 50 with the scene after it
			// gives p1 and p2.
			csBoard.recovery = new BoardBackup(src.readWholeSceneText(), src.getIntArg(2), src.getIntArg(3));
			src.readScene(50);
			csBoard.p1 = ReadPlayer(src);
			src.readNextScene();
			csBoard.p2 = ReadPlayer(src);
			ConnectNet();
			StartMatch(nGameRID, true);
		});
	}

	/// <summary>
	/// The invite button: refused to a guest or a player short of stars as the main menu says; else
	/// joins the invitation accepted outside the game, or one from the inbox when any came, or invites.
	/// </summary>
	public void OnStartInvite() {
		Invitation inv = mAcceptedInvitation;
		// The invitation is taken before anything else, so Update's trigger runs this only once
		// for it.
		mAcceptedInvitation = null;
		if (typeLogIn == LOGIN_TYPE.Anonymous)
			CreateDialog(DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.GUEST_DONTDOTHAT));
		else if (inv == null && nStar + my.Purchased < 1)
			CreateDialog(IsRewardVideoAvailable(false) ? DLG_TYPE.DLG_CHOOSE_PLAY : DLG_TYPE.DLG_SIMPLE_TEXT, csText.get(csText.Type.GP_MATCH_NOTENOUGHSTAR));
		else if (inv != null)
			csRealTimeManager.AcceptInvitation(inv.InvitationId);
		else if (nInvitations > 0) {
			// The inbox count is lowered before the inbox is opened.
			if (csMainMenu.theMain) csMainMenu.theMain.setInvitation(--nInvitations);
			csRealTimeManager.AcceptFromInbox();
		} else
			csRealTimeManager.CreateWithInvitationScreen();
	}

	static int nInvitations;

	/// <summary>Counts an invitation on the main menu; one accepted outside the game is kept to join.</summary>
	void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept) {
		// An invitation accepted outside the game is kept for Update to join on the main menu; any
		// other one is counted and announced.
		if (shouldAutoAccept) {
			mAcceptedInvitation = invitation;
			return;
		}
		ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.GP_MATCH_INCOMING), sndNotice));
		nInvitations++;
		if (csMainMenu.theMain) csMainMenu.theMain.setInvitation(nInvitations);
	}
	#endregion

	#region server
	/// <summary>
	/// Ticket counters: nAsked numbers each request and nAnswered counts finished ones.
	/// </summary>
	int nAsked, nAnswered;

	void Ask(string strPage, string strQuery, OnParseASP cb, bool bRetry = false) {
		StartCoroutine(AskPage(strPage, () => strQuery, cb, bRetry));
	}

	/// <summary>
	/// Asks a server page after the pages asked before it have answered, so moves, results and
	/// reloads reach the server in order. The reply goes to cb on the main thread. On a failure cb is
	/// not called: a board waiting without buttons (bRetry) asks again, otherwise the user is told.
	/// </summary>
	IEnumerator AskPage(string strPage, Func<string> query, OnParseASP cb, bool bRetry) {
		// With tickets 0, 1 and 2 out, ticket 2 waits until nAnswered reaches 2, that is, until
		// both earlier requests are done.
		int nTicket = nAsked++;
		while (nAnswered < nTicket)
			yield return null;
		// query() is called only now, so values such as my.RID are read when the page is sent, not
		// when it was asked.
		WWW www = new WWW(csNetwork.ServerURL.TrimEnd('/') + "/" + strPage + "?" + query());
		yield return www;
		// With bRetry, a failing page is asked again every 3 seconds for as long as it fails.
		while (bRetry && www.error != null) {
			yield return new WaitForSeconds(3);
			www = new WWW(csNetwork.ServerURL.TrimEnd('/') + "/" + strPage + "?" + query());
			yield return www;
		}
		// The counter rises on failure too, so a failed page does not hold back the ones after it.
		nAnswered++;
		if (www.error != null) {
			ShowWait(false);
			ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.DLG_NETWORKFAIL), sndDeclined));
		} else if (cb != null)
			cb(new csTextFile(www.text));
	}

	/// <summary>Registers a new UUID or loads my data, the champions and the house app.</summary>
	void Login() {
		// The country goes along only when ISOCOUNTRY is not empty.
		Ask("login", "uuid=" + WWW.EscapeURL(my.UUID) + "&name=" + WWW.EscapeURL(my.Name) +
			(ISOCOUNTRY.Length > 0 ? "&loc=" + ISOCOUNTRY : string.Empty), OnMe);
	}

	/// <summary>
	/// The "me" scene (1), then in a login reply the champions (5, a RID never 0) and the house app (6).
	/// A finals win (Victory up) fills the stars and opens the ceremony.
	/// </summary>
	void OnMe(csTextFile src) {
		// A reply without scene 1 changes nothing. The old Victory count is kept to spot a new
		// finals win.
		if (!src.readScene(1))
			return;
		int nVictory = my.Victory;
		my.RID = src.getIntArg(0);
		my.RP = src.getIntArg(1);
		my.LC = src.getIntArg(2);
		my.Victory = src.getIntArg(3);
		my.Win = src.getIntArg(4);
		my.Draw = src.getIntArg(5);
		my.Lose = src.getIntArg(6);
		nRank = src.getIntArg(8);
		nLastRank = src.getIntArg(9);
		myOrgName = my.Name = src.readNextLine();
		my.LOC = src.readNextLine();
		my.UUID = src.readNextLine();
		// Scene 6 is found only in a login reply. After reading it, the reader goes back to scene
		// 1 and reads the next three scenes as champions; a slot stays null when a scene is
		// missing or its RID is 0.
		if (src.readScene(6)) {
			strHouseURL = src.readNextLine();
			strHouseApp = src.readNextLine();
			src.readScene(1);
			for (int i = 0; i < champions.Length; i++) {
				champions[i] = null;
				if (src.readNextScene() && src.getIntArg(0) != 0) {
					champions[i] = new player();
					champions[i].RID = src.getIntArg(0);
					champions[i].RP = src.getIntArg(1);
					champions[i].LC = src.getIntArg(2);
					champions[i].Victory = src.getIntArg(3);
					champions[i].Win = src.getIntArg(4);
					champions[i].Draw = src.getIntArg(5);
					champions[i].Lose = src.getIntArg(6);
					champions[i].Name = src.readNextLine();
					champions[i].LOC = src.readNextLine();
				}
			}
		}
		if (my.Victory > nVictory)
			nStar = MAX_STAR;
		bDirty = true;
		setUserData();
		// A new finals win loads the ceremony level instead of refreshing the main menu.
		if (my.Victory > nVictory)
			Application.LoadLevel((int)Game.Ceremony);
		else if (csMainMenu.theMain)
			csMainMenu.theMain.UpdateMyInfo();
	}

	public void RequestRanking(int nFrom, int nCount, OnParseASP cb) {
		Ask("ranking", "rid=" + my.RID + "&from=" + nFrom + "&count=" + nCount, cb);
	}

	public void RequestRecordList(int nType, int nPage, int rid, int rf, OnParseASP cb) {
		Ask("records", "type=" + nType + "&page=" + nPage + "&rid=" + rid + "&rf=" + rf, cb);
	}

	public void RequestReplay(int id, OnParseASP cb) {
		Ask("replay", "id=" + id + "&rid=" + my.RID, cb);
	}

	public void RequestMatchRecord(int rid1, int rid2, OnParseASP cb) {
		// Both match and current retry until the server answers, so their callbacks only ever see
		// a reply.
		Ask("match", "p1=" + rid1 + "&p2=" + rid2, cb, true);
	}

	public void RequestCurrentGame(OnParseASP cb) {
		Ask("current", "rid=" + my.RID, cb, true);
	}

	public void UpdateGameRecord(bool bSide, string strMove, int nLeftTime) {
		// The side goes as 1 for true and 0 for false, and the move text is URL-escaped.
		Ask("record", "gid=" + nGameRID + "&side=" + (bSide ? 1 : 0) + "&move=" + WWW.EscapeURL(strMove) + "&lt=" + nLeftTime, null);
	}

	public void UpdateGameResult(int nResult) {
		Ask("result", "gid=" + nGameRID + "&r=" + nResult + "&rid=" + my.RID, null);
	}

	public void UpdateTurn() {
		// Logging in again reloads my data through OnMe.
		Login();
	}

	public void UpdateName() {
		// the RID is read when sent, so a name chosen before the registration's reply goes under it
		string strName = my.Name;
		// The reply is parsed by OnMe, so the confirmed name becomes myOrgName.
		StartCoroutine(AskPage("name", () => "rid=" + my.RID + "&name=" + WWW.EscapeURL(strName), OnMe, false));
	}
	#endregion
}
