/*
 * Listener for Google Play Games real-time rooms that pairs this player with one opponent and
 * trades player ids. CreateWithInvitationScreen and AcceptFromInbox leave any connected room, and
 * all three static entry points make a fresh sInstance and pass it to the platform as listener.
 * The platform then reports setup progress, connection and messages here, and on success or on the
 * first opponent id csGame.MainJob is emptied and a MULTIPLAYER_HANDSHAKE job queued. CleanUp and
 * OnLeftRoom set sInstance to null, so Instance may return null.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

public class csRealTimeManager : RealTimeMultiplayerListener {
    public float mRoomSetupProgress;
    public int ridMatchOpponent;
    public bool bInvitation;
    public string myParticipantId = string.Empty;
    public string strWaitingFor = string.Empty;
    public string strAcceptingInvitationID = string.Empty;

    private static csRealTimeManager sInstance = new csRealTimeManager();

    public static csRealTimeManager Instance {
        get {
            return sInstance;
        }
    }


    public static void CreateWithInvitationScreen() {
        if (PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        sInstance = new csRealTimeManager();
        // Asks for exactly one opponent (minimum and maximum 1) with variant 0.
        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, sInstance);
    }

    public static void AcceptFromInbox() {
        if (PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        sInstance = new csRealTimeManager();
        // Marks this player as the one accepting, which suppresses the accepted message in
        // OnRoomConnected.
        sInstance.bInvitation = true;
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(sInstance);
    }

    public static void AcceptInvitation(string invitationId) {
        sInstance = new csRealTimeManager();
        sInstance.bInvitation = true;
        sInstance.strAcceptingInvitationID = invitationId;
        PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, sInstance);
    }
    
    public void CleanUp() {
        mRoomSetupProgress = 0;
        ridMatchOpponent = 0;
        if (PlayGamesPlatform.Instance.IsAuthenticated() &&  PlayGamesPlatform.Instance.RealTime.IsRoomConnected()) {
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }
        sInstance = null;
    }

    // When the RealTimeMultiplayerActivity has succeeded, we're able to get all the information
    // about the room and participants.
    public void OnRoomConnected(bool success) {
        // Drops queued jobs and resets the job block so the handshake or clear job runs next.
        csGame.MainJob.Clear();
        csGame.tmJobBlock = 0;
        if(success) {
            myParticipantId = PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
            if(!bInvitation) 
                csGame.ShortMsgQue.Enqueue(new csAlarmMessage(
                    csText.get(csText.Type.GP_MATCH_ACCEPTED),
                    csGame.theGame.sndAccepted
                ));
            csGame.MainJob.Enqueue(csGame.JOB.MULTIPLAYER_HANDSHAKE);
        }
        else {
            csGame.MainJob.Enqueue(csGame.JOB.CLEAR);
            // The declined message shows only if setup progress was reported, that is, after the
            // wait dialog opened.
            if (mRoomSetupProgress != 0)
                csGame.ShortMsgQue.Enqueue(new csAlarmMessage(
                    csText.get(csText.Type.GP_MATCH_DECLINED),
                    csGame.theGame.sndDeclined
                ));
            mRoomSetupProgress = 0;
            ridMatchOpponent = 0;
        }
    }

    public void OnLeftRoom() {
        if (sInstance == this)
            sInstance = null;
    }

    public void OnPeersConnected(string[] peers) {
    }

    public void OnPeersDisconnected(string[] peers) {

    }

    public void OnParticipantLeft(Participant participant) {

    }

    public void OnRoomSetupProgress(float percent) {
        // A stored value of 0 means no progress yet, so only the first report opens the wait
        // dialog, on the UI thread.
        if(mRoomSetupProgress == 0) {
            csGame.theGame.RunOnUIThread(() => {
                csGame.theGame.CreateDialog(csGame.DLG_TYPE.DLG_WAIT4RESPONSE);
            });
        }

        mRoomSetupProgress = percent;
    }

    private Participant GetParticipant(string participantId) {
        return PlayGamesPlatform.Instance.RealTime.GetParticipant(participantId);
    }

    public void SendGameData(string peer = null) {
        // The payload is the 4 bytes BitConverter gives for csGame.my.RID, sent unreliably to one
        // peer or to all.
        byte[] data = System.BitConverter.GetBytes(csGame.my.RID);

        if (peer == null)
            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, data);
        else
            PlayGamesPlatform.Instance.RealTime.SendMessage(false, peer, data);
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data) {
        // Ignores the own echo and every id after the first; the first 4 bytes are read back as
        // the opponent id and restart the handshake job.
        if(senderId != myParticipantId && ridMatchOpponent == 0) {
            ridMatchOpponent = System.BitConverter.ToInt32(data, 0);
            csGame.MainJob.Clear();
            csGame.tmJobBlock = 0;
            csGame.MainJob.Enqueue(csGame.JOB.MULTIPLAYER_HANDSHAKE);
        }
    }
}
