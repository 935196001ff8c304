/*
 * Registers a builder for each level name with EngineHost, which calls it when that level loads.
 * Each builder creates a main camera, usually a UI root on layer 8 at x 1000, and the level's main
 * script on that root. It then uses Make's helpers to add buttons that carry a handler script and
 * an id, and text, part and panel objects whose components are stored in the script's fields.
 * Prefabs and sounds come from the static fields Assets.Load filled, so Load must run before any
 * level loads. GameHost's click command finds buttons by the names given here.
 */
using UnityEngine;
using static Host.Make;

namespace Host
{
	// Each level's objects, built as its scene would hold them, with the fields the Inspector would set.
	static class Levels
	{
		public static void Register()
		{
			// These names are what Application.loadedLevelName reports, and GameHost.Show prints
			// them as "level".
			EngineHost.RegisterLevel("Intro", Intro);
			EngineHost.RegisterLevel("TOU2015", Terms);
			EngineHost.RegisterLevel("MainMenu", MainMenu);
			EngineHost.RegisterLevel("Ingame", Ingame);
			EngineHost.RegisterLevel("Option", Option);
			EngineHost.RegisterLevel("Ranking", Ranking);
			EngineHost.RegisterLevel("Ceremony", Ceremony);
			EngineHost.RegisterLevel("RecordList", RecordList);
		}

		static void Intro()
		{
			MainCamera();
			// Unity's bool test treats a destroyed csGame as missing, so a new one is made in that
			// case.
			if (!csGame.theGame)		// the kept one from an earlier visit stays the only one
				new GameObject("_Game").AddComponent<csGame>();
			new GameObject("Intro").AddComponent<csIntro>();
		}

		static void Terms()
		{
			MainCamera();
			Transform ui = UIRoot();
			// The terms view sits on the UI root and handles both of its buttons, Accept with id 0
			// and Decline with id 1.
			csSimpleTextView2 view = ui.gameObject.AddComponent<csSimpleTextView2>();
			Btn("Accept", ui, -1.5f, -1.8f, view, 0);
			Btn("Decline", ui, 1.5f, -1.8f, view, 1);
		}

