/*
 * Shows a chat log panel for the two board players: incoming text arrives through
 * csGame.cbOnTextMessage and is stored as csMsg entries. The entries are shown one at a time, with
 * Back and Forward paging through them. A Do press opens the touch keyboard, and a second Do sends
 * the typed text over the network and echoes it into the local log. The panel slides between its
 * start position and a lowered one by the static bMaximized flag, which Start and OnDestroy reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using byteArray = System.Byte[];

/// <summary>
/// One log entry: the sending player and the decoded text.
/// </summary>
public class csMsg
{
    public player   p;
    public string   strMessage;

    public csMsg(player p, string Msg)
    {
        this.p = p;
        strMessage = Msg;
    }
}

public class csMsgLogDialog : csMobileHelper
{
    
    protected static string strDialogPrefab = "UI/pfMCDialog_MsgLog";
    private TouchScreenKeyboard keyboard;
    public GUISkin skin;
    public static csMsgLogDialog theLog;

    public static csMsgLogDialog Create()
    {
        GameObject go = (GameObject)Instantiate(Resources.Load(strDialogPrefab), new Vector3(1000, 0, -2), Quaternion.identity);
        return go.GetComponent<csMsgLogDialog>();
    }

    public csMsText msTitle;
    public csMsText msMsg;
    public csMsText msFrom;
    public Transform inputBox;
    public Transform tIcon;

    public csSimpleColorLerp[] incomming;
    public csSimpleMotion buttonMotion;

    private string strChat = string.Empty;
    private bool    bTyping;
    private int     nIndex;

    public List<csMsg> msgs = new List<csMsg>();
    private bool bDirty = true;
    public static bool bMaximized;
    private Vector3 downPosition;
    private Vector3 orgPosition=Vector3.zero;
    private Transform root;

	/// <summary>
	/// Registers this dialog as the text-message callback and starts with an empty log; OnDestroy
	/// removes the callback.
	/// </summary>
	public override void Start () 
    {
        bMaximized = false;
        theLog = this;
        msgs.Clear();
        csGame.cbOnTextMessage = OnTextIncomming;
 	}

    public void OnDestroy()
    {
        bMaximized = false;
        csGame.cbOnTextMessage = null;
    }

    private void LateUpdate()
    {
        // A zero orgPosition means the rest position hasn't been captured yet; the lowered
        // position is 7.2 units below it, scaled by the y scale.
        if(orgPosition==Vector3.zero)
        {
            orgPosition = transform.position;
            downPosition = transform.position + Vector3.down * 7.2f * transform.localScale.y;
        }
        // Moves a fraction of the remaining distance each frame, about five times the frame time,
        // so the slide eases out.
        transform.position = Vector3.Lerp(transform.position, bMaximized ? orgPosition : downPosition, Time.deltaTime * 5f);
    }
	
	public override void Update () 
    {
        if(bDirty)
        {
            bDirty = false;
            // The title shows the current position and count, for example 2 of 5; with no messages
            // it shows 0 of 0.
            msTitle.UpdateText(string.Format(csText.get(csText.Type.INFO_INCOMMING_MSG), msgs.Count>0? nIndex+1:0, msgs.Count));
            if (nIndex < msgs.Count)
            {
                loadMsg(msgs[nIndex]);
            }
        }

        // Viewing the newest message while maximized stops the incoming flash and the button
        // motion.
        if( nIndex == msgs.Count-1 && bMaximized)
        {
            foreach (csSimpleColorLerp l in incomming) l.tAutoFlash = 0f;
            buttonMotion.bOn = false;
        }
	}

    private void loadMsg(csMsg msg)
    {
        if (msg == null) return;

        tIcon.gameObject.SetActive(true);
        msFrom.gameObject.SetActive(true);
        msMsg.gameObject.SetActive(true);

        msFrom.UpdateText(makeShort(msg.p.Name,16));
        msMsg.UpdateText(msg.strMessage);

        tIcon.renderer.material.mainTexture = null;
		if( msg.p.image != null) tIcon.renderer.material.mainTexture = msg.p.image;
    }

    public void OnTextIncomming(int rid, byte[] raw)
    {
        player who=null;
        // Messages from a RID that matches neither board player are dropped; if both match, p2
        // wins.
        if (csBoard.p1 != null && csBoard.p1.RID == rid) who = csBoard.p1;
        if (csBoard.p2 != null && csBoard.p2.RID == rid) who = csBoard.p2;

        if( who != null)
        {
            // Only messages from someone else flash the panel and play a sound; the player's own
            // messages are logged silently.
            if(rid!=csGame.my.RID)
            {
                foreach (csSimpleColorLerp l in incomming) l.tAutoFlash = 1f;
                buttonMotion.bOn = true;
                csSimpleSpotSound.Create("incomming");
            }
            msgs.Add( new csMsg(who, System.Text.Encoding.UTF8.GetString(raw).ToString()));
            nIndex = msgs.Count - 1;
            bDirty = true;
        }
    }

    void OnGUI()
    {
        if (!bTyping) return;

        SetGUIMatrix();
        GUI.skin = skin;

        Vector3 p0 = new Vector3();                                             //a point at the left-bottom of frame
        Vector3 p1 = new Vector3();                                             //a point at the right-bottom of frame
        GUIStyle styleText = GUI.skin.GetStyle("TextField");
        Rect rectInput = new Rect();
        
        // Input box bounds go from world to screen space and then through the inverse GUI matrix;
        // y is flipped because screen space counts up from the bottom while GUI space counts down
        // from the top, and 10 units of margin are left at each side.
        p0 = GUI.matrix.inverse.MultiplyPoint(Camera.main.WorldToScreenPoint(inputBox.renderer.bounds.min)); //a point at the left-bottom of frame
        p1 = GUI.matrix.inverse.MultiplyPoint(Camera.main.WorldToScreenPoint(inputBox.renderer.bounds.max));
        rectInput.width = p1.x - p0.x - 20;
        rectInput.height = p1.y - p0.y;
        rectInput.x = p0.x+10;
        rectInput.y = DefaultScreenHeight - p0.y - rectInput.height;
        styleText.alignment = TextAnchor.MiddleLeft;

        if (keyboard != null)
        {
            // The keyboard text is trimmed and kept within 64 UTF-8 bytes; a cancel clears it
            // first, so the Do that follows sends nothing and just ends typing.
            strChat = makeShort(keyboard.text.Trim(),64);
            if (keyboard.wasCanceled)
            {
                strChat = string.Empty;
                OnClick((int)ButtonIDs.Do,null);
            }
            else if (keyboard.done)
            {
                OnClick((int)ButtonIDs.Do, null);
            }
        }
    }

    /// <summary>
    /// Returns the longest prefix of raw whose UTF-8 form fits in nBytes, cutting no emoji in two;
    /// for example, "héllo" with a limit of 3 gives "hé", which takes 3 bytes.
    /// </summary>
    private string makeShort(string raw, int nBytes)
    {
        char[] chars = raw.ToCharArray();

        // Tries prefixes from the full length downward; an empty string skips the loop and comes
        // back as is.
        for (int i = chars.Length; i > 0; --i)
        {
            byte[] a = Encoding.UTF8.GetBytes(chars, 0, i);
            if (a.Length <= nBytes && !char.IsHighSurrogate(chars[i - 1]))
            {
                return new string(chars, 0, i);
            }
        }
        return raw;
    }

    public enum ButtonIDs { Min, Back, Forward, Do };

    public void CloseKeyboard()
    {
        if (keyboard != null && keyboard.active)
        {
            keyboard.active = false;
            keyboard = null;
        }
        strChat = string.Empty;
    }

    private void DoAction()
    {
        // Do alternates: the first press opens the keyboard, the next sends any text and ends
        // typing.
        if (bTyping)
        {
            strChat.Trim();
            if (strChat.Length > 0)
            {
                byteArray raw = System.Text.Encoding.UTF8.GetBytes(strChat.ToCharArray());
                csGame.net.Talk(0, csGame.my.RID, csNetwork.ContentsType.Text, raw,false);
                // The sent text goes through OnTextIncomming too, so it shows in the local log,
                // provided the local RID matches a board player.
                OnTextIncomming(csGame.my.RID, raw);
            }
            bTyping = false;
        }
        else
        {
            bTyping = true;
            strChat = string.Empty;
            keyboard = TouchScreenKeyboard.Open(strChat, TouchScreenKeyboardType.Default, false, false, false);
        }
    }

    public override void OnClick(csButton button)
    {
        // The result picks the sound: a refused press, such as paging past either end, plays
        // ButtonFail.
        csSimpleSpotSound.Create(OnClick((int)button.buttonID, 0) ? "Button" : "ButtonFail");
    }

    public override bool OnClick(int idButton, object param)
    {
        switch (idButton)
        {
            case (int)ButtonIDs.Min:
                bMaximized = !bMaximized;
                break;
            case (int)ButtonIDs.Back:
                if (nIndex > 0)
                {
                    --nIndex;
                    bDirty = true;
                }
                else return false;
                break;
            case (int)ButtonIDs.Forward:
                if (nIndex < msgs.Count - 1)
                {
                    ++nIndex;
                    bDirty = true;
                }
                else return false;
                break;
            case (int)ButtonIDs.Do:
                DoAction();
                break;
        }
        return true;
    }
}
