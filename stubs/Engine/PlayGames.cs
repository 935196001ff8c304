// Stand-in of Google Play Games: sign-in, one real-time room and the invitations received, in process. The other
// phone's part (an invitation arrives, the invited one joins or the room fails, its bytes come into the room) is
// played by the host through PlayGamesPlatform's static methods. Callbacks come at once, on the calling thread.
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersConnected(string[] participantIds);
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
		void OnParticipantLeft(Participant participant);
	}

	public class Participant
	{
		public string ParticipantId { get; internal set; }
	}

	public class Invitation
	{
		public string InvitationId { get; internal set; }
		internal Participant inviter;
	}

	public class RealTimeMultiplayerClient
	{
		internal RealTimeMultiplayerListener listener;		// the open room's, or null
		internal Participant other;
		internal bool connected;
		internal readonly List<Invitation> inbox = new List<Invitation>();
		internal readonly List<byte[]> sent = new List<byte[]>();

		public bool IsRoomConnected() => connected;
		public Participant GetSelf() => new Participant { ParticipantId = "p0" };
		public Participant GetParticipant(string participantId) =>
			participantId == "p0" ? GetSelf() : other != null && other.ParticipantId == participantId ? other : null;

		// The invitation screen: a room opens and waits for the invited player.
		public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			Open(listener, new Participant { ParticipantId = "p1" });
			listener.OnRoomSetupProgress(20);
		}

		// The inbox: the user takes the earliest invitation still there; with none the room fails.
		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			if (inbox.Count > 0) AcceptInvitation(inbox[0].InvitationId, listener);
			else listener.OnRoomConnected(false);
		}

		// Joins the inviter's room, which connects at once; an unknown invitation fails.
		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			Invitation inv = inbox.Find(i => i.InvitationId == invitationId);
			if (inv == null) { listener.OnRoomConnected(false); return; }
			inbox.Remove(inv);
			Open(listener, inv.inviter);
			Connect();
		}

		public void LeaveRoom()
		{
			RealTimeMultiplayerListener l = listener;
			listener = null;
			other = null;
			connected = false;
			l?.OnLeftRoom();
		}

		public void SendMessageToAll(bool reliable, byte[] data) { if (connected) SendMessage(reliable, other.ParticipantId, data); }
		public void SendMessage(bool reliable, string participantId, byte[] data) { if (connected && participantId == other.ParticipantId) sent.Add(data); }

		void Open(RealTimeMultiplayerListener l, Participant p)
		{
			LeaveRoom();
			listener = l;
			other = p;
		}

		internal void Connect()
		{
			connected = true;
			listener.OnPeersConnected(new[] { other.ParticipantId });
			listener.OnRoomConnected(true);
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public RealTimeMultiplayerClient RealTime { get; } = new RealTimeMultiplayerClient();
		InvitationReceivedDelegate onInvitation;
		int nInvitations;

		public bool IsAuthenticated() => Social.localUser.authenticated;
		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) => onInvitation = deleg;

		// Signing out leaves the open room.
		public void SignOut()
		{
			RealTime.LeaveRoom();
			Social.localUser.authenticated = false;
		}

		// The host's side: the other phone.

		// An invitation arrives; accepted: the user accepted it outside the game. Returns its id.
		public static string ReceiveInvitation(bool accepted)
		{
			int n = ++Instance.nInvitations;
			Invitation inv = new Invitation { InvitationId = "inv" + n, inviter = new Participant { ParticipantId = "p" + (n + 1) } };
			Instance.RealTime.inbox.Add(inv);
			Instance.onInvitation?.Invoke(inv, accepted);
			return inv.InvitationId;
		}

		// The invited player joins the waiting room, which connects. False when no room waits.
		public static bool OpponentJoins()
		{
			RealTimeMultiplayerClient rt = Instance.RealTime;
			if (rt.listener == null || rt.connected) return false;
			rt.Connect();
			return true;
		}

		// The waiting room fails before connecting (declined). False when no room waits.
		public static bool RoomFails()
		{
			RealTimeMultiplayerClient rt = Instance.RealTime;
			RealTimeMultiplayerListener l = rt.listener;
			if (l == null || rt.connected) return false;
			rt.listener = null;
			rt.other = null;
			l.OnRoomConnected(false);
			return true;
		}

		// The other phone sends data into the connected room. False when none is connected.
		public static bool ReceiveMessage(byte[] data)
		{
			RealTimeMultiplayerClient rt = Instance.RealTime;
			if (!rt.connected) return false;
			rt.listener.OnRealTimeMessageReceived(true, rt.other.ParticipantId, data);
			return true;
		}

		// "none", "waiting" or "connected".
		public static string RoomState => Instance.RealTime.connected ? "connected" : Instance.RealTime.listener != null ? "waiting" : "none";

		// What the game sent into rooms, in order.
		public static List<byte[]> Sent => Instance.RealTime.sent;
	}
}