		static void MainMenu()
		{
			MainCamera();
			// The earth scene sits at x 1000, like the main camera and the UI root; Earth is
			// scaled 3 with a Rigidbody and csEarth.
			GameObject scene = Root("_Scene", 0, new Vector3(1000, -0.2f, 5));
			GameObject earth = Obj("Earth", scene.transform);
			Rend(earth, 3, 3, 3);
			earth.AddComponent<Rigidbody>();
			earth.AddComponent<csEarth>();

			Transform ui = UIRoot();
			EngineHost.AddClip(ui.gameObject.AddComponent<Animation>(), "InApps", 0.5f);
			csMainMenu m = ui.gameObject.AddComponent<csMainMenu>();

			// Names and ids pair up by index, and each row is 0.5 lower than the one before: Start
			// at y 2.0 down to Forum at 2.0 − 8 × 0.5 = -2.0.
			string[] left = { "Start", "OfflineMultiplay", "GooglePlusMultiplay", "Ranking", "RecordList", "Option", "Achieve", "Share", "Forum" };
			int[] leftIds = { 0, 14, 7, 3, 4, 2, 1, 5, 8 };
			for (int i = 0; i < left.Length; i++)
				Btn(left[i], ui, -3.3f, 2.0f - i * 0.5f, m, leftIds[i]);
			m.goSignIn = Btn("GooglePlusSignIn", ui, 3.3f, 2.0f, m, 6).gameObject;
			m.goGuestLogIn = Btn("GuestSignIn", ui, 3.3f, 1.5f, m, 9).gameObject;
			m.goRatingMark = Part("RatingMark", ui, 2.5f, 2.0f, 0.2f, 0.2f).gameObject;
			Btn("Buy", ui, 3.3f, 1.0f, m, 888);
			Btn("Buy_Cancel", ui, 3.3f, 0.5f, m, 889);
			Btn("TapJoy", ui, 3.3f, 0.0f, m, 8900);
			Btn("MeTapsCoin", ui, 3.3f, -0.5f, m, 8910);
			// Both ad-removal buttons and the info text share one spot and the id 8804; the info
			// starts inactive.
			m.AdsRemoveItemAndroid = Btn("AdsRemoveItemAndroid", ui, 3.3f, -1.0f, m, 8804).gameObject;
			m.AdsRemoveItemIOS = Btn("AdsRemoveItemIOS", ui, 3.3f, -1.0f, m, 8804).gameObject;
			m.AdsRemovedInfo = MsText("AdsRemovedInfo", ui, 3.3f, -1.0f).gameObject;
			m.AdsRemovedInfo.SetActive(false);
			GameObject banner = Obj("BannerHouseAds", ui, 3.3f, -1.6f);
			Btn("OpenMarket", banner.transform, 0, 0, m, 10);
			m.titleHouseApp = MsText("titleHouseApp", banner.transform, 0, -0.4f);
			m.BannerHouseAds = banner;

			// The invitation badge sits at z -0.6, in front of the menu.
			GameObject badge = Obj("Invitation", ui, -2.5f, 1.0f, -0.6f);
			m.smInvitation = badge.AddComponent<csSimpleMotion>();
			m.mtInvitation = MsText("mtInvitation", badge.transform, 0, 0);

			GameObject me = Obj("MyInfo", ui, 0, 1.6f);
			csPlayerBoard pb = me.AddComponent<csPlayerBoard>();
			Transform mt = me.transform;
			pb.tName = MsText("tName", mt, -1.2f, 0.5f);
			pb.tPurchased = MsText("tPurchased", mt, -0.2f, 0.5f);
			pb.txtRank = MsText("txtRank", mt, 0.6f, 0.5f);
			pb.txtRankDiff = MsText("txtRankDiff", mt, 1.2f, 0.5f);
			pb.txtRating = MsText("txtRating", mt, -1.2f, 0.1f);
			pb.tRecord = MsText("tRecord", mt, -0.2f, 0.1f);
			pb.txtWinRatio = MsText("txtWinRatio", mt, 0.8f, 0.1f);
			pb.tPhoto = Part("Photo", mt, -1.8f, 0.3f, 0.5f, 0.5f);
			pb.pfStar = Assets.pfStar;
			pb.pfStarBurst = Assets.pfStarBurst;
			m.myInfo = pb;
			m.mtRound = MsText("mtRound", ui, 0, 0.8f);
			m.SeasonInfo = MsText("SeasonInfo", ui, 0, 0.5f);
			m.SeasonDay = MsText("SeasonDay", ui, 0, 0.3f);
			m.csInfo = MsText("csInfo", ui, 0, -2.3f);

			// Three champion panels at x -1.5, 0 and 1.5, with button ids 11 to 13; their text
			// children are named "Champion1Name" and so on.
			m.Champions = new csSideInfo[3];
			for (int i = 0; i < 3; i++) {
				GameObject c = Obj("Champion" + (i + 1), ui, -1.5f + i * 1.5f, -1.6f);
				csSideInfo si = c.AddComponent<csSideInfo>();
				si.btnDisplay = Btn("Champ" + (i + 1), c.transform, 0, 0, m, 11 + i);
				Info(si, c.transform, "Champion" + (i + 1));
				m.Champions[i] = si;
			}
		}

		// A player's panel: name, nation, flag and photo (csSideInfo).
		static void Info(csSideInfo si, Transform t, string prefix = "")
		{
			// Only the two texts take the prefix; Flag and Photo keep fixed names, so several
			// panels each have a "Flag" child.
			si.strInfo = MsText(prefix + "Name", t, 0, -0.35f);
			si.strNation = MsText(prefix + "Nation", t, 0, -0.55f);
			si.tLoc = Part("Flag", t, -0.4f, 0.4f, 0.3f, 0.2f);
			si.tProfile = Part("Photo", t, 0.3f, 0.4f, 0.3f, 0.3f);
		}

