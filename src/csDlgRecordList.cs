/*
 * Shows a paged list of game records for the player whose id is in NID, filled from the server or
 * from a static 30-minute cache, and lets the user page, switch tabs and start a replay. setNID is
 * meant to run before Start so the first request targets the right player and starts from page 1.
 * The server callbacks OnAddRecord and OnReplay only store the response and set bDirty; the rows,
 * header and replay setup are built later inside Update. Page, list type, cache and the last
 * replayed id are static, so they outlive one dialog instance and are reused when it reopens.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;

public class csDlgRecordList : csDialog {
    public GameObject pfRecord;
    public csSideInfo infoPlayer;
    public csMsText sf3Title;
    public Transform[] tTabs;
    public Transform[] tButtons;
    public Transform tTitleArea;

    /// <summary>
    /// Id of the player whose records are listed; set by setNID or by typing a number in OnNewID.
    /// </summary>
    private static int NID = 0;
    private static int RF = 0;
    /// <summary>
    /// Local position where the next row goes; each added row moves it down by that row's height.
    /// </summary>
    private Vector3 vNextLeftTop = Vector3.zero;
    
    public static player NPlayer = new player();
    public enum ListType { MyRecords = 0, Favorites, Public };
    private static ListType Type = ListType.MyRecords;
    private csTextFile aspRecordList;
    private csTextFile aspReplay;

    private int nCount;
    private bool bDirty = false;

    /// <summary>
    /// Expiry for cacheAsp; a copy of the last list response is reused by Start until this time
    /// passes.
    /// </summary>
    private static DateTime tCacheExpire = DateTime.Now;
    private static csTextFile cacheAsp = new csTextFile();
    private static int nPage = 1;
    private static int nTotalPage = 1;
    /// <summary>
    /// Record id to refocus when rows are rebuilt; -1 means none, and paging resets it to -1.
    /// </summary>
    private static int idLastReplayed = -1;
    public static csDlgRecordList theReplay;

    /// <summary>
    /// Resets paging to 1/1, the tab to MyRecords and empties the cache, so the next Start always
    /// asks the server for this player.
    /// </summary>
    public static void setNID(player he) {
        NID = he.RID;
        nPage = 1;
        nTotalPage = 1;

        NPlayer = he;
        Type = ListType.MyRecords;
        cacheAsp.Clear();

        // RF ends as 0, 1 when LOC is set, or 2 when imgURL is set (imgURL wins over LOC); it goes
        // only into the request made by Start.
        RF = 0;
        if (he.LOC != null) RF = 1;
        if (he.imgURL != null) RF = 2;
    }

    public override void Start () {
        base.Start();
        theReplay = this;
        int n = 0;
        // Labels come from one "/"-separated text; n indexes tTabs, so the text must not have more
        // parts than tTabs has entries.
        foreach(string s in csText.get(csText.Type.RL_TABS).Split('/'))
            csMobileHelper.setText(tTabs[n++], s);
        n = 0;
        foreach (string s in csText.get(csText.Type.RL_BUTTONS).Split('/'))
            csMobileHelper.setText(tButtons[n++], s);

        Clear(uiRoot);
        UpdateTitle();
        bDirty = false;

        // Seeds the id entry field drawn by OnGUI with the current NID.
        strChat = NID.ToString();
        // Only one back-button shape is shown: the cube when the parent level is PLAY, the sphere
        // when it is MAIN_MENU.
        GameObject.Find("_UI/toMainMenu/cube").SetActive(
            csGame.GetParentLevel() == (int)csGame.Level.PLAY
        );
        GameObject.Find("_UI/toMainMenu/sphere").SetActive(
            csGame.GetParentLevel() == (int)csGame.Level.MAIN_MENU
        );

        if (csGame.theGame != null)
        {
            infoPlayer.Set(NPlayer);
            csGame.theGame.ShowWait(true);
            csGame.theGame.ShowBanner(true);

            // With a live cache, OnAddRecord receives cacheAsp itself, so the copy is skipped and
            // the expiry is not extended.
            if (IsCacheAvailable())
                OnAddRecord(cacheAsp);
            else
                csGame.theGame.RequestRecordList((int)Type, nPage, NID, RF, OnAddRecord);
        }
	}

    private void UpdateTitle() {
        // Type indexes the "/"-separated RL_TITLE text; for Favorites on page 2 of 5 this shows
        // the second title part, then "Page 2/5".
        sf3Title.UpdateText(string.Format(
            "{0:S}\nPage {1:D}/{2:D}",
            csText.get(csText.Type.RL_TITLE).Split('/')[(int)Type],
            nPage, nTotalPage
        )); 
    }

    private void Clear(Transform parent) {
        // Counts down from the child count taken once, destroying children from last to first.
        int nChildren = parent.childCount;
        while (nChildren > 0) 
            Destroy(parent.GetChild(--nChildren).gameObject);
    }

	public override void Update () {
        base.Update();
		if (bDirty) {
            if (aspRecordList != null) {
                // The first call (nCount 0) reads the header scenes and every later call adds one
                // row; the loop stops when AddRecord finds no next scene, so the whole list is
                // built in one frame.
                do {} while (AddRecord(nCount++));
                aspRecordList = null;
                bDirty = false;
                csGame.theGame.ShowWait(false);
            }
            if (aspReplay != null) {
                Replay();
                aspReplay = null;
            }
        }
        // csGame.bDirty also closes the wait indicator, so this check runs even when this dialog
        // has nothing pending.
        if (csGame.theGame != null && csGame.bDirty) {
            csGame.bDirty = false;
            csGame.theGame.ShowWait(false);
        }
	}

    private bool IsCacheAvailable() {
        // Valid only when the cache holds data and its 30-minute expiry is still ahead.
        return !cacheAsp.IsEmpty() && tCacheExpire > DateTime.Now;
    }

    /// <summary>
    /// Resets the row counter and layout origin so rows restart at the top, then leaves the
    /// building to Update via bDirty.
    /// </summary>
    public void OnAddRecord(csTextFile src) {
        nCount = 0;
        vNextLeftTop = Vector3.zero;
        aspRecordList = src;
        if (src != cacheAsp) {
            cacheAsp.Copy(src);
            tCacheExpire = DateTime.Now.AddMinutes(30);
        }
        bDirty = true;
    }

    private bool AddRecord(int nCount) {
        if (nCount == 0) {
            // Scene 2 carries win, draw and lose as args 0-2, then three lines: name, LOC and
            // imgURL.
            if (aspRecordList.readScene(2)) {
                NPlayer.RID = NID;
                NPlayer.Win = aspRecordList.getIntArg(0);
                NPlayer.Draw = aspRecordList.getIntArg(1);
                NPlayer.Lose = aspRecordList.getIntArg(2);
                NPlayer.Name = aspRecordList.readNextLine();
                NPlayer.LOC = aspRecordList.readNextLine();
                NPlayer.imgURL = aspRecordList.readNextLine();
                infoPlayer.Set(NPlayer);
            }
            if (aspRecordList.readScene(3)) {
                NPlayer.imgURL = aspRecordList.readNextLine();
                infoPlayer.Set(NPlayer);
            }
            // Scene 1 carries list type, page and total pages in args 1-3; old rows are cleared
            // only when this scene is present.
            if (aspRecordList.readScene(1)) {
                Clear(uiRoot);
                Type = (ListType)aspRecordList.getIntArg(1); 
                nPage = aspRecordList.getIntArg(2);
                nTotalPage = aspRecordList.getIntArg(3);
                UpdateTitle();
            }
        }
        else Add(aspRecordList, ref vNextLeftTop);
        // Moves to the next scene; the result tells Update whether another row follows.
        return aspRecordList.readNextScene();
    }

    /// <summary>
    /// Builds one csRecord row from the current scene, wires its double-click to DoRecordReplay and
    /// places it at lt, which is moved down for the next row.
    /// </summary>
    private void Add(csTextFile src, ref Vector3 lt) {
        GameObject instance = (GameObject)Instantiate(pfRecord);
        if (instance != null) {
            csRecord rec = instance.GetComponent<csRecord>();
            rec.UpdateRecord(
                src.getIntArg(0), // idRecord,
                src.getLongArg(1), // strYMDHM,
                src.getIntArg(2), // p1ID,
                src.getIntArg(3), // p1Score,
                src.getIntArg(4), // p2ID,
                src.getIntArg(5), // p2Score,
                string.Format(csText.get(csText.Type.RECORD_FORMAT), src.getIntArg(6), src.getIntArg(8)),
                src.readNextLine(), // p1Name,
                src.readNextLine() // p2Name
            );
            rec.OnDblClickNotify = DoRecordReplay;
            instance.transform.parent = uiRoot;
            instance.transform.localPosition = lt;
            instance.transform.localScale = new Vector3(1, 1, 1);
            // Restores focus on the row last replayed or focused, so returning to the list keeps
            // the selection.
            if (idLastReplayed == rec.idRecord) csRecord.Focused = rec;
            // Rows stack downward: with rows 0.5 units tall they sit at y 0, -0.5, -1.0 and so on.
            lt.y -= csGraphics.GetBounds(instance.transform).size.y;
        }
    }


    public void DoRecordReplay(csRecord cs) {
        if (csGame.theGame != null) {
            idLastReplayed = cs.idRecord;
            CheckAndReplay(cs.idRecord);
        }
    }

    /// <summary>
    /// Formats a W-D-L string, e.g. Win 3, Draw 1, Lose 2 gives "3-1-2".
    /// </summary>
    private string getRecordString(player p) {
        return string.Format("{0:D}-{1:D}-{2:D}", p.Win, p.Draw, p.Lose);
    }

    /// <summary>
    /// Only stores the response; Update calls Replay when bDirty is next seen.
    /// </summary>
    public void OnReplay(csTextFile src) {
        bDirty = true;
        aspReplay = src;
    }

    /// <summary>
    /// Sets both seats to REPLAY and copies seat ids from args 1 and 2, then reads per-player
    /// scenes and the board text; the level changes to STANDBY only when scene 3 is found.
    /// </summary>
    private void Replay() {
        csBoard.p1 = new player();
        csBoard.p2 = new player();
        csBoard.p1.RID = aspReplay.getIntArg(1);
        csBoard.p2.RID = aspReplay.getIntArg(2);
        csBoard.player1 = csBoard.PLAYER_TYPE.REPLAY;
        csBoard.player2 = csBoard.PLAYER_TYPE.REPLAY;
        if (aspReplay.readScene(2)) {
            // Every scene after scene 2 names one player by arg 0 and sets its RP, name, LOC and
            // image.
            while (aspReplay.readNextScene()) {
                player p = csBoard.GetPlayer(aspReplay.getIntArg(0));
                p.RP = aspReplay.getIntArg(1);
                p.Name = aspReplay.readNextLine();
                p.LOC = aspReplay.readNextLine();
                p.imgURL = aspReplay.readNextLine();
            }
        }
        if (aspReplay.readScene(3)) {
            // The whole scene 3 text plus its args 0 and 1 become the board backup that the
            // STANDBY level receives.
            csBoard.recovery = new BoardBackup(
                aspReplay.readWholeSceneText(),
                aspReplay.getIntArg(0), 
                aspReplay.getIntArg(1)
            );
            csGame.CallLevel((int)csGame.Level.STANDBY, false);
        }
    }

    public override void OnClick(csButton button) {
        OnClick(button.buttonID, button);
    }

    /// <summary>
    /// Button ids: -1 previous page, -2 next page, -3 replay the focused row, 1 MyRecords tab, 2
    /// Favorites tab, 999 return; any case that does not act plays "warn" and returns false.
    /// </summary>
    public override bool OnClick(int idButton, object param) {
        // Storing the focused id first lets -3 replay it, since DoReplay reads idLastReplayed.
        if (csRecord.Focused) idLastReplayed = csRecord.Focused.idRecord;

        switch (idButton) {
            case -1:
                if ((csGame.theGame != null) && (nPage > 1)) {
                    idLastReplayed = -1;
                    csGame.theGame.ShowWait(true);
                    // Paging passes 2 as the fourth argument instead of the RF computed in setNID.
                    csGame.theGame.RequestRecordList((int)Type, nPage - 1, NID, 2, OnAddRecord);
                    return true;
                }
                break;
            case -2:
                if ((csGame.theGame != null) && (nPage < nTotalPage)) {
                    idLastReplayed = -1;
                    csGame.theGame.ShowWait(true);
                    csGame.theGame.RequestRecordList((int)Type, nPage + 1, NID, 2, OnAddRecord);
                    return true;
                }
                break;
            case -3:
                if((csGame.theGame != null) && (csRecord.Focused != null)) {
                    CheckAndReplay(csRecord.Focused.idRecord);
                    return true;
                }
                break;
            case 1:
                csGame.theGame.ShowWait(true);
                // Tab buttons request page 0 of the chosen list type.
                csGame.theGame.RequestRecordList((int)ListType.MyRecords, 0, NID, 2, OnAddRecord);
                return true;
            case 2:
                csGame.theGame.ShowWait(true);
                csGame.theGame.RequestRecordList((int)ListType.Favorites, 0, NID, 2, OnAddRecord);
                return true;
            case 999:
                csGame.ReturnLevel();
                return true;
        }

        csSimpleSpotSound.Create("warn");
        return false;
    }

    /// <summary>
    /// Replay runs at once with the ADS_FREE property, or when viewing one's own records with
    /// nUsedTurn at most 10; otherwise a dialog opens, the reward-video one if a video is
    /// available, else the buy-replay one, with the REPLAY item's nToken in its text. The id
    /// argument is not passed on: DoReplay requests idLastReplayed, so callers set that first.
    /// </summary>
    private void CheckAndReplay(int id) {
        if(csGame.bProperty[(int)csGame.Property.ADS_FREE] || (csGame.my.RID == NID && csGame.nUsedTurn <= 10)) {
            csGame.theGame.ShowWait(true);
            DoReplay();
        }
        else {
            csGame.theGame.CreateDialog(
                csGame.theGame.IsRewardVideoAvailable(false)
                    ? csGame.DLG_TYPE.DLG_FAVORITE_10WINS
                    : csGame.DLG_TYPE.DLG_FAVORITE_BUY_REPLAY,
                string.Format(csText.get(csText.Type.IAP_REPLAY_END), csGame.iteminfos[(int)csGame.IAP_ID.REPLAY].nToken)
            ).nParam = (int)csGame.IAP_ID.REPLAY;
        }
    }

    public void DoReplay() {
        csGame.theGame.RequestReplay(idLastReplayed, OnReplay);
    }

    /// <summary>
    /// Turns the typed text into NID, then asks for list type 0, page 0 with 0 as the fourth
    /// argument, starting from an empty player.
    /// </summary>
    private void OnNewID() {
        strChat.Trim();
        // An empty entry, or one that is no number an int holds, lists player 0.
        if (strChat == null || strChat.Length == 0)
            NID = 0;
        else
            NID = System.Int32.TryParse(strChat, out int id) ? id : 0;
        NPlayer = new player();
        csGame.theGame.RequestRecordList(0, 0, NID, 0, OnAddRecord);
        csGame.theGame.ShowWait(true);
        // Dropping the keyboard stops OnGUI from handling its finished state again.
        keyboard = null;
    }

    private string strChat = string.Empty;
    private TouchScreenKeyboard keyboard;

    /// <summary>
    /// Draws an id entry button over the title area, only when the own RID is 100 or less; tapping
    /// it opens a number pad, and closing the pad loads that id's records.
    /// </summary>
    void OnGUI() {
        if (csGame.my.RID > 100) return;
        SetGUIMatrix();
        Rect rc = new Rect();

        // Maps the title area's world bounds to screen points, then through the inverse GUI matrix
        // into GUI coordinates.
        Matrix4x4 matrixG2L = GUI.matrix.inverse;
        Vector3 a = matrixG2L.MultiplyPoint(Camera.main.WorldToScreenPoint(tTitleArea.renderer.bounds.min));
        Vector3 b = matrixG2L.MultiplyPoint(Camera.main.WorldToScreenPoint(tTitleArea.renderer.bounds.max));
        rc.width = b.x - a.x;
        rc.height = b.y - a.y;
        rc.x = a.x;
        // Flips y, since screen points count up from the bottom and GUI rects count down from the
        // top.
        rc.y = csMobileHelper.DefaultScreenHeight - a.y - rc.height;

        if (GUI.Button(rc, strChat)) {
            keyboard = TouchScreenKeyboard.Open(strChat, TouchScreenKeyboardType.NumberPad);
        }
        if (keyboard != null) {
            // Text is trimmed and capped at 64 UTF-8 bytes while typing.
            if (keyboard.active)
                strChat = makeShort(keyboard.text.Trim(), 64);
            else {
                // Cancelling empties the text, so OnNewID lists player 0.
                if (keyboard.wasCanceled) {
                    strChat = string.Empty;
                    OnNewID();
                }
                else if (keyboard.done) {
                    OnNewID();
                }
            }
        }
    }

    /// <summary>
    /// Drops characters from the end until the UTF-8 form fits nBytes; e.g. 30 three-byte
    /// characters (90 bytes) with nBytes 64 keep 21 characters (63 bytes). An empty string skips
    /// the loop and comes back as is.
    /// </summary>
    private string makeShort(string raw, int nBytes) {
        char[] chars = raw.ToCharArray();
        for (int nLength = chars.Length; nLength > 0; nLength--) {
            if (Encoding.UTF8.GetBytes(chars, 0, nLength).Length <= nBytes)
                return new string(chars, 0, nLength);
        }
        return raw;
    }
}
