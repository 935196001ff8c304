/*
 * Pairs message text with an AudioClip for csGame.ShortMsgQue alarm entries.
 */
using UnityEngine;

public class csAlarmMessage
{
    public string strMessage;
    public AudioClip clip;

    public csAlarmMessage(string strMessage, AudioClip clip) {
        this.strMessage = strMessage;
        this.clip = clip;
    }
}