		static void Ingame()
		{
			// The main camera becomes the board's uiCamera.
			Camera ui = MainCamera();
			Transform root = UIRoot();

			// The board camera hangs 20.2 above the origin, and its 90-degree turn about x points
			// it straight down at the board.
			GameObject pivot = Root("BoardPivot", 0, new Vector3(0, 20.2f, 0));
			GameObject camGo = Obj("BoardCamera", pivot.transform);
			camGo.transform.localRotation = Quaternion.Euler(90, 0, 0);
			Camera view = camGo.AddComponent<Camera>();
			view.fieldOfView = 28.9f;
			csCamera boardCam = camGo.AddComponent<csCamera>();

			// The background lies 1 unit below the board and spans 40 by 40.
			GameObject bg = Root("Background", 0, new Vector3(0, -1, 0));
			Rend(bg, 40, 0.1f, 40);

			// The collider spans the cells' centres (one unit apart); the surface covers the whole board.
			GameObject go = Root("Board", BOARD, Vector3.zero);
			// The board sits on layer BOARD (4); GameHost.CellOnScreen maps rows and columns
			// across this 7-by-7 box.
			go.AddComponent<BoxCollider>().size = new Vector3(7, 0.2f, 7);
			EngineHost.AddClip(go.AddComponent<Animation>(), "notyourturn", 0.5f);
			go.AddComponent<AudioSource>();
			GameObject surface = Obj("Surface", go.transform);
			Rend(surface, 8.4f, 0.2f, 8.4f);
			// The surface gets its own BoxCollider, sized to its 8.4 scale, in addition to the
			// board's.
			surface.AddComponent<BoxCollider>();
			csBoard b = go.AddComponent<csBoard>();
			b.boardSurface = surface;
			b.viewCamera = camGo;
			b.boardCam = boardCam;
			b.uiCamera = ui;
			b.bgTexture = bg.transform;
			b.pfOthello = Assets.pfOthello;
			b.pfNextMove = Assets.pfNextMove;
			b.pfLastMoved = Assets.pfLastMoved;
			b.pfLightFocus = Assets.pfLightFocus;
			b.pfBannedMove = Assets.pfBannedMove;
			b.pfCaptureEffect = Assets.pfCaptureEffect;
			b.pfDebug = Assets.pfDebug;
			b.sndMoved = Assets.sndMoved;
			b.sndLight = Assets.sndLight;
			b.sndCapture = Assets.sndCapture;
			b.sndStart = Assets.sndStart;

			// Exit uses id 999, as the return buttons of the other levels do; View is handled by
			// csCamera.
			Btn("Exit", root, -3.5f, 2.1f, b, 999, 0.8f, 0.4f);
			Btn("View", root, 3.5f, 2.1f, boardCam, 0, 0.8f, 0.4f);
			// Player 1 gets bWhiteCho true and player 2 false; both side panels and both clocks
			// report to the same board.
			b.p1Info = Side("P1Info", root, -3.3f, b, true);
			b.p2Info = Side("P2Info", root, 3.3f, b, false);
			b.p1Clock = Clock("P1Clock", root, -3.3f, b);
			b.p2Clock = Clock("P2Clock", root, 3.3f, b);

			// uiPlay and uiReplay share the same position under the UI root.
			b.uiPlay = Obj("uiPlay", root, 0, -2.2f);
			GameObject replay = b.uiReplay = Obj("uiReplay", root, 0, -2.2f);
			Transform r = replay.transform;
			string[] names = { "Rewind", "Backward", "Forward", "Backward10", "Forward10", "AutoReplay", "ReplaySpeed" };
			// The replay buttons get ids 10 to 16, 0.9 apart; AutoReplay (index 5) becomes tAuto
			// and ReplaySpeed (index 6) becomes t1.
			for (int i = 0; i < names.Length; i++) {
				csButton btn = Btn(names[i], r, -2.7f + i * 0.9f, 0, b, 10 + i, 0.8f, 0.3f);
				if (i == 5) b.tAuto = btn.transform;
				if (i == 6) b.t1 = btn.transform;
			}
			// This relies on t1 having been set in the loop above, because the Delay text is
			// parented to it.
			b.t1Text = MsText("Delay", b.t1, 0, 0);
			b.t10 = Part("ReplayTimer", r, 3.6f, 0, 0.4f, 0.3f);
			b.t10Text = MsText("Countdown", r, 3.6f, 0.3f);
			// y 4.4 under uiReplay at -2.2 puts the counter at y 2.2 in the UI root.
			b.mtMoveCounter = MsText("MoveCounter", r, 0, 4.4f);
		}

		/// <summary>
		/// The first two characters of the name, "P1" or "P2", prefix the display button, its label
		/// and the info texts, such as "P1Display" and "P1Name".
		/// </summary>
		static csSideInfo Side(string name, Transform ui, float x, csBoard b, bool bWhiteCho)
		{
			GameObject go = Obj(name, ui, x, 0.9f);
			csSideInfo si = go.AddComponent<csSideInfo>();
			si.Board = b;
			si.bWhiteCho = bWhiteCho;
			si.btnDisplay = Btn(name.Substring(0, 2) + "Display", go.transform, 0, 0, si, 0);
			TMesh(name.Substring(0, 2) + "Label", si.btnDisplay.transform, 0, 0);
			Info(si, go.transform, name.Substring(0, 2));
			return si;
		}

