// Stand-in of Google Play Games real-time multiplayer: invitations and two-player rooms shared through files in
// EngineHost.PlayGamesFolder, so hosts on one machine can invite each other. Callbacks come on the main thread, in frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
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
		public string DisplayName { get; internal set; }
		internal static Participant Parse(string line) { string[] p = line.Split('\t'); return new Participant { ParticipantId = p[0], DisplayName = p.Length > 1 ? p[1] : "" }; }
		internal string Line => ParticipantId + "\t" + DisplayName;
	}

	public class Invitation
	{
		public string InvitationId { get; internal set; }
		public Participant Inviter { get; internal set; }
	}

	// Files: inv-ROOM (the inviter, while unanswered), acc-ROOM (the one who accepted), msg-ROOM-PID (lines to PID), left-ROOM-PID.
	public class RealTimeMultiplayerClient
	{
		const double EXPIRY = 60;		// seconds an invitation waits for an answer
		string room;
		bool creator, connected;
		DateTime since;
		long read;
		RealTimeMultiplayerListener listener;
		Participant other;
		readonly HashSet<string> seen = new HashSet<string>();
		readonly List<Action> later = new List<Action>();
		internal InvitationReceivedDelegate onInvitation;
		DateTime nextPoll;

		internal RealTimeMultiplayerClient() { Scene.perFrame += Poll; }

		static string Dir { get { Directory.CreateDirectory(EngineHost.PlayGamesFolder); return EngineHost.PlayGamesFolder; } }
		static string F(string name) => Path.Combine(Dir, name);
		static bool Fresh(string file) => File.Exists(file) && (DateTime.UtcNow - File.GetLastWriteTimeUtc(file)).TotalSeconds < EXPIRY;
		Participant Self => new Participant { ParticipantId = "p" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12), DisplayName = Social.localUser.userName };

		public bool IsRoomConnected() => connected;
		public Participant GetSelf() => Self;
		public Participant GetParticipant(string participantId) => participantId == Self.ParticipantId ? Self : other != null && other.ParticipantId == participantId ? other : null;

		// The "invitation screen" posts an invitation that any other host can accept; unanswered, it lapses after a minute.
		public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			Reset(listener);
			room = Guid.NewGuid().ToString("N").Substring(0, 12);
			creator = true;
			File.WriteAllText(F("inv-" + room), Self.Line + "\t" + variant);
			later.Add(() => listener.OnRoomSetupProgress(20));
		}

		// The inbox: accepts the oldest open invitation from another player; none gives a failed room.
		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			Invitation best = null;
			DateTime bestTime = DateTime.MaxValue;
			foreach (Invitation i in Open())
			{
				DateTime t = File.GetLastWriteTimeUtc(F("inv-" + i.InvitationId));
				if (t < bestTime) { best = i; bestTime = t; }
			}
			if (best != null) AcceptInvitation(best.InvitationId, listener);
			else { Reset(listener); later.Add(() => listener.OnRoomConnected(false)); }
		}

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			Reset(listener);
			string inv = F("inv-" + invitationId);
			bool ok = false;
			try
			{
				if (Fresh(inv))
				{
					other = Participant.Parse(File.ReadAllText(inv));
					using (FileStream s = new FileStream(F("acc-" + invitationId), FileMode.CreateNew)) { byte[] b = Encoding.UTF8.GetBytes(Self.Line); s.Write(b, 0, b.Length); }
					ok = true;
				}
			}
			catch (IOException) { }
			if (ok) { room = invitationId; connected = true; read = 0; }
			later.Add(() => { if (ok) listener.OnPeersConnected(new[] { other.ParticipantId }); listener.OnRoomConnected(ok); });
		}

		public void LeaveRoom()
		{
			if (room == null) return;
			if (creator) File.Delete(F("inv-" + room));
			if (connected) File.WriteAllText(F("left-" + room + "-" + Self.ParticipantId), "");
			RealTimeMultiplayerListener l = listener;
			room = null;
			connected = false;
			listener = null;
			later.Clear();
			l?.OnLeftRoom();
		}

		public void SendMessageToAll(bool reliable, byte[] data) { if (connected) SendMessage(reliable, other.ParticipantId, data); }
		public void SendMessage(bool reliable, string participantId, byte[] data)
		{
			if (connected && other.ParticipantId == participantId)
				File.AppendAllText(F("msg-" + room + "-" + participantId), Self.ParticipantId + "\t" + Convert.ToBase64String(data) + "\n");
		}

		void Reset(RealTimeMultiplayerListener l)
		{
			if (room != null) LeaveRoom();
			listener = l;
			creator = connected = false;
			other = null;
			since = DateTime.UtcNow;
		}

		IEnumerable<Invitation> Open()
		{
			foreach (string f in Directory.GetFiles(Dir, "inv-*"))
			{
				string id = Path.GetFileName(f).Substring(4);
				Participant p;
				try { p = Participant.Parse(File.ReadAllText(f)); } catch (IOException) { continue; }
				if (p.ParticipantId != Self.ParticipantId && Fresh(f) && !File.Exists(F("acc-" + id)))
					yield return new Invitation { InvitationId = id, Inviter = p };
			}
		}

		void Poll()
		{
			foreach (Action a in later.ToArray()) { later.Remove(a); a(); }
			if (DateTime.UtcNow < nextPoll) return;
			nextPoll = DateTime.UtcNow.AddSeconds(0.1);
			if (onInvitation != null)
				foreach (Invitation i in Open())
					if (seen.Add(i.InvitationId)) onInvitation(i, false);
			if (room == null || listener == null) return;
			RealTimeMultiplayerListener l = listener;
			if (creator && !connected)
			{
				string acc = F("acc-" + room);
				if (File.Exists(acc))
				{
					try { other = Participant.Parse(File.ReadAllText(acc)); } catch (IOException) { return; }
					File.Delete(F("inv-" + room));
					connected = true;
					read = 0;
					l.OnPeersConnected(new[] { other.ParticipantId });
					l.OnRoomConnected(true);
				}
				else if ((DateTime.UtcNow - since).TotalSeconds > EXPIRY) { File.Delete(F("inv-" + room)); room = null; l.OnRoomConnected(false); }
				return;
			}
			if (!connected) return;
			string box = F("msg-" + room + "-" + Self.ParticipantId);
			if (File.Exists(box))
				using (FileStream s = new FileStream(box, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				{
					s.Seek(read, SeekOrigin.Begin);
					string text = new StreamReader(s, Encoding.UTF8).ReadToEnd();
					int end = text.LastIndexOf('\n') + 1;
					read += Encoding.UTF8.GetByteCount(text.Substring(0, end));
					foreach (string line in text.Substring(0, end).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] p = line.Split('\t');
						if (listener == l) l.OnRealTimeMessageReceived(true, p[0], Convert.FromBase64String(p[1]));
					}
				}
			if (connected && File.Exists(F("left-" + room + "-" + other.ParticipantId)))
			{
				connected = false;
				l.OnPeersDisconnected(new[] { other.ParticipantId });
				l.OnParticipantLeft(other);
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public RealTimeMultiplayerClient RealTime { get; } = new RealTimeMultiplayerClient();
		public bool IsAuthenticated() => Social.localUser.authenticated;
		// Called on the main thread for each open invitation from another host on this machine, once.
		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) => RealTime.onInvitation = deleg;
	}
}
