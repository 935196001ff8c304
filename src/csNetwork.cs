using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The real-time connection to the game's server: finds a match, passes Talk messages to the opponent
/// and hands what arrives to the main thread. Frames are a 4-byte little-endian length, then the body:
/// the frame kind and its fields (ints little-endian, strings and bytes with a length before them).
/// </summary>
public class csNetwork
{
	public enum ContentsType { Text = 0, Voice };

	public class typeNotify {
		public int	nNotifyType;
		public int	nParam1;
		public int	nParam2;
	}

	enum FRAME { HELLO = 1, FIND, TALK, CONTENTS, MATCHED = 6, DISCONNECTED };

	public delegate void OnMatched(int nGameRID);
	/// <summary>
	/// Called on the main thread when the server has paired this player; ReadInt/ReadString then read
	/// player 1 and player 2 (player.Receive), player 1 moving first.
	/// </summary>
	public OnMatched cbOnMatched;

	public static string ServerURL {
		get { return PlayerPrefs.GetString("ServerURL", "http://server.example"); }
	}

	private TcpClient client;
	private Stream stream;
	private List<byte[]> pending = new List<byte[]>();
	private BinaryReader rdMsg;
	private int nRID;
	private int nSession;

	public bool IsConnected() {
		lock (this)
			return stream != null;
	}

	/// <summary>
	/// Opens the connection on its own thread (the port comes from the page "rt"); anything sent
	/// before it is open goes out once it is. A reconnecting player rejoins its game in progress.
	/// </summary>
	public void Connect(int rid) {
		Close();
		nRID = rid;
		int n;
		lock (this)
			n = nSession;
		BinaryWriter w = Frame(FRAME.HELLO);
		w.Write(rid);
		Send(w);
		Thread th = new Thread(() => Run(n));
		th.IsBackground = true;
		th.Start();
	}

	/// <summary>ridOpponent 0 takes anyone (or the computer after a wait); else only that player.</summary>
	public void FindMatch(int ridOpponent) {
		BinaryWriter w = Frame(FRAME.FIND);
		w.Write(nRID);
		w.Write(ridOpponent);
		Send(w);
	}

	public void Close() {
		lock (this) {
			nSession++;
			pending.Clear();
			if (client != null)
				client.Close();
			client = null;
			stream = null;
		}
	}

	public void Talk(int type, int p1, int p2, int p3) {
		Talk(type, p1, p2, p3, null, false);
	}

	public void Talk(int type, int p1, int p2, int p3, byte[] data, bool bToMe) {
		BinaryWriter w = Frame(FRAME.TALK);
		w.Write(type);
		w.Write(p1);
		w.Write(p2);
		w.Write(p3);
		w.Write(bToMe ? 1 : 0);
		WriteBytes(w, data);
		Send(w);
	}

	public void Talk(int type, int rid, ContentsType contents, byte[] raw, bool bToMe) {
		BinaryWriter w = Frame(FRAME.CONTENTS);
		w.Write(rid);
		w.Write((int)contents);
		w.Write(bToMe ? 1 : 0);
		WriteBytes(w, raw);
		Send(w);
	}

	public int ReadInt() {
		return rdMsg.ReadInt32();
	}

	public string ReadString() {
		return Encoding.UTF8.GetString(rdMsg.ReadBytes(rdMsg.ReadInt32()));
	}

	BinaryWriter Frame(FRAME kind) {
		BinaryWriter w = new BinaryWriter(new MemoryStream());
		w.Write(0);
		w.Write((int)kind);
		return w;
	}

	static void WriteBytes(BinaryWriter w, byte[] data) {
		w.Write(data == null ? 0 : data.Length);
		if (data != null)
			w.Write(data);
	}

	void Send(BinaryWriter w) {
		MemoryStream ms = (MemoryStream)w.BaseStream;
		w.Seek(0, SeekOrigin.Begin);
		w.Write((int)ms.Length - 4);
		byte[] frame = ms.ToArray();
		lock (this) {
			if (stream == null) {
				pending.Add(frame);
				return;
			}
			try {
				stream.Write(frame, 0, frame.Length);
			} catch (Exception) {
			}
		}
	}

	void Run(int nMySession) {
		TcpClient c = null;
		try {
			string url = ServerURL.TrimEnd('/');
			string reply;
			using (HttpClient http = new HttpClient())
				reply = http.GetStringAsync(url + "/rt").Result;
			int port = int.Parse(reply.Split('\n')[0].Trim().Split(' ')[1]);
			c = new TcpClient(new Uri(url).Host, port);
			lock (this) {
				if (nMySession != nSession) {
					c.Close();
					return;
				}
				client = c;
				stream = c.GetStream();
				foreach (byte[] f in pending)
					stream.Write(f, 0, f.Length);
				pending.Clear();
			}
			BinaryReader rd = new BinaryReader(c.GetStream());
			while (true) {
				int len = rd.ReadInt32();
				byte[] body = rd.ReadBytes(len);
				if (body.Length < len)
					break;
				OnFrame(new BinaryReader(new MemoryStream(body)));
			}
		} catch (Exception) {
		}
		lock (this) {
			if (client == c && c != null) {
				client = null;
				stream = null;
			}
		}
		if (c != null)
			c.Close();
	}

	/// <summary>Runs on the receiving thread; the work is passed to the main thread in arrival order.</summary>
	void OnFrame(BinaryReader r) {
		switch ((FRAME)r.ReadInt32()) {
		case FRAME.TALK:
			typeNotify m = new typeNotify();
			m.nNotifyType = r.ReadInt32();
			m.nParam1 = r.ReadInt32();
			m.nParam2 = r.ReadInt32();
			csGame.theGame.RunOnUIThread(() => csGame.netMsgs.Enqueue(m));
			break;
		case FRAME.CONTENTS:
			int rid = r.ReadInt32();
			ContentsType type = (ContentsType)r.ReadInt32();
			byte[] raw = r.ReadBytes(r.ReadInt32());
			csGame.theGame.RunOnUIThread(() => {
				if (type == ContentsType.Voice) {
					VoiceMessage v = new VoiceMessage();
					v.pcm = raw;
					csGame.netVoice.Enqueue(v);
				} else if (csGame.cbOnTextMessage != null)
					csGame.cbOnTextMessage(rid, raw);
			});
			break;
		case FRAME.MATCHED:
			int nGameRID = r.ReadInt32();
			csGame.theGame.RunOnUIThread(() => {
				rdMsg = r;
				if (cbOnMatched != null)
					cbOnMatched(nGameRID);
			});
			break;
		case FRAME.DISCONNECTED:
			int ridLost = r.ReadInt32();
			csGame.theGame.RunOnUIThread(() => csBoard.OnPlayerDisconect(ridLost));
			break;
		}
	}
}