		/// <summary>
		/// Each clock reports timeouts to the board and takes the shared tick and warn clips; its
		/// texts are named with the "P1" or "P2" prefix, such as "P1Time".
		/// </summary>
		static csClock Clock(string name, Transform ui, float x, csBoard b)
		{
			GameObject go = Obj(name, ui, x, -0.9f);
			Transform t = go.transform;
			go.AddComponent<AudioSource>();
			csClock c = go.AddComponent<csClock>();
			c.OnTimeoutHandler = b;
			c.LightOn = Mat("LightOn");
			c.LightOff = Mat("LightOff");
			c.Expired = Mat("Expired");
			c.tickSound = Assets.sndTick;
			c.WarnSound = Assets.sndWarn;
			c.pfChoilgi = Assets.pfChoilgi;
			c.ClockBody = Part("Body", t, 0, 0, 1.2f, 0.8f).gameObject;
			c.tTime = TMesh(name.Substring(0, 2) + "Time", t, 0, 0.1f, "", true).transform;
			c.tExtend = TMesh(name.Substring(0, 2) + "Extend", t, 0.45f, -0.25f, "", true).transform;
			c.decoLight = Part("Light", t, -0.45f, -0.25f, 0.15f, 0.15f);
			GameObject lamp = Obj("Lamp", t, 0, 0.35f);
			Rend(lamp, 0.2f, 0.1f, 0.02f);
			c.lightCIG = lamp.AddComponent<csSimpleColorLerp>();
			return c;
		}

		static void Option()
		{
			MainCamera();
			Transform ui = UIRoot();
			csOption o = ui.gameObject.AddComponent<csOption>();
			o.Skin = new GUISkin();
			// button name, its id, the label it shows (null: none)
			string[] names = { "MUSIC", "EFFECT", "VOICE", "VIEW", "MOVE", "IAP_CHECK_NOTIFY", "HEAT_REDUCE", "VIDEO_ADS", "COMM_LAG_WARN" };
			// Ids pair with names by index; each button's label TextMesh is "txt" plus its name,
			// placed 1.1 to its right, and rows step down by 0.45.
			int[] ids = { 0, 1, 4, 2, 3, 5, 11, 8, 13 };
			Transform[] labels = new Transform[names.Length];
			for (int i = 0; i < names.Length; i++) {
				Btn(names[i], ui, -3.2f, 2.0f - i * 0.45f, o, ids[i]);
				labels[i] = TMesh("txt" + names[i], ui, -2.1f, 2.0f - i * 0.45f).transform;
			}
			// The label fields are assigned in the order of the names array; reordering that array
			// changes which field gets which label.
			o.txtMusic = labels[0];
			o.txtEffect = labels[1];
			o.txtVoice = labels[2];
			o.txtView = labels[3];
			o.txtMove = labels[4];
			o.txtCheck = labels[5];
			o.txtHeat = labels[6];
			o.txtVideoAds = labels[7];
			o.txtCommLagWarn = labels[8];

			Btn("CHANGE_NAME", ui, 0.5f, 2.0f, o, 10);
			o.inputBox = Part("InputBox", ui, 2.5f, 2.0f, 2.2f, 0.4f);
			o.msName = MsText("msName", ui, 2.5f, 2.0f);
			Btn("IAP_RESET_RECORD", ui, 0.5f, 1.5f, o, 6);
			o.txtRating = Btn("RATING", ui, 0.5f, 1.0f, o, 7).transform;
			// btnLogout is the SIGN_OUT button's renderer, and matLogout holds the two materials
			// for it.
			o.btnLogout = Btn("SIGN_OUT", ui, 0.5f, 0.5f, o, 9).GetComponent<Renderer>();
			o.matLogout = new[] { Mat("SignOutGooglePlay"), Mat("SignOutGuest") };
			Btn("REPORT", ui, 0.5f, 0.0f, o, 12);
			string[] locs = { "LOC_KOREA", "LOC_USA", "LOC_JPN", "LOC_GER", "LOC_CHN" };
			// The location buttons take ids 1000 to 1004, at x -1 through 3 in steps of 1.
			for (int i = 0; i < locs.Length; i++)
				Btn(locs[i], ui, -1.0f + i * 1.0f, -1.0f, o, 1000 + i, 0.9f);
			o.txtInfo = TMesh("txtInfo", ui, 2.5f, -1.8f).transform;
			Btn("MAINMENU", ui, 3.3f, -2.1f, o, 999);
		}

