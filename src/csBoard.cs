/*
 * Runs a two-player disc-flipping board game scene in Unity. It builds the board from a rule
 * object, turns clicks and touches into cell coordinates, and applies moves from the local player,
 * a network peer, an AI or a recorded log. Placed moves go through completeMove, which saves the
 * rule state, adds a piece, animates the flips and advances rule.nTurn. LateUpdate then sees the
 * turn change and calls OnNextTurn, which marks legal cells, runs the clocks, detects an end or a
 * forced skip, and starts the AI. Network messages queued in csGame.netMsgs are drained in Update
 * and dispatched to On* handlers; each matching Report* method sends the message and also applies
 * the change locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Threading;

/// <summary>
/// Scene singleton, reached through theBoard. The seat types and player records are static because
/// Start already reads p1 and p2, so they must be set before the scene starts.
/// </summary>
public class csBoard : csMobileHelper {
	public string strImagePath;

	public GameObject	viewCamera;
	public GameObject	uiPlay;
	public GameObject	uiReplay;
	public csSideInfo 	p1Info;
	public csSideInfo	p2Info;

	public GameObject	pfLightFocus;
	public GameObject	pfNextMove;
	public GameObject	pfLastMoved;
	public GameObject	pfBannedMove;
	public GameObject	pfCaptureEffect;
	public GameObject	pfOthello;
	public GameObject	pfDebug;

	public bool	bReverseHan;
	/// <summary>
	/// True when the main player is not p1. CheckView then turns the board 180° about Y, and
	/// GetPlayer and GetOpponentType swap seats.
	/// </summary>
	public bool bUpsideDown;
	/// <summary>
	/// Set in Start when the real-time manager names a match opponent. ReportGameResult posts code
	/// 101 for these games, the same code it uses for discarded ones.
	/// </summary>
	public bool	bPrivateGame;

	public AudioClip sndMoved;
	public AudioClip sndLight;
	public AudioClip sndCapture;
	public AudioClip sndStart;

	public GameObject	boardSurface;

	public static Camera	ViewCam;
	public Camera	uiCamera;
	public csCamera boardCam;
	/// <summary>
	/// rule holds the live board. ai is a second instance used for the AI search; it is passed to
	/// rule.clone before each AI turn.
	/// </summary>
	public csRuleBase rule;
	public csRuleBase ai;

	public csClock p1Clock;
	public csClock p2Clock;
	public static csBoard theBoard;
	public Transform bgTexture;
	
	private const float MOTION_TIME = 0.5F;
	private const int WAIT_FOR_DISCONNECTED_OPPONENT = 30;
	private const int DISCONNECTED_PENALTY = 30;
	
	/// <summary>
	/// Open dialogs, newest on top. CancelDialog and OnDlgReturn work only on the top entry, so a
	/// dialog can be cancelled by type only while it is on top.
	/// </summary>
	private Stack popup = new Stack();
	
	/// <summary>
	/// Delay budget for the next AI move, counted down by LateUpdate every frame; DoAI sets it to
	/// 1–3 s.
	/// </summary>
	private float		tAIMove;

	/// <summary>
	/// Markers on the board: ltFocused is the peer's focus light, lastMoved marks the last placed
	/// cell, nextMove marks a first click that awaits its confirming second click, and banMove is
	/// not set in this code.
	/// </summary>
	private GameObject	ltFocused;
	private GameObject	lastMoved;
	private GameObject	nextMove;
	private GameObject	banMove;
	
	public List<piece> pcs = new List<piece>();
	public List<GameObject> nextMoves = new List<GameObject>();
	public List<GameObject> debugs = new List<GameObject>();
	
	/// <summary>
	/// Board corners in the board's local space, filled by GetOrigins. Every conversion between
	/// cells and positions uses them.
	/// </summary>
	private Vector3 LT;
	private Vector3	RT;
	private Vector3	LB;
	private Vector3	RB;
	/// <summary>
	/// The turn LateUpdate has already handled. Storing a value that differs from rule.nTurn, such
	/// as int.MaxValue, makes OnNextTurn run on the next frame.
	/// </summary>
	private int nLastTurn = int.MaxValue;

	/// <summary>
	/// Cell and expiry time of the first click of a double-click; tmNextMoveAvail of 0 means no
	/// click is pending.
	/// </summary>
	private Vector2 posNextMove;
	private float tmNextMoveAvail;
	public bool bDoubleClick = true;

	private ArrayList arrayHash = new ArrayList();
	/// <summary>
	/// Countdown to the next left-time broadcast. It stays at float.MaxValue until ReportLeftTime
	/// first sets it to 10.
	/// </summary>
	private float tmInformTimer = float.MaxValue;


	/// <summary>
	/// Rim colours for the replay controls: bright and dark green for auto-replay on and off,
	/// bright and dark yellow for the countdown running and stopped.
	/// </summary>
	Color32 crlBG = new Color32(120, 212, 146, 255);

	Color32 crlDG = new Color32(39, 69, 48, 255);

	Color32 crlBY = new Color32(255, 174, 0, 255);
	
	Color32 crlDY = new Color32(127, 87, 0, 255);

	public static PLAYER_TYPE	player1;
	public static PLAYER_TYPE	player2;

	public static player		p1;
	public static player		p2;

	public enum PLAYER_TYPE {
		LOCAL = 0, REMOTE, REPLAY, AI, NONE
	};

	public enum MSG_TYPE {
		/// <summary>
		/// Sent as the first int of csGame.net.Talk and switched on by OnNetMessage, so the value
		/// order is shared by both ends.
		/// </summary>
		READY = 0, FORMATION, MOVEFOCUS, NEXTFOCUS, CLEARFOCUS, LEFTTIME, MOVE, QUIT, EXPIRED, SKIP_TURN, ReqReGame, AckReGame, RestartGame
	};

	public enum REGAME {
		OK = 0, No, Not_Enough_Star, Exit
	};
	
	public enum QUIT_TYPE {
		/// <summary>
		/// NO_DIALOG matches no case in ReportGameResult, so the result is posted without a dialog.
		/// DISCONNECT has value 1, which is the value OnPlayerDisconect puts in nParam2.
		/// </summary>
		NO_DIALOG = -1,
		GIVEUP = 0, 
		DISCONNECT, 
		NO_GAME, 
		CHECKMATE, 
		TIMEOUT, 
		STALEMATE_REPEAT, 
		STALEMATE_NOMOVE, 
		STALEMATE_IDLE, 
		STALEMATE_IMPOSSIBLE,
		ENDGAME,
	}
	public enum DLG_TYPE {
		/// <summary>
		/// Stored in csDialog.nDlgID. DLG_ALL doubles as the "any dialog" value for CancelDialog.
		/// </summary>
		DLG_ALL = 0,
		DLG_CHO_SETUP,
		DLG_HAN_SETUP,
		DLG_WAIT_ENTER,
		DLG_WAIT_SETUP,
		DLG_WAIT_TIMEOUTCONFIRM,
		DLG_LOCALQUIT_REGAME,
		DLG_NETQUIT_GIVEUP,
		DLG_EXIT,
		DLG_NETQUIT_REGAME,
		DLG_CONFIRM_GIVEUP,
		DLG_DISCONNECT_SELF,
		DLG_DISCONNECT_OPPONENT,
		DLG_CHOWIN,
		DLG_HANWIN,
		DLG_CHOWIN_BYSCORE,
		DLG_HANWIN_BYSCORE,
		DLG_DRAWGAME,
		DLG_NOGAME,
		DLG_PROMOTION,
		DLG_SIMPLEWAIT,
		DLG_REQ_ANSWER,
		DLG_WAIT_ANSWER,
		DLG_SIMPLECONFIRM,
		DLG_REQ_REGAME,
		DLG_WAIT4REGAME
	};
	public enum SPECIAL_MOVE {
		/// <summary>
		/// Negative ids in the move log. OnRecoverGame rewrites the words FORMATION and PROMOTION
		/// to these numbers, so every entry parses as three ints.
		/// </summary>
		SKIP_TURN = -1,
		PROMOTION = -2
	}
	/// <summary>
	/// Index into the imgBG textures. Tapping empty background steps it through 0–24 and saves the
	/// option.
	/// </summary>
	public static int iBackgroundTile = 18;
	/// <summary>
	/// Board snapshot to rebuild from. Start consumes it, or LateUpdate does after ForceSyncGame
	/// fills it. While it is set, CreatePiece plays no effect or sound, and completeMove and
	/// OnReportSkipTurn skip markers and messages.
	/// </summary>
	public static BoardBackup recovery;
	/// <summary>
	/// While true, Update leaves network messages queued, so none are applied to a board that is
	/// about to be replaced.
	/// </summary>
	private bool bSynchronizing = false;
	
	public bool IsNetworkGame() {
		return player1 == PLAYER_TYPE.REMOTE || player2 == PLAYER_TYPE.REMOTE;
	}
	public bool IsReplay() {
		return player1 == PLAYER_TYPE.REPLAY || player2 == PLAYER_TYPE.REPLAY;
	}
	public bool IsLocalGame() {
		return player1 == PLAYER_TYPE.LOCAL && player2 == PLAYER_TYPE.LOCAL;
	}
	/// <summary>
	/// A network or AI game with no game id has either not started or been ended by EndBoard.
	/// Update stops taking touches in that state.
	/// </summary>
	public bool IsEndOfNetworkGame() {
		return (IsNetworkGame() || IsSingleGame()) && csGame.nGameRID == 0;
	}
	/// <summary>
	/// The opposite of IsEndOfNetworkGame for network and AI games; the exit button uses it to
	/// offer the give-up dialog.
	/// </summary>
	public bool IsMiddleOfNetworkGame() {
		return (IsNetworkGame() || IsSingleGame()) && csGame.nGameRID != 0;
	}
	public bool IsSingleGame() {
		return player1 == PLAYER_TYPE.AI || player2 == PLAYER_TYPE.AI;
	}

	public bool IsEndOfGame() {
		return player1 == PLAYER_TYPE.NONE && player2 == PLAYER_TYPE.NONE;
	}
	/// <summary>
	/// Takes the collider's world-space box, finds its min corner LB and max corner RT, and derives
	/// LT and RB by moving along x by the width; all four are then converted to local space. Rows
	/// run along x from LT to RT, and columns run along z upward from LB.
	/// </summary>
	void GetOrigins() {
		Bounds bounds = GetComponent<BoxCollider>().bounds;
		Vector3 size = bounds.size;
		
		LB = bounds.center - (size / 2	);
		RT = bounds.center + (size / 2);
		LT = RT - new Vector3(size.x, 0, 0);
		RB = LB + new Vector3(size.x, 0, 0);

		LB = transform.InverseTransformPoint(LB);
		RT = transform.InverseTransformPoint(RT);
		LT = transform.InverseTransformPoint(LT);
		RB = transform.InverseTransformPoint(RB);
	}
	/// <summary>
	/// The order matters here: theBoard and the seat flags are set first, GetOrigins runs before
	/// resetBoard places pieces, and rule must exist before resetBoard calls rule.reset.
	/// </summary>
	public override void Start () {
		base.Start ();
		theBoard = this;
		csDlgRanking.rankASP = null;

		csGame.theGame.ShowBanner(false);
		csGame.theGame.ShowWait(false);
		csGame.theGame.PrepareNextInterstitial();

		// A non-zero ridMatchOpponent marks a match arranged with a chosen opponent. Its results
		// are posted as 101 in ReportGameResult.
		bPrivateGame = csRealTimeManager.Instance != null && csRealTimeManager.Instance.ridMatchOpponent != 0;

		ViewCam = viewCamera.camera;
		// The board is shown upside down whenever the main player is in the second seat.
		bUpsideDown = !(csSideInfo.GetMainPlayer().RID == p1.RID);

		bgTexture.renderer.material.SetTexture("_Detail", Resources.Load<Texture>("imgBG/" + iBackgroundTile));
		uiReplay.SetActive(IsReplay());
		uiPlay.SetActive(!IsReplay() && csOption.bVoice && !IsLocalGame());
		if (uiPlay.activeSelf) csMsgLogDialog.Create().transform.parent = uiPlay.transform;

		GetOrigins();

		rule = new csRuleO(this);
		ai = new csRuleO(this);

		// Seeding with p2's RID makes the four random AI parameters the same every time against
		// the same RID.
		UnityEngine.Random.seed = p2.RID;
		ai.setAIparam(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(1, 5));
		// The first AI delay is measured from scene time; LateUpdate then counts it down.
		tAIMove = Time.time + 3.0F;

		resetBoard();

		p1Clock.RID = p1.RID;
		p2Clock.RID = p2.RID;

		bDoubleClick = csOption.bDoubleClick;

		boardCam.cbViewChange = OnViewChange;
		// Same-device games always use the top view, whatever the option says.
		boardCam.setView(csOption.bTopView | IsLocalGame());
		boardCam.bTopView = csOption.bTopView | IsLocalGame();
		this.OnViewChange(csOption.bTopView | IsLocalGame());

		// A pending snapshot replays the recorded moves. Without one, a game whose seats are both
		// NONE waits for the peer with a 30-second enter dialog.
		if (recovery != null) {
			OnRecoverGame(recovery);
			recovery = null;
		} else if (player1 == PLAYER_TYPE.NONE && player2 == PLAYER_TYPE.NONE) {
			CreateDialog(DLG_TYPE.DLG_WAIT_ENTER);
		}
		
		// Replays and same-device games announce nothing. AI games only play the start sound.
		// Network games tell the peer this side is ready and send its turn count, which
		// OnStartGame compares on the other end.
		if (!IsReplay() && !IsLocalGame())
			if (IsSingleGame())
				PlayOneShot(sndStart);
			else
		    	csGame.net.Talk((int)MSG_TYPE.READY, csGame.my.RID, rule.nTurn, 0);

		CheckView();
	}
	
	public void OnViewChange(bool bTopView) {
	}
	
	void MakeUpChessPieces(Transform t, bool bTopView) {
	}

	/// <summary>
	/// The mouse button or Fire1 wins over touches. Otherwise only the first touch that began this
	/// frame is used, so one tap is handled per frame.
	/// </summary>
	void processTouch() {
		if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("Fire1")) {
			OnTouchBoard(Input.mousePosition);
			return;
		}
		foreach (Touch t in Input.touches) {
			if (t.phase == TouchPhase.Began) {
				OnTouchBoard(t.position);
				break;
			}
		}
	}
	/// <summary>
	/// Voice messages are always played, but board messages wait while a sync is in progress.
	/// </summary>
	public override void Update () {
		if (!IsEndOfNetworkGame())
			processTouch();

		if (!bSynchronizing) {
			while (csGame.netMsgs.Count > 0)
				OnNetMessage((csNetwork.typeNotify)csGame.netMsgs.Dequeue());
		}

		while (csGame.netVoice.Count > 0)
			csVoice.Create(((VoiceMessage)csGame.netVoice.Dequeue()).pcm);
	}

	/// <summary>
	/// Turn changes are detected here, after any move applied in Update, so OnNextTurn runs once
	/// per new turn value.
	/// </summary>
	public void LateUpdate() {
		if (IsNetworkGame()) {
			if (nLastTurn != rule.nTurn) {
				nLastTurn = rule.nTurn;
				OnNextTurn();
			} else {
			    UpdateOpponentLeftTime();
				tmInformTimer -= Time.deltaTime;
				// ReportLeftTime resets tmInformTimer to 10, so while the turn does not change the
				// local left time is resent about every ten seconds.
				if (IsConnected() && tmInformTimer < 0){
					ReportLeftTime();
				}
			}

			// A snapshot from ForceSyncGame is applied without the recovery dialog handling.
			// Clearing bSynchronizing lets queued messages through again, and resetting nLastTurn
			// re-runs OnNextTurn on the rebuilt board.
			if (recovery != null) {
				OnRecoverGame(recovery, false);
				recovery = null;
				bSynchronizing = false;
				nLastTurn = int.MaxValue;
			}

		} else if (nLastTurn != rule.nTurn) {
			nLastTurn = rule.nTurn;
			OnNextTurn();
		}

		// Refreshes the replay controls each frame and steps forward automatically once
		// tReplayDelay seconds have passed.
		if (IsReplay()) {
			tAuto.renderer.material.SetColor("_RimColor", bAutoReplay ? crlBG : crlDG);
			t1.renderer.material.SetColor("_RimColor", bAutoReplay ? crlBG : crlDG);

			t1Text.UpdateText(tReplayDelay.ToString(), 0f);

			float tTime = tReplayDelay;
			// When paused or at the end, tLastReplay follows the clock, so the countdown restarts
			// from the full delay when auto-replay resumes.
			if (!bAutoReplay || nReplayMove >= nReplayTotalMove) {
				tLastReplay = Time.time;
				t10.renderer.material.SetColor("_RimColor", crlDY);
			} else {
				// Remaining seconds are the delay minus the whole seconds elapsed. For example,
				// with a delay of 10 and 3.7 s elapsed, (int)3.7 = 3 and the display shows 7.
				tTime = tReplayDelay -
					(int)Mathf.Clamp(Time.time - tLastReplay, 0f, (float)tReplayDelay);
				t10.renderer.material.SetColor("_RimColor", crlBY);
			}

			t10Text.UpdateText(((int)tTime).ToString(), 0f);

			if (bAutoReplay && tLastReplay + tReplayDelay < Time.time) {
				tLastReplay = Time.time;
				ReplayForward();
				UpdateMoveCount();
			}
		}
		// Runs every frame, including while the AI thread is thinking, so the time spent searching
		// is taken out of the AI's sleep in DoAI.
		tAIMove -= Time.deltaTime;
	}

	void TurnOver() {
		rule.nTurn++;
	}
	/// <summary>
	/// Destroys every piece and marker, resets the rule, and puts back the starting pieces. Setting
	/// nLastTurn to -3 forces OnNextTurn on the next LateUpdate.
	/// </summary>
	public void resetBoard() {
		ClearGameObject(ref ltFocused);
		ClearGameObject(ref lastMoved);
		ClearGameObject(ref nextMove);
		
		nLastTurn = -3;
		tmNextMoveAvail = 0;

		rule.reset();
        foreach (piece p in pcs) {
            Destroy(p.go);
		}
		arrayHash.Clear();
		pcs.Clear();
		placePieces();

		boardCam.Reset();
	}

	public piece get(int id) {
		return pcs[id];
	}
	/// <summary>
	/// Each of the four starting entries packs the row in bits 4–7, the column in bits 0–3 and the
	/// colour in bits 8–15. For example, 0x0834 gives row 3, column 4 and type 0x0800, which is
	/// UT_WHITECHO.
	/// </summary>
	public void placePieces() {
		for (int i = 0; i < 4; i++) {
			int nType = rule.getPrePosition(i);
			int row, col;

			row = (nType & 0xf0) >> 4;
			col = (nType & 0xf);
			nType = nType & 0xff00;
			
			CreatePiece(row, col, nType);
			rule.set(row, col, nType);
		}
	}
	/// <summary>
	/// Colour code for the first side's discs (0x800). The other side uses 0.
	/// </summary>
	const int UT_WHITECHO = 2048;
	/// <summary>
	/// Adds a disc object, records it in pcs with the turn it was placed, and returns its index in
	/// pcs. It does not update rule; callers call rule.set themselves.
	/// </summary>
	int CreatePiece(int row, int col, int nType) {
		piece p = new piece();
		Vector3	pos;
		Quaternion	rot = Quaternion.identity;
		
		p.nType = nType;
		p.x = row;
		p.y = col;
		p.nLastMovedTurn = rule.nTurn;
		
		// Linear mapping from cell to local position. For example, row 0 lands on LT.x and row
		// MAXROW lands on RT.x; columns advance in z from LB.z by the board depth over MAXCOL.
		pos = new Vector3(LT.x + (RT.x - LT.x) * row / rule.MAXROW,
		                  0.4f,
		                  LB.z + (RT.z - RB.z) * col / rule.MAXCOL);
		// The disc's child is flipped 180° about Z for the second colour, so both colours use one
		// prefab.
		if (nType != UT_WHITECHO)
			rot = Quaternion.Euler(0, 0, 180f);

		p.go = (GameObject)Instantiate(pfOthello, Vector3.zero, Quaternion.identity);
		p.go.transform.parent = this.gameObject.transform;
		p.go.transform.localPosition = pos;
		
		p.go.transform.GetChild(0).transform.localRotation = rot;
		p.ani = p.go.transform.GetChild(0).transform.GetComponent<csOthello>();

		pcs.Add(p);

		// During recovery, many pieces are rebuilt at once, so the effect and the sound are
		// skipped.
		if (recovery == null) {
			Instantiate(pfCaptureEffect, p.go.transform.position, Quaternion.identity);
			PlayOneShot(sndMoved);
		}
		return pcs.IndexOf(p);
	}

	/// <summary>
	/// Adds a text marker at a cell. The work is posted to the UI thread, so the AI thread can call
	/// it too.
	/// </summary>
	public void debug(float row, float col, string str) {
		csGame.theGame.RunOnUIThread(() => {
			Vector3	pos = new Vector3(LT.x + (RT.x - LT.x) * row / rule.MAXROW,
			                          0.4f,
			                          LB.z + (RT.z - RB.z) * col / rule.MAXCOL);
			GameObject go;

			go = (GameObject)Instantiate(pfDebug);
			go.transform.parent = this.gameObject.transform;
			go.transform.localPosition = pos;
			go.transform.GetComponent<csMsText>().UpdateText(str, 0f);
			debugs.Add(go);
		});
	}
	
	/// <summary>
	/// Removes the focus light and any pending double-click. By default it also tells the peer;
	/// receivers pass false so the message is not sent back.
	/// </summary>
	void ClearFocus(bool bReport = true) {
		ClearGameObject(ref ltFocused);
		ClearGameObject(ref nextMove);
		
		tmNextMoveAvail = 0;
		
		if (bReport)
			ReportClearFocus();
	}
	/// <summary>
	/// Returns true when the first side (player1, colour UT_WHITECHO) is to move. nTurn 0 gives
	/// true and 3 gives false; for a negative turn the check flips, so -3 gives |-1| = 1 and
	/// returns true.
	/// </summary>
	bool GetPlayerSide() {
		return Mathf.Abs(rule.nTurn%2) == (rule.nTurn < 0 ? 1 : 0);
	}
	/// <summary>
	/// The RL_SIDE text holds two names separated by '/'. Index 0 names the first side.
	/// </summary>
	string GetPlayerSideName() {
		return csText.get(csText.Type.RL_SIDE).Split('/')[GetPlayerSide() ? 0 : 1];
	}
	csClock GetPlayerClock() {
		return GetPlayerSide() ? p1Clock : p2Clock;
	}
	/// <summary>
	/// True only when the first side's score is strictly higher, so a tie counts for the second
	/// side.
	/// </summary>
	bool GetDominentSide() {
		return rule.getNormalScore(true) > rule.getNormalScore(false);
	}
	public float getScore(bool bSide) {
		return rule.getNormalScore(bSide);
	}
	/// <summary>
	/// True when this device is in a seat facing a remote player or the AI. Replays, same-device
	/// games and games with a NONE seat are excluded.
	/// </summary>
	private bool IsConnected() {
		return player1 == PLAYER_TYPE.LOCAL && player2 == PLAYER_TYPE.REMOTE ||
			player2 == PLAYER_TYPE.LOCAL && player1 == PLAYER_TYPE.REMOTE ||
			player1 == PLAYER_TYPE.LOCAL && player2 == PLAYER_TYPE.AI ||
			player2 == PLAYER_TYPE.LOCAL && player1 == PLAYER_TYPE.AI;
	}

	void CheckView() {
		transform.rotation = Quaternion.Euler(0, bUpsideDown ? 180 : 0, 0);
	}

	/// <summary>
	/// Raises the frame rate and hit-tests in order: UI layer 8 eats the tap; then the board layer
	/// 4 gives a cell; a miss on everything cycles the background.
	/// </summary>
	void OnTouchBoard(Vector3 posScreen) {
		csGame.SetFullFrameRate(3);

		Ray	ray = Camera.main.ScreenPointToRay(posScreen);
		RaycastHit	hit;

		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 8)) {
			return;
		}

		ray = viewCamera.camera.ScreenPointToRay(posScreen);
		
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 4)) { //board
			// Cell size in local units. For example, with LT.x = -4, RT.x = 4 and MAXROW = 8, f1
			// is 1, so a hit at x = -1.2 gives row 2.8, which rounds to 3.
			float f1 = (RT.x - LT.x)/rule.MAXROW;
			float f2 = (LT.z - LB.z)/rule.MAXCOL;
			float row, col;
			Vector3 pos = transform.InverseTransformPoint(hit.point);
			
			row = (pos.x - LT.x)/f1;
			col = (pos.z - LB.z)/f2;
			
			// Values just below zero, down to -0.5, are taken as their absolute value and round to
			// 0, so taps on the first line's outer half still count.
			if (row > -0.5 && col > -0.5)
				OnBoard(Mathf.RoundToInt(Mathf.Abs(row)), Mathf.RoundToInt(Mathf.Abs(col)));

		} else {
			// Only a tap that hits nothing in the 3D scene and nothing for the UI camera changes
			// the background.
			if (!Physics.Raycast(ray, out hit, Mathf.Infinity) && !Physics.Raycast(uiCamera.ScreenPointToRay(posScreen), out hit, Mathf.Infinity)) { //backgrounds
				iBackgroundTile = (iBackgroundTile + 1) % 25;
				bgTexture.renderer.material.SetTexture("_Detail", Resources.Load<Texture>("imgBG/" + iBackgroundTile));
				csOption.save();
			}

			ClearFocus();
		}
	}
	/// <summary>
	/// Handles a tap on a cell. The bounds check accepts MAXROW and MAXCOL themselves.
	/// </summary>
	void	OnBoard(int row, int col) {
		if (row < 0 || row > rule.MAXROW || col < 0 || col > rule.MAXCOL)
			return;

		int nLocation = rule.get(row, col);

		// Only the local seat or a replay may move. An occupied cell plays the "notyourturn"
		// animation for anyone else.
		if (GetPlayerType() != PLAYER_TYPE.LOCAL && GetPlayerType() != PLAYER_TYPE.REPLAY) {
			if (nLocation >= 0)
				animation.Play("notyourturn");
			return;
		}
		// Any accepted tap stops auto-replay.
		bAutoReplay = false;
		
		// A non-negative value from rule.get means a disc is already there, so the tap only clears
		// the focus.
		if (nLocation >= 0) {
			ClearFocus();
			return ;
		}

		int id = GetPlayerSide() ? 1 : 0;

		if (rule.isValidMove(GetPlayerSide() ? UT_WHITECHO : 0, row, col)) {
			if (bDoubleClick) {
				// A second tap on the same cell within 1.5 s commits the move. Otherwise the first
				// tap is shown to both sides with a marker that lasts 3 s.
				if (tmNextMoveAvail > Time.time && posNextMove.x == row && posNextMove.y == col) {
					ReportMove(id, row, col);
					ClearFocus();
					
					return ;
				} else {
					tmNextMoveAvail = Time.time + 1.5f;
					posNextMove = new Vector2(row, col);
					ClearGameObject(ref nextMove);
					showGameObject(row, col, ref nextMove, pfLastMoved, 0.35f);
					ReportFocus(false, row, col);
					Destroy(nextMove, 3.0f);
				}
			} else {
				ReportMove(id, row, col);
				ClearFocus();
				
				return ;
			}
		} else {
			ClearGameObject(ref nextMove);
			tmNextMoveAvail = 0;
		}
	}

	/// <summary>
	/// Every placed move, skip and replayed move passes through here. rule.push saves the state
	/// before the change so ReplayBackward can restore it with rule.pop. An id below 0 (a skip)
	/// only saves the state and advances the turn.
	/// </summary>
	void completeMove(int id, int row, int col, bool bForceEvent = false) {
		rule.push();
		tmNextMoveAvail = 0;

		if (id >= 0) {
			updateMove(id == 0 ? 0 : UT_WHITECHO, row, col);
			
			// Markers are skipped while rebuilding from recovery, and for a skip logged with row
			// -1.
			if (recovery == null && row != -1) {
			    ClearGameObject(ref lastMoved);
				showGameObject(row, col, ref lastMoved, pfLastMoved, 0.35f);
				ClearFocus();

			}
			SyncPieces(row, col);
		
			foreach (GameObject go in nextMoves)
				Destroy(go);
			nextMoves.Clear();
		}
		TurnOver();
	}

	/// <summary>
	/// Compares every disc with the rule board and flips the ones that changed. The delay key is
	/// the Chebyshev distance from the placed cell, so flips ripple outward. Row -1 (a skip)
	/// changes nothing.
	/// </summary>
	void SyncPieces(int zerox, int zeroy) {
		if (zerox == -1)
			return ;

		csOthello.ResetAnimation();
		foreach (piece p in pcs) {
			int now = rule.get(p.x, p.y);
		    
			if (p.nType != now) {
				// For example, with a disc placed at (3,3), a disc at (5,4) gets key max(2,1) = 2
				// and flips in the second wave.
				p.ani.SetAnimationKey(Mathf.Max(
					Mathf.Abs(p.x - zerox), Mathf.Abs(p.y - zeroy)), (p.nType == UT_WHITECHO) ?
						csOthello.ACTION_TYPE.WHITE2BLACK : csOthello.ACTION_TYPE.BLACK2WHITE);
				p.nType = now;
			}
		}
		csOthello.StartAnimation();
	}

	/// <summary>
	/// Places a marker at a cell at the given height. It reuses the existing instance when there is
	/// one, so calling it again moves the marker instead of copying it.
	/// </summary>
	void showGameObject(int row, int col, ref GameObject instance, GameObject prefab, float yHeight = 0.5f) {
		if (!prefab)
			return ;

		Vector3 pos = new Vector3(LT.x + (RT.x - LT.x) * row / rule.MAXROW,
		                          yHeight,
		                          LB.z + (RT.z - RB.z) * col / rule.MAXCOL);
	    if (!instance){
	    	instance = (GameObject)Instantiate(prefab);
	    	instance.transform.parent = this.gameObject.transform;
	    }
	    instance.transform.localPosition = pos;
	}

	void ClearGameObject(ref GameObject instance) {
        if (instance != null)
			Destroy(instance.gameObject);
	    instance = null;
	}
	/// <summary>
	/// Row -1 is the skip notation and places nothing. Otherwise the piece object and the rule
	/// board are updated together.
	/// </summary>
	public bool updateMove(int type, int row, int col) {
		if (row == -1) //SKIP TURN
			return true;

		CreatePiece(row, col, type);
		rule.set(row, col, type);
		return true;
	}
	/// <summary>
	/// Runs on each new turn of a live game. With no game id both clocks stop; otherwise only the
	/// mover's clock runs, and nValidLT takes the time of the clock that is not the main player's.
	/// </summary>
	void CheckScene() {
		if (!IsConnected() && !IsLocalGame())
			return;
		if (csGame.nGameRID == 0) {
			p1Clock.Enable(false);
			p2Clock.Enable(false);
		} else {
			p1Clock.Enable(GetPlayerSide());
			p2Clock.Enable(!GetPlayerSide());	
			if (p1Clock.RID == csSideInfo.GetMainPlayer().RID)
				nValidLT = p2Clock.Get();
			else
				nValidLT = p1Clock.Get();
		}

		CheckView();
	}

	/// <summary>
	/// Legal-cell hints are shown only to a local mover or in a replay, so remote and AI turns show
	/// none.
	/// </summary>
	void MarkNextAvailMoves() {
		int type = GetPlayerSide() ? UT_WHITECHO : 0;

		foreach (GameObject go in nextMoves)
			Destroy(go);
		nextMoves.Clear();

		if (GetPlayerType() == PLAYER_TYPE.LOCAL || IsReplay()) {
			ArrayList pos = rule.findMove(type);
			foreach (Vector2 p in pos) {
				GameObject go = null;
				
				showGameObject((int)p.x, (int)p.y, ref go, pfNextMove, 0.5f);
				nextMoves.Add(go);
			}
		}
	}

	/// <summary>
	/// The search runs through ai.doAI with a callback. The callback sleeps for whatever is left of
	/// the 1–3 s delay, then sends the move back to the UI thread. An x below 0 means the AI found
	/// no move.
	/// </summary>
	void DoAI() {
		tAIMove = UnityEngine.Random.Range(1f, 3f);
		if (GetPlayerType() == PLAYER_TYPE.AI) {
			rule.clone(ai);
			ai.doAI(GetPlayerSide() ? UT_WHITECHO : 0, v => {
				if (tAIMove > 0f)
					Thread.Sleep((int)(tAIMove * 1000));
				csGame.theGame.RunOnUIThread(() => {
					if (v.x >= 0)
						ReportMove(GetPlayerSide() ? 1 : 0, (int)v.x, (int)v.y);
				});
			});
		}
	}

	/// <summary>
	/// Called once per new turn value from LateUpdate.
	/// </summary>
	void OnNextTurn() {
		CancelDialog(DLG_TYPE.DLG_WAIT_TIMEOUTCONFIRM);
		MarkNextAvailMoves();

		// With no one to move, or in a replay, the board only announces the state and never
		// reports a result or a skip.
		if (GetPlayerType() == PLAYER_TYPE.NONE || IsReplay()) {
			if (rule.isCheckmated(GetPlayerSide())) {
				csGame.ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(GetDominentSide() ? csText.Type.DLG_CHOWIN_BYSCORE : csText.Type.DLG_HANWIN_BYSCORE), csGame.theGame.sndAccepted));
			}
			else if (!rule.isThereCaptureMove(GetPlayerSide()))
				csGame.ShortMsgQue.Enqueue(new csAlarmMessage(string.Format(csText.get(csText.Type.INFO_STALEMATE_NOMOVE), GetPlayerSideName()), csGame.theGame.sndAccepted));
			return;
		}
		
		CheckScene();
		
		// With no legal move, the game ends by score if rule.isCheckmated says so. Otherwise the
		// mover skips, except a remote mover, whose own device sends SKIP_TURN.
		if (!rule.isThereCaptureMove(GetPlayerSide())) {
			if (rule.isCheckmated(GetPlayerSide()))
				ReportGameResult(GetDominentSide(), QUIT_TYPE.CHECKMATE);
			else if (GetPlayerType() != PLAYER_TYPE.REMOTE)
				ReportSkipTurn();
			
			return ;
		}
		
		DoAI();
	}

	/// <summary>
	/// DLG_ALL closes every dialog. A specific type closes the top dialog only if it has that type.
	/// </summary>
	public void CancelDialog(DLG_TYPE type = DLG_TYPE.DLG_ALL) {
		csGame.theGame.ShowWait(false);
		if (popup.Count > 0) {
			if (type == DLG_TYPE.DLG_ALL) {
				while (popup.Count > 0)
					Destroy((GameObject)popup.Pop());
			} else if (((GameObject)popup.Peek()).GetComponent<csDialog>().nDlgID ==(int)type) {
				Destroy((GameObject)popup.Pop());
			}
		}
	}
	public bool IsShown(DLG_TYPE type = DLG_TYPE.DLG_ALL) {
		foreach (GameObject g in popup) {
			if (g.GetComponent<csDialog>().nDlgID == (int)type)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Always closes every open dialog first, so the new dialog is the only one and popup.Count is
	/// 0 when its depth is computed. Buttons[0] is the message text and the rest are button labels;
	/// a type with no case opens nothing.
	/// </summary>
	void CreateDialog(DLG_TYPE type, csText.Type info = csText.Type.NONE, int nParam = 0) {
		string[] Buttons = null;
		bool bLothersWindow = false;
		int nWakeTimer = 0;

		CancelDialog();

		switch ((DLG_TYPE)type) {
		case DLG_TYPE.DLG_LOCALQUIT_REGAME:
			Buttons = new string[]{csText.get(csText.Type.DLG_CONFIRM),
				csText.get(csText.Type.DLG_EXIT),
				csText.get(csText.Type.DLG_RESTART),
				csText.get(csText.Type.DLG_RESUME)};
			break;
		case DLG_TYPE.DLG_NETQUIT_GIVEUP:
			Buttons = new string[]{csText.get(csText.Type.DLG_CONFIRM),
				csText.get(csText.Type.DLG_GIVE_UP),
				csText.get(csText.Type.DLG_RESUME)};
			// Before turn 4 the give-up button reads Exit instead. OnDlgReturn quits such games at
			// once, and ReportGameResult turns them into NO_GAME.
			if (rule.nTurn < 4) {
				Buttons[1] = csText.get(csText.Type.DLG_EXIT);
			}
			break;
		case DLG_TYPE.DLG_EXIT:
			Buttons = new string[]{csText.get(csText.Type.DLG_EXIT_GAME),
				csText.get(csText.Type.DLG_EXIT),
				csText.get(csText.Type.CANCEL)};
			break;
		case DLG_TYPE.DLG_WAIT_ENTER:
			nWakeTimer = 30;
			Buttons = new string[]{csText.get(csText.Type.DLG_WAIT_ENTER)};
			break;
		case DLG_TYPE.DLG_WAIT_TIMEOUTCONFIRM:
			nWakeTimer = 5;
			Buttons = new string[]{csText.get(csText.Type.INFO_TEXT).Split('/')[7]};
			break;
		case DLG_TYPE.DLG_WAIT_SETUP:
			Buttons = new string[]{csText.get(csText.Type.DLG_WAIT_REPOSITION)};
			break;
		case DLG_TYPE.DLG_CONFIRM_GIVEUP:
			Buttons = new string[]{csText.get(csText.Type.DLG_GIVE_UP_CONFIRM),
				csText.get(csText.Type.DLG_GIVE_UP),
				csText.get(csText.Type.DLG_RESUME)};
			
			break;
		case DLG_TYPE.DLG_CHOWIN:
			Buttons = new string[]{csText.get(csText.Type.DLG_CHOWIN),
				csText.get(csText.Type.OK)};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_CHOWIN_BYSCORE:
			Buttons = new string[]{csText.get(csText.Type.DLG_CHOWIN_BYSCORE),
				csText.get(csText.Type.OK)};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_HANWIN:
			Buttons = new string[]{csText.get(csText.Type.DLG_HANWIN),
				csText.get(csText.Type.OK)};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_HANWIN_BYSCORE:
			Buttons = new string[]{csText.get(csText.Type.DLG_HANWIN_BYSCORE),
				csText.get(csText.Type.OK)};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_DISCONNECT_OPPONENT:
			nWakeTimer = 30;
			// From the third disconnect dialog in this scene on, a ban button is added.
			if (++nAnnoying >= 3) {
				Buttons = new string[]{csText.get(csText.Type.DLG_OPPONENT_DISCONNECT),
					csText.get(csText.Type.DLG_BAN_OPPONENT)};
			} else {
				Buttons = new string[]{csText.get(csText.Type.DLG_OPPONENT_DISCONNECT)
				};
			}
			break;
		case DLG_TYPE.DLG_DRAWGAME:
			Buttons = new string[]{csText.get(csText.Type.DLG_DRAW),
				csText.get(csText.Type.OK)};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_NOGAME:
			Buttons = new string[]{csText.get(csText.Type.DLG_NOGAME),
				csText.get(csText.Type.OK)};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_PROMOTION:
			Buttons = new string[]{csText.get(csText.Type.DLG_CHESS_PROMOTION),
				csText.get(csText.Type.DLG_CHESS_QUEEN),
				csText.get(csText.Type.DLG_CHESS_ROOK),
				csText.get(csText.Type.DLG_CHESS_BISHOP),
				csText.get(csText.Type.DLG_CHESS_KNIGHT)
			};
			break;
		case DLG_TYPE.DLG_SIMPLEWAIT:
			Buttons = new string[]{csText.get(csText.Type.GP_MATCH_STARTING) + "\n\n"};
			nWakeTimer = -1;
			break;
		case DLG_TYPE.DLG_REQ_REGAME:
			Buttons = new string[]{csText.get(csText.Type.REGAME_REQUESTED),
				csText.get(csText.Type.CANCEL),
				csText.get(csText.Type.DLG_RESTART)
			};
			nWakeTimer = 10;
			break;
		case DLG_TYPE.DLG_NETQUIT_REGAME:
			Buttons = new string[]{csText.get(csText.Type.DLG_EXIT_GAME),
				csText.get(csText.Type.DLG_EXIT),
				csText.get(csText.Type.DLG_RESTART),
				csText.get(csText.Type.CANCEL)
			};
			break;
		case DLG_TYPE.DLG_WAIT4REGAME:
			Buttons = new string[]{csText.get(csText.Type.REGAME_WAIT4RESPONSE),
				csText.get(csText.Type.CANCEL)
			};
			nWakeTimer = -1;
			break;
		case DLG_TYPE.DLG_SIMPLECONFIRM:
			Buttons = new string[]{string.Empty,
				csText.get(csText.Type.OK),
			};
			break;
		}
		// nWakeTimer also keeps the frame rate up, with at least 3. Wait dialogs use -1, which
		// still gives 3.
		csGame.SetFullFrameRate(Mathf.Max(3, nWakeTimer));

		if (Buttons != null) {
			// The info text is formatted with the current mover's side name and appended to the
			// message.
			if (info != csText.Type.NONE)
				Buttons[0] += String.Format(csText.get(info), GetPlayerSideName());
			GameObject goDlg =
				csDialog.Create((int)type, Buttons, this,
				                FindUIPosition(uiCamera, 0, 0, -5 + popup.Count),
				                null,
				                null,
				                bLothersWindow,
				                nWakeTimer);
			goDlg.GetComponent<csDialog>().nParam = nParam;
			popup.Push(goDlg);
		}
	}

	/// <summary>
	/// Buttons 10–16 are the replay controls and restart the auto-replay countdown; 999 opens the
	/// exit dialog that fits the game state.
	/// </summary>
	public override void OnClick(csButton button) {
		if (button.buttonID >= 10 && button.buttonID < 17)
			tLastReplay = Time.time;

		switch (button.buttonID) {
		case 10:
			ReplayRewind();
			UpdateMoveCount();
			break;
		case 11:
			ReplayBackward();
			UpdateMoveCount();
			break;
		case 12:
			ReplayForward();
			UpdateMoveCount();
			break;
		case 13:
			for	(int i = 0; i < 10; i++)
				ReplayBackward();
			UpdateMoveCount();
			break;
		case 14:
			for	(int i = 0; i < 10; i++)
				ReplayForward();
			UpdateMoveCount();
			break;
		case 15:
			bAutoReplay = !bAutoReplay;
			break;
		case 16:
			tLastReplay = Time.time;
			// The delay cycles 1 → 10 → 5 → 2 → 1, because integer halving of 5 gives 2.
			if (tReplayDelay == 1)
				tReplayDelay = 10;
			else
				tReplayDelay /= 2;
			break;
		case 999:
			DLG_TYPE type = DLG_TYPE.DLG_EXIT;
			if (IsMiddleOfNetworkGame())
				type = DLG_TYPE.DLG_NETQUIT_GIVEUP;
			else if (IsLocalGame())
				type = DLG_TYPE.DLG_LOCALQUIT_REGAME;
			else if (!IsReplay()) {
				type = DLG_TYPE.DLG_NETQUIT_REGAME;
			}
			CreateDialog(type);
			break;
		};
	}

	/// <summary>
	/// Pops the top popup, taking it to be the dialog that returned, and acts on the chosen button.
	/// nResult counts buttons after the message text, so 0 is the first button.
	/// </summary>
	public override bool OnDlgReturn(csDialog dialog) {
		popup.Pop();
		switch ((DLG_TYPE)dialog.nDlgID) {
		case DLG_TYPE.DLG_LOCALQUIT_REGAME:
			switch (dialog.nResult) {
			case 0:
				Return2MainMenu();
				return false;
			case 1:
				resetBoard();
				break;
			case 2:
				break;
			}
			break;
		case DLG_TYPE.DLG_NETQUIT_GIVEUP:
			switch (dialog.nResult) {
			case 0:
				// Early games (fewer than four turns) quit without the confirm step.
				if (rule.nTurn < 4) {
					QuitGame(QUIT_TYPE.GIVEUP);
					Return2MainMenu();
				} else {
					CreateDialog(DLG_TYPE.DLG_CONFIRM_GIVEUP);
				}
				break;
			case 1:
				break;
			}
			break;
		case DLG_TYPE.DLG_CONFIRM_GIVEUP:
			switch (dialog.nResult) {
			case 0:
				QuitGame(QUIT_TYPE.GIVEUP);
				Return2MainMenu();
				break;
			case 1:
				break;
			}
			break;
		case DLG_TYPE.DLG_WAIT_ENTER:
			// The enter and timeout dialogs award the game to this side: the first argument is
			// true when this device holds seat 1.
			ReportGameResult(p1.RID == csGame.my.RID,  QUIT_TYPE.NO_GAME);
			break;
		case DLG_TYPE.DLG_WAIT_TIMEOUTCONFIRM:
			ReportGameResult(p1.RID == csGame.my.RID, QUIT_TYPE.TIMEOUT);
			break;
		case DLG_TYPE.DLG_DISCONNECT_OPPONENT:
			ReportGameResult(p1.RID == csGame.my.RID,  QUIT_TYPE.GIVEUP);
			break;
		case DLG_TYPE.DLG_EXIT:
			if (dialog.nResult == 0) {
				QuitGame(QUIT_TYPE.ENDGAME);
				Return2MainMenu();
			}
			break;
		case DLG_TYPE.DLG_CHOWIN:
		case DLG_TYPE.DLG_HANWIN:
		case DLG_TYPE.DLG_CHOWIN_BYSCORE:
		case DLG_TYPE.DLG_HANWIN_BYSCORE:
		case DLG_TYPE.DLG_DRAWGAME:
		case DLG_TYPE.DLG_NOGAME:
			break;
		case DLG_TYPE.DLG_REQ_REGAME:
			switch (dialog.nResult) {
			// A timeout of the regame request counts as a refusal.
			case -1://timeout
			case 0:
				csGame.net.Talk((int)MSG_TYPE.AckReGame, (int)REGAME.No, 0, 0);
				break;
			case 1:
				csGame.net.Talk((int)MSG_TYPE.AckReGame, (int)REGAME.OK, 0, 0);
				break;
			}
			break;
		case DLG_TYPE.DLG_NETQUIT_REGAME:
			switch (dialog.nResult) {
			case 0:
				QuitGame(QUIT_TYPE.ENDGAME);
				Return2MainMenu();
				return false;
			case 1:
				RequestRegame();
				break;
			}
			break;
		}
		return true;
	}
	/// <summary>
	/// Cleans up any real-time match before leaving the scene.
	/// </summary>
	void Return2MainMenu() {
		if (csRealTimeManager.Instance != null) {
			csRealTimeManager.Instance.CleanUp ();
		}
		csGame.ReturnLevelWithADs();
	}

	/// <summary>
	/// Rebuilds the board by replaying the whole log, then restores both clocks. It also serves
	/// replays, which are then rewound to the start.
	/// </summary>
	public void OnRecoverGame(BoardBackup bk, bool bRecovery = true) {
		ReplayMoves = null;
		nReplayMove = 0;
		nReplayTotalMove = 0;
		if (bk.strLog != null) {
			// Words are turned into the SPECIAL_MOVE numbers before splitting, so int.Parse
			// accepts each entry.
			bk.strLog = bk.strLog.Replace("FORMATION", "-1");
			bk.strLog = bk.strLog.Replace("PROMOTION", "-2");
			
			ReplayMoves = bk.strLog.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
			ReplayBackup = (string[])ReplayMoves.Clone();
			nReplayTotalMove = ReplayMoves.Length;
		}
		resetBoard();
		ReplayRewind();
		// ReplayForward returns false once the log is used up, which ends the loop.
		if (ReplayMoves != null)
			while (ReplayForward())
				;
		// The turn reached by the full log becomes the total shown in the move counter.
		nOrgReplayTotalTurn = rule.nTurn;
		
		// Time updates are allowed through before the snapshot times are applied.
		bIgnoreRecalcTime = false;
		OnRecalcLeftTime(p1.RID, bk.LT1);
		OnRecalcLeftTime(p2.RID, bk.LT2);

		if (bRecovery) {
			CancelDialog();
			OnViewChange(csOption.bTopView);
		}

		// Replays start at move 0 with the clocks off.
		if (IsReplay()){
			ReplayRewind();
			p1Clock.Enable(false);
			p2Clock.Enable(false);
			UpdateMoveCount();
		}
		
		csGame.theGame.ShowWait(false);
		CancelDialog();
	}

	/// <summary>
	/// nReplayMove indexes ReplayMoves; ReplayBackup keeps the loaded log so a forked line can be
	/// undone by reloadReplay.
	/// </summary>
	int nReplayMove;
	int nReplayTotalMove;
	int nReplayTotalTurn;
	int nOrgReplayTotalTurn;
	string[] ReplayMoves;
	string[] ReplayBackup;

	public csMsText mtMoveCounter;
	
	/// <summary>
	/// Static, so the auto-replay setting and the delay last across scene loads.
	/// </summary>
	private static bool bAutoReplay = false;
	private float tLastReplay;
	public Transform tAuto;
	public Transform t1;
	public Transform t10;
	public csMsText t1Text;
	public csMsText t10Text;

	private static int tReplayDelay = 1;

	/// <summary>
	/// Counts opponent-disconnect dialogs in this scene.
	/// </summary>
	private int nAnnoying = 0;

	public void ReplayRewind() {
		resetBoard();

		nReplayMove = 0;
		reloadReplay();
	}

	/// <summary>
	/// Drops any forked line and restores the loaded log and its turn total.
	/// </summary>
	void reloadReplay() {
		nModifiedMoveStart = -1;
		bModified = false;
		nReplayTotalTurn = nOrgReplayTotalTurn;
		if (ReplayBackup != null) {
			ReplayMoves = (string[])ReplayBackup.Clone();
			nReplayTotalMove = ReplayMoves.Length;
		} else {
			ReplayMoves = null;
			nReplayTotalMove = 0;
		}
	}

	/// <summary>
	/// Applies log entries until rule.nTurn changes, so one call plays one whole turn. Promotion
	/// entries are skipped. It returns true while entries remain.
	/// </summary>
	public bool ReplayForward() {
		int[] moves = new int[3];
		int t = rule.nTurn;

		if (nReplayMove >= nReplayTotalMove)
			return false;
		do {
			// If the log ends in the middle of a turn, the turn is closed here so the loop still
			// ends.
			if (nReplayMove >= nReplayTotalMove) {
				TurnOver();
				return true;
			}
			string[] strMove = ReplayMoves[nReplayMove].Split(',');
			for (int i = 0; i < 3; i++)
				moves[i] = (strMove != null && i < strMove.Length) ? int.Parse(strMove[i]) : 0;

			if ((SPECIAL_MOVE)moves[0] != SPECIAL_MOVE.PROMOTION)
				completeMove(moves[0], moves[1], moves[2]);
			nReplayMove++;
		} while (rule.nTurn == t);
	 	return nReplayMove < nReplayTotalMove;
	}

	/// <summary>
	/// Walks the log back to the previous turn boundary, then restores the saved board with
	/// rule.pop and removes the disc placed on that turn. It returns true while earlier entries
	/// remain.
	/// </summary>
	public bool ReplayBackward() {
		if (nReplayMove <= 0)
			return false;
		int[] moves = new int[3];
		int t = rule.nTurn;
		
		do {
			nReplayMove--;
			string[] strMove = ReplayMoves[nReplayMove].Split(',');
			for (int i = 0; i < 3; i++)
				moves[i] = (strMove != null && i < strMove.Length) ? int.Parse(strMove[i]) : 0;
			
			if ((SPECIAL_MOVE)moves[0] != SPECIAL_MOVE.PROMOTION)
				rule.nTurn--;
		} while (rule.nTurn == t);
		// Matches the rule.push made by completeMove for the turn being undone.
		rule.pop();
		RecalcPosition();

		// Stepping back to the fork point drops the forked moves and restores the loaded log.
		if (nReplayMove == nModifiedMoveStart)
			reloadReplay();
		return nReplayMove > 0;
	}

	public void UpdateMoveCount() {
		mtMoveCounter.SetColor(bModified ? Color.red : Color.white);
		mtMoveCounter.UpdateText(string.Format("{0:D}/{1:D}", rule.nTurn, nReplayTotalTurn), 0f);
	}

	/// <summary>
	/// Removes the disc placed on the current turn and marks the disc placed on the turn before.
	/// Flips ripple from that disc, or from cell (4,4) when there is none.
	/// </summary>
	void RecalcPosition() {
		piece far = null;
		piece recent = null;
		
		foreach (piece p in pcs) {
			if (rule.nTurn > 0 && p.nLastMovedTurn == rule.nTurn - 1)
				far = p;
			if (p.nLastMovedTurn == rule.nTurn)
				recent = p;
		}
		if (recent != null) {
			Destroy(recent.go);
			pcs.Remove(recent);
		}
		ClearGameObject(ref lastMoved);
		if (far != null) {
			showGameObject(far.x, far.y, ref lastMoved, pfLastMoved, 0.35f);
			SyncPieces(far.x, far.y);
		} else
			SyncPieces(4, 4);

		ClearFocus();
	}
	bool bModified = false;
	int nModifiedMoveStart = -1;
	/// <summary>
	/// Called after every reported move. In a replay, a move equal to the next logged entry just
	/// advances; any other move starts or extends a forked line from the current index and cuts the
	/// total to that point.
	/// </summary>
	void UpdateReplay(string strMove) {
		if (!IsReplay())
			return ;

		if (nModifiedMoveStart == -1) { 
			if (ReplayMoves != null && ReplayMoves.Length > nReplayMove &&
				ReplayMoves[nReplayMove] == strMove) {

				nReplayMove++;
				UpdateMoveCount();
				return ;
			}

			nModifiedMoveStart = nReplayMove;
		}

		bModified = true;

		// The array grows by only one slot when a move is appended past its end.
		if (ReplayMoves == null || ReplayMoves.Length <= nReplayMove) {
			string[] newMoves = new string[nReplayMove + 1];
			if (ReplayMoves != null)
				ReplayMoves.CopyTo(newMoves, 0);
			ReplayMoves = newMoves;
		}
		ReplayMoves[nReplayMove] = strMove;
		nReplayMove++;
		nReplayTotalTurn = rule.nTurn;
		nReplayTotalMove = nReplayMove;
		UpdateMoveCount();
	}

	/// <summary>
	/// Shows the result dialog, then posts the outcome and any achievements, and finally ends the
	/// board. bPlayer1Win names the winner by seat; bMyVictory compares it with this device's seat.
	/// </summary>
	void ReportGameResult(bool bPlayer1Win, QUIT_TYPE type = QUIT_TYPE.NO_DIALOG) {

		bool bMyGame = p1.RID == csGame.my.RID;
		bool bMyVictory = bPlayer1Win == bMyGame;
		bool bDiscard = false;
		bool bDrawGame = false;

		// Games with fewer than four turns are always discarded as NO_GAME.
		if (rule.nTurn < 4) {
			type = QUIT_TYPE.NO_GAME;
		}

		switch (type) {
		case QUIT_TYPE.GIVEUP:
			CreateDialog(bPlayer1Win ? DLG_TYPE.DLG_CHOWIN : DLG_TYPE.DLG_HANWIN, csText.Type.INFO_GIVEUP);
			break;
		case QUIT_TYPE.CHECKMATE:
			CreateDialog(bPlayer1Win ? DLG_TYPE.DLG_CHOWIN_BYSCORE : DLG_TYPE.DLG_HANWIN_BYSCORE);
			break;
		case QUIT_TYPE.TIMEOUT:
			CreateDialog(bPlayer1Win ? DLG_TYPE.DLG_CHOWIN : DLG_TYPE.DLG_HANWIN, csText.Type.INFO_TIMEOUT);
			break;
		case QUIT_TYPE.NO_GAME:
			bDiscard = true;
			break;
		case QUIT_TYPE.STALEMATE_REPEAT:
			CreateDialog(DLG_TYPE.DLG_DRAWGAME, csText.Type.INFO_STALEMATE_REPEAT);
			bDrawGame = true;
			break;
		case QUIT_TYPE.STALEMATE_NOMOVE:
			CreateDialog(DLG_TYPE.DLG_DRAWGAME, csText.Type.INFO_STALEMATE_NOMOVE);
			bDrawGame = true;
			break;
		case QUIT_TYPE.STALEMATE_IMPOSSIBLE:
			CreateDialog(DLG_TYPE.DLG_DRAWGAME, csText.Type.INFO_STALEMATE_IMPOSSIBLE);
			bDrawGame = true;
			break;
		case QUIT_TYPE.STALEMATE_IDLE:
			CreateDialog(bPlayer1Win ? DLG_TYPE.DLG_CHOWIN_BYSCORE : DLG_TYPE.DLG_HANWIN_BYSCORE, csText.Type.INFO_STALEMATE_IDLE);
			break;
		}

		// Set before the result is posted, so a following disconnect does not return to the menu.
		csGame.bBlockReturnOnDisconnect = true;

		if (csGame.nGameRID != 0) {
			// Posted codes: 101 for discarded or private games, 0 for draws, and 1 or -1 when seat
			// 1 wins or loses.
			if (bDiscard || bPrivateGame) {
				csGame.theGame.UpdateGameResult(101);
			} else if (bDrawGame)
				csGame.theGame.UpdateGameResult(0);
			else {
				csClock myClock = bMyGame ? p1Clock : p2Clock;

				if (type != QUIT_TYPE.GIVEUP) {
					csAchievement.Open((csAchievement.Type)(bMyVictory ? 0 : 1));
				}
				if (bMyVictory) {
					// Score-based achievements compare final scores from rule. For example,
					// "Athens" needs this side to score at least five times the opponent.
					if (type == QUIT_TYPE.CHECKMATE && rule.getNormalScore(!bMyGame) * 5 <= rule.getNormalScore(bMyGame))
						csAchievement.Open(csAchievement.Type.Athens);
					if (type == QUIT_TYPE.CHECKMATE && rule.nTurn <= 20)
						csAchievement.Open(csAchievement.Type.Istanbul);
					if (type == QUIT_TYPE.CHECKMATE && myClock.Get() / 16 > 330)
						csAchievement.Open(csAchievement.Type.Easter);
					if (type == QUIT_TYPE.CHECKMATE && myClock.GetCountDown() <= 1)
						csAchievement.Open(csAchievement.Type.Moscow);
					if (type == QUIT_TYPE.CHECKMATE) {
						if (rule.getNormalScore(!bMyGame) < 1)
							csAchievement.Open(csAchievement.Type.PhnomPenh);
						if (rule.getNormalScore(!bMyGame) >= 32)
							csAchievement.Open(csAchievement.Type.TajMahal);
						if (((csRuleO)rule).CountPost(!bMyGame) == 4)
							csAchievement.Open(csAchievement.Type.Paris);
					}
				} else {
					if (!bMyVictory && type == QUIT_TYPE.CHECKMATE && ((csRuleO)rule).CountPost(bMyGame) == 4)
						csAchievement.Open(csAchievement.Type.La);
				}

				csGame.theGame.UpdateGameResult(bPlayer1Win ? 1 : -1);
			}

			if ((bool)csGame.theGame)
				csGame.theGame.UpdateTurn();
		}

		EndBoard();
	}

	/// <summary>
	/// Clearing nGameRID makes IsEndOfNetworkGame true, which stops input, and both clocks stop.
	/// </summary>
	public void EndBoard() {
		csGame.nGameRID = 0;
		csGame.setUserData();
		p1Clock.Enable(false);
		p2Clock.Enable(false);
	}

	/// <summary>
	/// Ends a live game as discarded (101) and tells a network peer to quit.
	/// </summary>
	public void OnCorrupt() {
		if (csGame.nGameRID == 0)
			return;

		csGame.theGame.UpdateGameResult(101);
		if (IsNetworkGame())
			csGame.net.Talk((int)MSG_TYPE.QUIT, csGame.my.RID, 0, 0);
		EndBoard();
	}
	/// <summary>
	/// nParam packs the row in the high 16 bits and the column in the low 16 bits; for example,
	/// 0x30005 is row 3, column 5. The move is dropped unless it is the remote side's turn, its id
	/// matches the mover, and it is in range and legal.
	/// </summary>
	public void OnReportMove(int id, int nParam) {
		int row = (nParam >> 16) & 0xffff;
		int col = (nParam & 0xffff);
		int side = GetPlayerSide() ? 1 : 0;

		if (GetPlayerType() != PLAYER_TYPE.REMOTE || id != side)
			return;
		if (row < 0 || row > rule.MAXROW || col < 0 || col > rule.MAXCOL)
			return;
		if (!rule.isValidMove(side == 1 ? UT_WHITECHO : 0, row, col))
			return;
		
		completeMove(id, row, col);
	}
	/// <summary>
	/// The notation "id,row,col" goes to the game record with a '|' terminator and to the replay
	/// log. It is recorded and sent before the move is applied locally.
	/// </summary>
	void ReportMove(int id, int row, int col) {
		string strNotation = id + "," + row + "," + col;
		if (IsConnected()) {			
			GetPlayerClock().Enable (true);
			int now;
			if (IsSingleGame())
				now = GetPlayerClock().Get();
			else
				now = ReportLeftTime();
			csGame.theGame.UpdateGameRecord(GetPlayerSide(), strNotation + "|", now);

			// Network moves send the side id and the packed cell; an id below 0 is sent as
			// SKIP_TURN.
			if (IsNetworkGame()) {
			    if (id < 0)
				    csGame.net.Talk((int)MSG_TYPE.SKIP_TURN, 0, 0, 0);
			    else
				    csGame.net.Talk((int)MSG_TYPE.MOVE, id, (row << 16) | col, 0);
			}
		}
		
		completeMove(id, row, col, true);
		UpdateReplay(strNotation);
	}
	/// <summary>
	/// A focus with bToMove set is a lasting light. Otherwise it is the double-click marker,
	/// removed after 3 s.
	/// </summary>
	public void OnReportFocus(bool bToMove, int row, int col) {
		PlayOneShot(sndLight);
		if (bToMove)
			showGameObject(row, col, ref ltFocused, pfLightFocus, 3.3f);
		else {
		    ClearGameObject(ref nextMove);

		    showGameObject(row, col, ref nextMove, pfLastMoved, 0.35f);
			Destroy(nextMove, 3.0f);
		}
	}

	/// <summary>
	/// Report* methods send to the peer when networked and then run the same On* handler locally,
	/// so both boards change the same way.
	/// </summary>
	void ReportFocus(bool bToMove, int row, int col) {
		if (IsNetworkGame())
			csGame.net.Talk(bToMove ? (int)MSG_TYPE.MOVEFOCUS : (int)MSG_TYPE.NEXTFOCUS, row, col, 0);
		OnReportFocus(bToMove, row, col);
	}

	public void OnReportClearFocus() {
		ClearFocus(false);
	}

	void ReportClearFocus() {
		if (IsNetworkGame())
			csGame.net.Talk((int)MSG_TYPE.CLEARFOCUS, 0, 0, 0);
		ClearFocus(false);
	}

	/// <summary>
	/// Advances the turn directly, without rule.push. The notice and the focus reset are skipped
	/// while recovering.
	/// </summary>
	public void OnReportSkipTurn() {
		if (recovery == null) {
			csGame.ShortMsgQue.Enqueue(new csAlarmMessage(string.Format(csText.get(csText.Type.INFO_STALEMATE_NOMOVE), GetPlayerSideName()), csGame.theGame.sndAccepted));
			ClearFocus(false);
		}
		rule.nTurn++;
	}
	/// <summary>
	/// Records the skip as "-1,0,0" with the mover's time. Networked games send SKIP_TURN before
	/// the time is reported.
	/// </summary>
	void ReportSkipTurn() {
		if (IsConnected()) {
			int now;
			if (IsNetworkGame()) {
				csGame.net.Talk((int)MSG_TYPE.SKIP_TURN, 0, 0, 0);
				now = ReportLeftTime();
			} else
				now = GetPlayerClock().Get();
			csGame.theGame.UpdateGameRecord(GetPlayerSide(), "-1,0,0|", now);
		}
		OnReportSkipTurn();
	}

	/// <summary>
	/// Blocks message handling and asks for the current game. When state 3 and a scene can be read,
	/// recovery is filled and LateUpdate rebuilds the board; otherwise handling resumes right away.
	/// </summary>
	public void ForceSyncGame() {
		CreateDialog(DLG_TYPE.DLG_SIMPLEWAIT);
		bSynchronizing = true;
		csGame.theGame.RequestCurrentGame(src => {
				int state = src.getIntArg(1);
				if (state == 3 && src.readScene(49) == true) {
					recovery = new BoardBackup(src.readWholeSceneText(), src.getIntArg(2), src.getIntArg(3));
				} else {
					bSynchronizing = false;
				}
			});
	}

	/// <summary>
	/// A READY while both seats are NONE starts the game and answers READY. Any later READY means
	/// the peer reconnected: its seat and time are restored, and a different turn count forces a
	/// sync.
	/// </summary>
	public void OnStartGame(int RID, int nGameTurn) {
		if (player1 == PLAYER_TYPE.NONE && player2 == PLAYER_TYPE.NONE) {
			ReadyNetworkGame();
		    csGame.net.Talk((int)MSG_TYPE.READY, csGame.my.RID, rule.nTurn, 0);
		} else {
			SetPlayerType(RID, PLAYER_TYPE.REMOTE);
			ResumeOpponentLeftTime();
			ReportLeftTime();

			CancelDialog();
			if (csGame.nGameRID != 0 && rule.nTurn != 0) {
				csGame.ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.INFO_TEXT).Split('/')[3], csGame.theGame.sndWarnning));
				if (nGameTurn != rule.nTurn)
					ForceSyncGame();
			}
			CheckScene();
		}
	}
	
	/// <summary>
	/// Assigns LOCAL and REMOTE seats by RID (AI games keep their seats), gives both clocks 6240,
	/// and clears the known opponent time. Setting nLastTurn to int.MaxValue runs OnNextTurn on the
	/// next frame.
	/// </summary>
	private void ReadyNetworkGame() {
		nLastTurn = rule.nTurn;

		if (!IsSingleGame()) {
			player1 = csGame.my.RID == p1.RID ? PLAYER_TYPE.LOCAL : PLAYER_TYPE.REMOTE;
			player2 = csGame.my.RID == p2.RID ? PLAYER_TYPE.LOCAL : PLAYER_TYPE.REMOTE;
		}
		p1Clock.RID = p1.RID;
		p2Clock.RID = p2.RID;
		
		p1Clock.Set(p1.RID, 6240);
		p2Clock.Set(p2.RID, 6240);
		nValidLT = -1;
		bIgnoreRecalcTime = false;
		
		OnViewChange(csOption.bTopView);
		PlayOneShot(sndStart);

		CancelDialog();
		nLastTurn = int.MaxValue;
	}

	/// <summary>
	/// A give-up awards the game to the other seat unless the game has already ended or the
	/// quitter's seat is NONE. Every case marks the quitter's seat NONE.
	/// </summary>
	public void OnOpponentQuit(int RID, QUIT_TYPE nAction) {
		switch (nAction) {
		case QUIT_TYPE.GIVEUP:
		    if (!IsEndOfNetworkGame() && GetPlayerType(RID) != PLAYER_TYPE.NONE)
				ReportGameResult(p1.RID != RID, nAction);
			SetPlayerType(RID, PLAYER_TYPE.NONE);
			break;
		case QUIT_TYPE.DISCONNECT:
			// Time messages are ignored until the opponent comes back, and both clocks pause while
			// the 30-second dialog waits.
			bIgnoreRecalcTime = true;
			if (RID > 0) {
				if (p1.RID == RID || p2.RID == RID) {
					p1Clock.Pause(true);
					p2Clock.Pause(true);
					CreateDialog(DLG_TYPE.DLG_DISCONNECT_OPPONENT);
				}
			}
			
			SetPlayerType(RID, PLAYER_TYPE.NONE);
			break;
		case QUIT_TYPE.ENDGAME:
			SetPlayerType(RID, PLAYER_TYPE.NONE);
			break;
		}
	}
	void SetPlayerType(int rid, PLAYER_TYPE type) {
		if (p1.RID == rid)
			player1 = type;
		if (p2.RID == rid)
			player2 = type;
	}

	/// <summary>
	/// When connected, the peer is told, and giving up posts a loss for this side with no dialog.
	/// When the opponent is gone, a live non-replay game is recorded as a win for this side.
	/// </summary>
	public void QuitGame(QUIT_TYPE nAction) {
		if (IsConnected()) {
			if (IsNetworkGame())
				csGame.net.Talk((int)MSG_TYPE.QUIT, csGame.my.RID, (int)nAction, 0);
			if (nAction == QUIT_TYPE.GIVEUP) {
				ReportGameResult(p1.RID != csGame.my.RID, QUIT_TYPE.NO_DIALOG);
			}
		} else if (csGame.nGameRID != 0 && !IsReplay())		// the other has gone: leaving ends the game as its 30 s wait would
			ReportGameResult(p1.RID == csGame.my.RID, QUIT_TYPE.GIVEUP);
	}

	/// <summary>
	/// bIgnoreRecalcTime blocks opponent time updates during a disconnect. nValidLT is the last
	/// known opponent time, with -1 meaning unknown.
	/// </summary>
	bool bIgnoreRecalcTime = true;
	int nValidLT = -1;
	
	/// <summary>
	/// Returns this device's clock time, or 0 if neither clock is its own. It sends the time to a
	/// network peer and restarts the 10-second resend timer.
	/// </summary>
	public int ReportLeftTime() {
		int leftTime = 0;
		int oppID = 0;
		csClock myClock = null;

		if (p1Clock.RID == csGame.my.RID) {
			myClock = p1Clock;
			oppID = p2Clock.RID;
		}
		if (p2Clock.RID == csGame.my.RID) {
			myClock = p2Clock;
			oppID = p1Clock.RID;
		}
		if (myClock != null){
			leftTime = myClock.Get();
			if (oppID > 0 && IsNetworkGame()) {
				csGame.net.Talk((int)MSG_TYPE.LEFTTIME, csGame.my.RID, leftTime, oppID);
			}
			tmInformTimer = 10;
		}

		return leftTime;
	}

	/// <summary>
	/// Keeps nValidLT in step with the opponent clock while it runs, so a reconnect can restore it.
	/// </summary>
	void UpdateOpponentLeftTime() {
		if (nValidLT == -1) {
			return ;
		}
		
		csClock oppClock = null;
		
		if (p1Clock.RID != 0 && p1Clock.RID != csSideInfo.GetMainPlayer().RID) 
			oppClock = p1Clock;
		if (p2Clock.RID != 0 && p2Clock.RID != csSideInfo.GetMainPlayer().RID) 
			oppClock = p2Clock;
		if (oppClock != null) {
			nValidLT = oppClock.Get();
		}
	}

	/// <summary>
	/// On reconnect, puts the last known time back on the opponent clock and sends it to the peer.
	/// Time updates stay blocked unless this is a network game or the time was unknown.
	/// </summary>
	public void ResumeOpponentLeftTime() {
		if (nValidLT == -1) {
			bIgnoreRecalcTime = false;
			return ;
		}
		
		csClock oppClock = null;
		
		if (p1Clock.RID != 0 && p1Clock.RID != csSideInfo.GetMainPlayer().RID) 
			oppClock = p1Clock;
		if (p2Clock.RID != 0 && p2Clock.RID != csSideInfo.GetMainPlayer().RID) 
			oppClock = p2Clock;
		if (oppClock != null && IsNetworkGame()) {
			oppClock.Set(oppClock.RID, nValidLT);
			csGame.net.Talk((int)MSG_TYPE.LEFTTIME, oppClock.RID, nValidLT, oppClock.RID);
			bIgnoreRecalcTime = false;
		}
	}

	/// <summary>
	/// Applies a reported left time. For the opponent, it tracks nValidLT and warns on lag; for the
	/// main player, it is ignored once that clock has counted down. The clock is reset only when
	/// the reported value is lower or at least 48 higher.
	/// </summary>
	public void OnRecalcLeftTime(int rid, int tLeft) {
		csClock now = p1.RID == rid ? p1Clock : p2Clock;

		if (rid != csSideInfo.GetMainPlayer().RID) {
			if (bIgnoreRecalcTime) {
				return ;
			}
			
			if (nValidLT == -1) {
				nValidLT = tLeft;
			} else {
				// A report at least 80 above the last known value means earlier updates were late.
				if (nValidLT <= tLeft - 80 && csOption.bCommLagWarn)
					csGame.ShortMsgQue.Enqueue(new csAlarmMessage(csText.get(csText.Type.INFO_TEXT).Split('/')[6], csGame.theGame.sndNotice));
				nValidLT = tLeft;
			}
		} else if (now.IsCountdowned())
			return ;
		
		// For example, a local 1000 and a report of 1030 give diff 30, so the clock is kept; a
		// report of 1050 or 990 resets it.
		int diff = tLeft - now.Get();
		
		if (diff < 0 || diff >= 48)
			now.Set(rid, tLeft);
	}

	/// <summary>
	/// The seat whose clock expired loses, so seat 1 wins when rid is p2's.
	/// </summary>
	void OnTimeOut(int rid) {
		ReportGameResult(p2.RID == rid, QUIT_TYPE.TIMEOUT);
	}

	/// <summary>
	/// Only the expired side announces its own timeout. For the other side's clock, this side waits
	/// 5 s in a dialog, and the timeout is then reported as this side's win.
	/// </summary>
	public void TimeOut(int rid) {
		if (rid == csGame.my.RID) {
			if (IsNetworkGame())
				csGame.net.Talk((int)MSG_TYPE.EXPIRED, csGame.my.RID, 0, 0);
			OnTimeOut(rid);
		} else
			CreateDialog(DLG_TYPE.DLG_WAIT_TIMEOUTCONFIRM);
	}
	/// <summary>
	/// An absent opponent answers as Exit. Stars plus purchases must be above zero; network games
	/// ask the peer, while other games restart at once.
	/// </summary>
	public void RequestRegame() {
		if (GetOpponentType() == PLAYER_TYPE.NONE) {
			OnAckRegame(REGAME.Exit);
			return ;
		}

		if (csGame.nStar + csGame.my.Purchased > 0) {
			if (IsNetworkGame()) {
				CreateDialog(DLG_TYPE.DLG_WAIT4REGAME);
				csGame.net.Talk((int)MSG_TYPE.ReqReGame, GetPlayer(true).RID, 0, 0);
			} else {
				OnAckRegame(REGAME.OK);
			}
		} else {
			csGame.theGame.OnShortageOfHeart();
		}
	}
	/// <summary>
	/// A request carrying this side's own RID is answered as Exit. Without stars, the peer is told
	/// Not_Enough_Star.
	/// </summary>
	public void OnRequestRegame(int RID = 0) {
		if (RID == GetPlayer(true).RID) {
			OnAckRegame(REGAME.Exit);
			return ;
		}
		if (csGame.nStar + csGame.my.Purchased > 0) {
			CreateDialog(DLG_TYPE.DLG_REQ_REGAME);
		} else {
			csGame.net.Talk((int)MSG_TYPE.AckReGame, (int)REGAME.Not_Enough_Star, 0, 0);
		}
	}
	public void OnAckRegame(REGAME nParam1) {
		switch (nParam1) {
		case REGAME.OK:
			Regame();
			break;
		case REGAME.No:
			CreateDialog(DLG_TYPE.DLG_SIMPLECONFIRM, csText.Type.REGAME_DECLINED);
			break;
		case REGAME.Not_Enough_Star:
			CreateDialog(DLG_TYPE.DLG_SIMPLECONFIRM, csText.Type.REGAME_NOT_ENOUGH_STAR);
			break;
		case REGAME.Exit:
			CreateDialog(DLG_TYPE.DLG_SIMPLECONFIRM, csText.Type.REGAME_OPPONENT_QUIT);
			break;			
		}
	}
	/// <summary>
	/// Gets a new game id for the same two players, then restarts on the UI thread.
	/// </summary>
	void Regame() {
		CreateDialog(DLG_TYPE.DLG_SIMPLEWAIT);
		csGame.theGame.RequestMatchRecord(p1.RID, p2.RID, src => {
			csGame.theGame.RunOnUIThread(() => {
				csGame.nGameRID = src.getIntArg(2);
				RestartGame(csGame.nGameRID);
			});
		});
	}

	void RestartGame(int NewGameID) {
		if (IsNetworkGame())
			csGame.net.Talk((int)MSG_TYPE.RestartGame, NewGameID, 0, 0, null, true);
		else
			OnRestartGame(NewGameID);
	}
	/// <summary>
	/// Both devices restart through here with the new game id, then set up seats and clocks again.
	/// </summary>
	void OnRestartGame(int NewGameID) {
		csGame.nGameRID = NewGameID;
		csGame.setUserData();
		this.resetBoard();
		this.ReadyNetworkGame();
	}
	void OnNetMessage(csNetwork.typeNotify r) {
		switch ((MSG_TYPE)r.nNotifyType) {
		case MSG_TYPE.READY:
			OnStartGame(r.nParam1, r.nParam2);
			break;
		case MSG_TYPE.MOVEFOCUS:
			this.OnReportFocus(true, r.nParam1, r.nParam2);
			break;
		case MSG_TYPE.NEXTFOCUS:
			this.OnReportFocus(false, r.nParam1, r.nParam2);
			break;
		case MSG_TYPE.CLEARFOCUS:
			this.OnReportClearFocus();
			break;
		case MSG_TYPE.MOVE:
			this.OnReportMove(r.nParam1, r.nParam2);
			break;
		case MSG_TYPE.LEFTTIME:
			this.OnRecalcLeftTime(r.nParam1, r.nParam2);
			break;
		case MSG_TYPE.EXPIRED:
			this.OnTimeOut(r.nParam1);
			break;
		case MSG_TYPE.QUIT:
			this.OnOpponentQuit(r.nParam1, (QUIT_TYPE)r.nParam2);
			break;
		case MSG_TYPE.SKIP_TURN:
			this.OnReportSkipTurn();
			break;
		case MSG_TYPE.ReqReGame:
			this.OnRequestRegame(r.nParam1);
			break;
		case MSG_TYPE.AckReGame:
			this.OnAckRegame((REGAME)r.nParam1);
			break;
		case MSG_TYPE.RestartGame:
			this.OnRestartGame(r.nParam1);
			break;
		}
	}

	/// <summary>
	/// Static, so it can be called from outside the scene. It queues a QUIT with nParam2 = 1
	/// (DISCONNECT) only for a remote seat in a live game, and the message is handled in Update
	/// like a real one.
	/// </summary>
	public static void OnPlayerDisconect(int id) {
		if (csGame.nGameRID != 0 && GetPlayerType(id) == PLAYER_TYPE.REMOTE) {
			csNetwork.typeNotify	m;
			m = new csNetwork.typeNotify();
			m.nNotifyType = (int)MSG_TYPE.QUIT;
			m.nParam1 = id;
			m.nParam2 = 1;
			csGame.netMsgs.Enqueue(m);
		}
	}
	/// <summary>
	/// Returns null when neither player has the RID.
	/// </summary>
	public static player	GetPlayer(int id) {
		if (p1.RID == id)
			return p1;
		if (p2.RID == id)
			return p2;
		return null;
	}
	public static player	GetOpponent() {
		if (p1.RID == csGame.my.RID)
			return p2;
		return p1;
	}
	/// <summary>
	/// With bUpsideDown set, this device holds seat 2, so the opponent is seat 1.
	/// </summary>
	public PLAYER_TYPE GetOpponentType() {
		return bUpsideDown ? player1 : player2;
	}
	/// <summary>
	/// For example, with bUpsideDown false, bMy true gives p1 and bMy false gives p2; bUpsideDown
	/// swaps both results.
	/// </summary>
	public player	GetPlayer(bool bMy) {
		return bUpsideDown ^ bMy ? p1 : p2;
	}

	/// <summary>
	/// The seat type of the side to move, or of the waiting side when bCurrent is false.
	/// </summary>
	PLAYER_TYPE GetPlayerType(bool bCurrent = true) {
		if (bCurrent)
			return (GetPlayerSide() ? player1 : player2);
		else
			return (GetPlayerSide() ? player2 : player1);
	}
	/// <summary>
	/// Unknown RIDs count as NONE.
	/// </summary>
	static PLAYER_TYPE GetPlayerType(int rid) {
		if (p1.RID == rid)
			return player1;
		if (p2.RID == rid)
			return player2;
		return PLAYER_TYPE.NONE;
	}
}