		static void Ranking()
		{
			MainCamera();
			Transform ui = UIRoot();
			csDlgRanking d = ui.gameObject.AddComponent<csDlgRanking>();
			d.uiRoot = ui;
			d.pfRanker = Assets.pfRanker;
			d.sf3Title = MsText("Title", ui, -2.0f, 2.2f);
			d.tSeason = TMesh("Season", ui, 1.0f, 2.2f).transform;
			d.sfSeasonInfo = MsText("SeasonInfo", ui, 2.8f, 2.2f);
			// The number of tabs is the number of '/'-separated parts in the LADDER_TAG text:
			// three parts give tabs at x -3.2, about -1.07 and about 1.07. The text must already
			// be available when the level is built.
			int n = csText.get(csText.Type.LADDER_TAG).Split('/').Length;
			d.tTabs = new Transform[n];
			for (int i = 0; i < n; i++)
				d.tTabs[i] = TMesh("Tab" + i, ui, -3.2f + i * 6.4f / n, 1.8f).transform;
			d.View = Obj("View", ui, 0, 1.2f).AddComponent<csScrollView1>();
			// The player's own row is a scene object, not an asset, wired by the same Ranker
			// builder and placed at z -0.5.
			GameObject me = Obj("MyRank", ui, 0, -1.9f, -0.5f);
			d.my = Assets.Ranker(me);
			Btn("toMainMenu", ui, -3.6f, 2.2f, d, 999, 0.7f, 0.35f);
		}

		static void Ceremony()
		{
			MainCamera();
			Transform ui = UIRoot();
			csCeremony c = ui.gameObject.AddComponent<csCeremony>();
			c.Tail = Particles("Tail", ui);
			c.Bomb = Particles("Bomb", ui);
			c.Cracker = Particles("Cracker", ui);
			c.title = TMesh("Title", ui, 0, 1.5f).transform;
			c.info = TMesh("Info", ui, 0, 0.5f).transform;
			// This uses csSimpleButton, not csButton, so no buttonID is set.
			Button<csSimpleButton>("toMainMenu", ui, -3.6f, 2.2f, c, 999, 0.7f, 0.35f);
		}

		/// <summary>
		/// Each effect sits at z 2 and gets a clip named in lower case, such as "tail".
		/// </summary>
		static ParticleSystem Particles(string name, Transform parent)
		{
			GameObject go = Obj(name, parent, 0, 0, 2);
			go.AddComponent<AudioSource>().clip = Clip(name.ToLower());
			return go.AddComponent<ParticleSystem>();
		}

		static void RecordList()
		{
			MainCamera();
			Transform ui = UIRoot();
			csDlgRecordList d = ui.gameObject.AddComponent<csDlgRecordList>();
			d.pfRecord = Assets.pfRecord;
			// Rows is the parent the record rows go under; because each row's origin is its left
			// edge, Rows starts at x -3.5.
			d.uiRoot = Obj("Rows", ui, -3.5f, 1.3f).transform;
			csButton back = Btn("toMainMenu", ui, -3.6f, 2.2f, d, 999, 0.7f, 0.35f);
			Part("cube", back.transform, 0, 0, 0.2f, 0.2f);
			Part("sphere", back.transform, 0, 0, 0.2f, 0.2f);
			d.sf3Title = MsText("Title", ui, -2.3f, 2.2f);
			Btn("MyRecords", ui, -0.9f, 2.2f, d, 1, 1.1f, 0.35f);
			Btn("Favorites", ui, 0.3f, 2.2f, d, 2, 1.1f, 0.35f);
			int n = csText.get(csText.Type.RL_TABS).Split('/').Length;		// the rows' column headings
			d.tTabs = new Transform[n];
			for (int i = 0; i < n; i++)
				d.tTabs[i] = TMesh("Tab" + i, ui, -3.3f + i * 7f / n, 1.45f).transform;
			string[] names = { "PrevPage", "NextPage", "Replay" };
			float[] xs = { -3.0f, -1.6f, 3.2f };
			d.tButtons = new Transform[names.Length];
			for (int i = 0; i < names.Length; i++) {
				// Ids -1, -2 and -3 go to PrevPage, NextPage and Replay, and each button gets a
				// child TextMesh named "Label".
				d.tButtons[i] = Btn(names[i], ui, xs[i], -2.15f, d, -1 - i, 1.2f, 0.35f).transform;
				TMesh("Label", d.tButtons[i], 0, 0);
			}
			d.tTitleArea = Part("TitleArea", ui, 2.9f, 2.2f, 1.8f, 0.4f);
			GameObject info = Obj("PlayerInfo", ui, 2.9f, 1.65f);
			d.infoPlayer = info.AddComponent<csSideInfo>();
			// Without a prefix, the player panel's texts are named just "Name" and "Nation".
			Info(d.infoPlayer, info.transform);
		}
	}
}
