// Stand-in for the game's server (the real one cannot be had): the HTTP pages the game asks and the
// real-time port that pairs players and relays their messages. Everything is kept in memory and every
// answer is computed from what the requests sent. Pages, reply scenes and wire format: PAGES.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class Player
	{
		public int Rid, Rp = Server.START_RP, Lc, Victory, Win, Draw, Lose, Purchased, LastRank;
		public string Uuid = "", Name = "Guest", Loc = "";
		public List<int> Favourites = new List<int>();	// records this player replayed, newest first
	}

	public class Game
	{
		public const int NONE = -2, DISCARD = 101;
		public int Rid, P1, P2, Result = NONE, Lt1 = Server.START_LT, Lt2 = Server.START_LT;
		public bool Ended;
		public long Time;
		public List<string> Log = new List<string>();
		public bool Counts { get { return Ended && Result != DISCARD; } }
		public bool Has(int rid) { return P1 == rid || P2 == rid; }
		public int Other(int rid) { return P1 == rid ? P2 : P1; }
	}

	public class Server
	{
		public const int START_RP = 1000, START_LT = 6240, PAGE_ROWS = 10, AI_FIRST = 50, AI_LAST = 99, FIRST_RID = 101;
		public const int STATE_NONE = 0, STATE_PLAYING = 3;
		public const int HELLO = 1, FIND = 2, TALK = 3, CONTENTS = 4, MATCHED = 6, DISCONNECTED = 7;
		public const int CONTENTS_VOICE = 1;

		public int HttpPort { get; private set; }
		public int RtPort { get; private set; }
		public double AiWait = 5;
		public string HouseURL = "", HouseApp = "";

		class Conn
		{
			public TcpClient Client;
			public Stream S;
			public int Rid, Opp, Want;
			public DateTime Since;
		}

		readonly object lk = new object();
		readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
		readonly List<Game> games = new List<Game>();
		readonly Dictionary<int, Conn> conns = new Dictionary<int, Conn>();
		readonly List<Conn> waiting = new List<Conn>();
		readonly List<Conn> all = new List<Conn>();
		readonly TcpListener http, rt;
		int nextRid = FIRST_RID, nextAi;
		Timer tick;

		public Server(int httpPort, int rtPort = 0)
		{
			http = new TcpListener(IPAddress.Loopback, httpPort);
			rt = new TcpListener(IPAddress.Loopback, rtPort);
		}

		public void Start()
		{
			http.Start();
			rt.Start();
			HttpPort = ((IPEndPoint)http.LocalEndpoint).Port;
			RtPort = ((IPEndPoint)rt.LocalEndpoint).Port;
			Spawn(() => Accept(http, ServeHttp));
			Spawn(() => Accept(rt, ServeRt));
			tick = new Timer(_ => PairWithComputer(), null, 100, 100);
		}

		public void Stop()
		{
			if (tick != null)
				tick.Dispose();
			http.Stop();
			rt.Stop();
			lock (lk)
				foreach (Conn c in all.ToList())
					c.Client.Close();
		}

		static void Spawn(ThreadStart f)
		{
			new Thread(f) { IsBackground = true }.Start();
		}

		static void Accept(TcpListener l, Action<TcpClient> serve)
		{
			try {
				while (true) {
					TcpClient c = l.AcceptTcpClient();
					Spawn(() => serve(c));
				}
			} catch (Exception) {
			}
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// ---------------------------------------------------------------- HTTP pages

		void ServeHttp(TcpClient c)
		{
			using (c) {
				try {
					NetworkStream s = c.GetStream();
					StreamReader rd = new StreamReader(s, Encoding.ASCII);
					string[] req = rd.ReadLine().Split(' ');
					while (!string.IsNullOrEmpty(rd.ReadLine()))
						;
					string target = req[1];
					int qi = target.IndexOf('?');
					string page = (qi < 0 ? target : target.Substring(0, qi)).Trim('/');
					string body;
					string status = "200 OK";
					try {
						lock (lk)
							body = Answer(page, ParseQuery(qi < 0 ? "" : target.Substring(qi + 1)));
						if (body == null)
							status = "404 Not Found";
					} catch (Exception) {
						status = "400 Bad Request";
						body = null;
					}
					byte[] b = Encoding.UTF8.GetBytes(body ?? "");
					byte[] h = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " +
						b.Length + "\r\nConnection: close\r\n\r\n");
					s.Write(h, 0, h.Length);
					s.Write(b, 0, b.Length);
				} catch (Exception) {
				}
			}
		}

		static Dictionary<string, string> ParseQuery(string s)
		{
			Dictionary<string, string> q = new Dictionary<string, string>();
			foreach (string kv in s.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int i = kv.IndexOf('=');
				q[Unescape(i < 0 ? kv : kv.Substring(0, i))] = i < 0 ? "" : Unescape(kv.Substring(i + 1));
			}
			return q;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static int Int(Dictionary<string, string> q, string key, int def)
		{
			string v;
			return q.TryGetValue(key, out v) && v.Length > 0 ? int.Parse(v) : def;
		}

		static string Str(Dictionary<string, string> q, string key)
		{
			string v;
			return q.TryGetValue(key, out v) ? v.Replace("\r", " ").Replace("\n", " ").Trim() : "";
		}

		class Reply
		{
			readonly StringBuilder sb = new StringBuilder();

			public Reply Scene(int id, params long[] args)
			{
				sb.Append('#').Append(id);
				foreach (long a in args)
					sb.Append(' ').Append(a);
				sb.Append('\n');
				return this;
			}

			public Reply Line(string s)
			{
				s = (s ?? "").Replace("\r", " ").Replace("\n", " ");
				if (s.StartsWith("#") || s.StartsWith("\\"))
					s = "\\" + s;
				sb.Append(s).Append('\n');
				return this;
			}

			public override string ToString()
			{
				return sb.ToString();
			}
		}

		string Answer(string page, Dictionary<string, string> q)
		{
			Reply r = new Reply();
			Player p = FindPlayer(Int(q, "rid", 0));
			Game g;
			switch (page) {
			case "rt":
				r.Scene(0, RtPort);
				break;
			case "login":
				string uuid = Str(q, "uuid");
				if (uuid.Length == 0)
					throw new FormatException();
				p = players.Values.FirstOrDefault(x => x.Uuid == uuid);
				if (p == null) {
					p = new Player { Rid = nextRid++, Uuid = uuid, Name = NameOf(Str(q, "name")) };
					players[p.Rid] = p;
				}
				if (q.ContainsKey("loc"))
					p.Loc = Str(q, "loc");
				Me(r, p);
				foreach (Player c in players.Values.Where(x => IsHuman(x.Rid) && x.Victory > 0)
						.OrderByDescending(x => x.Victory).ThenByDescending(x => x.Rp).ThenBy(x => x.Rid).Take(3))
					r.Scene(5, c.Rid, c.Rp, c.Lc, c.Victory, c.Win, c.Draw, c.Lose).Line(c.Name).Line(c.Loc);
				r.Scene(6).Line(HouseURL).Line(HouseApp);
				break;
			case "name":
				if (p == null)
					return null;
				p.Name = NameOf(Str(q, "name"));
				Me(r, p);
				break;
			case "ranking":
				r.Scene(11, p == null ? 0 : Rank(p), p == null ? 0 : p.LastRank);
				List<Player> ladder = Ladder();
				int from = Math.Max(0, Int(q, "from", 0)), to = Math.Min(ladder.Count, from + Int(q, "count", 100));
				for (int i = from; i < to; i++) {
					Player l = ladder[i];
					r.Scene(12, i + 1, l.Rp, l.Victory, l.Rid, l.Win, l.Draw, l.Lose, l.LastRank).Line(l.Loc).Line(l.Name);
				}
				break;
			case "records":
				Records(r, Int(q, "type", 0), Int(q, "page", 1), Int(q, "rid", 0), p);
				break;
			case "replay":
				g = GameOf(Int(q, "id", 0));
				if (g == null) {
					r.Scene(0, 0, 0, 0);
					break;
				}
				if (p != null) {
					p.Favourites.Remove(g.Rid);
					p.Favourites.Insert(0, g.Rid);
				}
				r.Scene(0, g.Rid, g.P1, g.P2);
				LogScene(r.Scene(3, g.Lt1, g.Lt2), g);
				r.Scene(2);
				foreach (Player l in new[] { players[g.P1], players[g.P2] })
					r.Scene(4, l.Rid, l.Rp).Line(l.Name).Line(l.Loc);
				break;
			case "match":
				int a = Int(q, "p1", 0), b = Int(q, "p2", 0);
				if (FindPlayer(a) == null || FindPlayer(b) == null || a == b)
					return null;
				g = games.LastOrDefault(x => !x.Ended && x.Has(a) && x.Has(b) && x.Log.Count == 0) ?? NewGame(a, b);
				r.Scene(0, a, b, g.Rid);
				break;
			case "current":
				g = p == null ? null : Current(p.Rid);
				if (g == null) {
					r.Scene(0, 0, STATE_NONE, 0, 0);
					break;
				}
				r.Scene(0, g.Rid, STATE_PLAYING, g.P1, g.P2);
				LogScene(r.Scene(49, g.Rid, g.Log.Count, g.Lt1, g.Lt2), g);
				foreach (Player l in new[] { players[g.P1], players[g.P2] })
					r.Scene(50, l.Rid, l.Rp, l.Lc).Line(l.Name).Line(l.Loc);
				break;
			case "record":
				g = GameOf(Int(q, "gid", 0));
				int side = Int(q, "side", -1), lt = Int(q, "lt", -1);
				string mv = Str(q, "move").TrimEnd('|');
				bool ok = g != null && !g.Ended && side == (g.Log.Count % 2 == 0 ? 1 : 0) && IsMove(mv);
				if (ok) {
					g.Log.Add(mv);
					if (lt >= 0 && side == 1)
						g.Lt1 = lt;
					else if (lt >= 0)
						g.Lt2 = lt;
				}
				r.Scene(0, g == null ? 0 : g.Rid, g == null ? 0 : g.Log.Count, ok ? 1 : 0);
				break;
			case "result":
				g = GameOf(Int(q, "gid", 0));
				int res = Int(q, "r", Game.NONE);
				if (g != null && !g.Ended && (res == 1 || res == -1 || res == 0 || res == Game.DISCARD))
					End(g, res);
				r.Scene(0, g == null ? 0 : g.Rid, g == null ? Game.NONE : g.Result);
				if (p != null)
					Me(r, p);
				break;
			default:
				return null;
			}
			return r.ToString();
		}

		void Records(Reply r, int type, int page, int rid, Player n)
		{
			if (type < 0 || type > 2)
				type = 0;
			if (n != null)
				r.Scene(2, n.Win, n.Draw, n.Lose).Line(n.Name).Line(n.Loc);
			List<Game> list;
			if (type == 1)
				list = n == null ? new List<Game>() : n.Favourites.Select(GameOf).Where(g => g != null && g.Counts).ToList();
			else
				list = games.Where(g => g.Counts && (type == 2 || g.Has(rid))).OrderByDescending(g => g.Time).ThenByDescending(g => g.Rid).ToList();
			int total = Math.Max(1, (list.Count + PAGE_ROWS - 1) / PAGE_ROWS);
			page = Math.Min(Math.Max(page, 1), total);
			r.Scene(1, rid, type, page, total);
			foreach (Game g in list.Skip((page - 1) * PAGE_ROWS).Take(PAGE_ROWS)) {
				int v = g.Has(rid) ? rid : g.P1, opp = g.Other(v);
				int[] vs = new int[3];
				foreach (Game h in games)
					if (h.Counts && h.Has(v) && h.Has(opp))
						vs[1 - ResultFor(h, v)]++;
				Player o = players[opp];
				r.Scene(10, g.Rid, g.Time, v == g.P1 ? 0 : 1, opp, ResultFor(g, v), g.Log.Count(m => !m.StartsWith("-")), vs[0], vs[1], vs[2])
					.Line(o.Name).Line(o.Loc);
			}
		}

		static int ResultFor(Game g, int rid)
		{
			return g.P1 == rid ? g.Result : -g.Result;
		}

		static void LogScene(Reply r, Game g)
		{
			if (g.Log.Count > 0)
				r.Line(string.Join("|", g.Log) + "|");
		}

		static bool IsMove(string mv)
		{
			int n;
			string[] w = mv.Split(',');
			return w.Length == 3 && w.All(x => int.TryParse(x, out n));
		}

		static string NameOf(string s)
		{
			return s.Length == 0 ? "Guest" : s;
		}

		static bool IsHuman(int rid)
		{
			return rid > AI_LAST;
		}

		Player FindPlayer(int rid)
		{
			Player p;
			return players.TryGetValue(rid, out p) ? p : null;
		}

		Game GameOf(int id)
		{
			return id >= 1 && id <= games.Count ? games[id - 1] : null;
		}

		Game Current(int rid)
		{
			return games.LastOrDefault(x => !x.Ended && x.Has(rid));
		}

		List<Player> Ladder()
		{
			return players.Values.Where(x => IsHuman(x.Rid)).OrderByDescending(x => x.Rp).ThenBy(x => x.Rid).ToList();
		}

		int Rank(Player p)
		{
			return Ladder().IndexOf(p) + 1;
		}

		void Me(Reply r, Player p)
		{
			r.Scene(1, p.Rid, p.Rp, p.Lc, p.Victory, p.Win, p.Draw, p.Lose, p.Purchased, Rank(p), p.LastRank)
				.Line(p.Name).Line(p.Loc).Line(p.Uuid);
		}

		Game NewGame(int a, int b)
		{
			foreach (Game o in games)
				if (!o.Ended && (o.Has(a) && IsHuman(a) || o.Has(b) && IsHuman(b)))
					End(o, Game.DISCARD);
			Game g = new Game { Rid = games.Count + 1, P1 = a, P2 = b, Time = Now() };
			games.Add(g);
			return g;
		}

		// r: 1 player 1 won, -1 player 2 won, 0 draw, 101 discard.
		void End(Game g, int r)
		{
			g.Ended = true;
			g.Result = r;
			g.Time = Now();
			if (r == Game.DISCARD)
				return;
			Player a = players[g.P1], b = players[g.P2];
			a.LastRank = Rank(a);
			b.LastRank = Rank(b);
			double expect = 1 / (1 + Math.Pow(10, (b.Rp - a.Rp) / 400.0));
			int d = (int)Math.Round(32 * ((r + 1) / 2.0 - expect));
			a.Rp = Math.Max(0, a.Rp + d);
			b.Rp = Math.Max(0, b.Rp - d);
			Tally(a, r);
			Tally(b, -r);
		}

		// Ladder rounds: LC 0, 1, 2 (the finals); a win moves up a round, a finals win is a victory.
		static void Tally(Player p, int r)
		{
			if (r > 0) {
				p.Win++;
				if (p.Lc == 2) {
					p.Victory++;
					p.Lc = 0;
				} else
					p.Lc++;
			} else if (r < 0) {
				p.Lose++;
				p.Lc = 0;
			} else
				p.Draw++;
		}

		// ---------------------------------------------------------------- real-time port

		void ServeRt(TcpClient c)
		{
			Conn me = new Conn { Client = c, S = c.GetStream() };
			lock (lk)
				all.Add(me);
			try {
				BinaryReader rd = new BinaryReader(me.S);
				while (true) {
					int len = rd.ReadInt32();
					byte[] body = len >= 4 && len <= 1 << 24 ? rd.ReadBytes(len) : null;
					if (body == null || body.Length < len)
						break;
					lock (lk)
						OnFrame(me, new BinaryReader(new MemoryStream(body)));
				}
			} catch (Exception) {
			}
			lock (lk)
				Drop(me);
			c.Close();
		}

		void OnFrame(Conn me, BinaryReader r)
		{
			switch (r.ReadInt32()) {
			case HELLO:
				Bind(me, r.ReadInt32());
				Game g = Current(me.Rid);
				if (g != null)
					me.Opp = g.Other(me.Rid);
				break;
			case FIND:
				Bind(me, r.ReadInt32());
				me.Want = r.ReadInt32();
				me.Opp = 0;
				Seek(me);
				break;
			case TALK:
				int type = r.ReadInt32(), p1 = r.ReadInt32(), p2 = r.ReadInt32(), p3 = r.ReadInt32();
				bool toMe = r.ReadInt32() != 0;
				byte[] data = r.ReadBytes(r.ReadInt32());
				Relay(me, Frame(w => {
					w.Write(TALK); w.Write(type); w.Write(p1); w.Write(p2); w.Write(p3); w.Write(data.Length); w.Write(data);
				}), toMe);
				break;
			case CONTENTS:
				int rid = r.ReadInt32(), ct = r.ReadInt32();
				bool back = r.ReadInt32() != 0;
				byte[] raw = r.ReadBytes(r.ReadInt32());
				Relay(me, Contents(rid, ct, raw), back);
				break;
			}
		}

		static byte[] Frame(Action<BinaryWriter> body)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(0);
			body(w);
			w.Seek(0, SeekOrigin.Begin);
			w.Write((int)ms.Length - 4);
			return ms.ToArray();
		}

		static byte[] Contents(int rid, int ct, byte[] raw)
		{
			return Frame(w => { w.Write(CONTENTS); w.Write(rid); w.Write(ct); w.Write(raw.Length); w.Write(raw); });
		}

		static void Send(Conn c, byte[] f)
		{
			try {
				lock (c)
					c.S.Write(f, 0, f.Length);
			} catch (Exception) {
			}
		}

		void Bind(Conn me, int rid)
		{
			if (me.Rid == rid)
				return;
			Conn old;
			if (conns.TryGetValue(rid, out old) && old != me) {
				waiting.Remove(old);
				old.Client.Close();
			}
			if (me.Rid != 0 && conns.TryGetValue(me.Rid, out old) && old == me)
				conns.Remove(me.Rid);
			me.Rid = rid;
			conns[rid] = me;
		}

		Conn Peer(Conn c)
		{
			Conn o;
			return c.Opp != 0 && conns.TryGetValue(c.Opp, out o) && o.Opp == c.Rid ? o : null;
		}

		void Relay(Conn me, byte[] f, bool toMe)
		{
			Conn o = Peer(me);
			if (o != null)
				Send(o, f);
			if (toMe)
				Send(me, f);
		}

		void Drop(Conn c)
		{
			all.Remove(c);
			waiting.Remove(c);
			Conn x;
			if (c.Rid == 0 || !conns.TryGetValue(c.Rid, out x) || x != c)
				return;
			conns.Remove(c.Rid);
			Conn o = Peer(c);
			if (o != null)
				Send(o, Frame(w => { w.Write(DISCONNECTED); w.Write(c.Rid); }));
		}

		void Seek(Conn me)
		{
			waiting.Remove(me);
			if (FindPlayer(me.Rid) == null)
				return;
			Conn o = waiting.FirstOrDefault(x => x.Rid != me.Rid && x.Want == (me.Want == 0 ? 0 : me.Rid) && (me.Want == 0 || x.Rid == me.Want));
			if (o == null) {
				me.Since = DateTime.UtcNow;
				waiting.Add(me);
				return;
			}
			waiting.Remove(o);
			Game g = NewGame(o.Rid, me.Rid);
			o.Opp = me.Rid;
			me.Opp = o.Rid;
			byte[] f = Matched(g);
			Send(o, f);
			Send(me, f);
		}

		void PairWithComputer()
		{
			lock (lk) {
				foreach (Conn w in waiting.Where(x => x.Want == 0 && (DateTime.UtcNow - x.Since).TotalSeconds >= AiWait).ToList()) {
					waiting.Remove(w);
					int ai = AI_FIRST;
					for (int i = 0; i <= AI_LAST - AI_FIRST; i++) {
						ai = AI_FIRST + nextAi++ % (AI_LAST - AI_FIRST + 1);
						if (Current(ai) == null)
							break;
					}
					if (FindPlayer(ai) == null)
						players[ai] = new Player { Rid = ai, Name = "Computer", Rp = players[w.Rid].Rp };
					Game g = NewGame(w.Rid, ai);
					w.Opp = ai;
					Send(w, Matched(g));
				}
			}
		}

		byte[] Matched(Game g)
		{
			return Frame(w => {
				w.Write(MATCHED);
				w.Write(g.Rid);
				foreach (Player p in new[] { players[g.P1], players[g.P2] }) {
					byte[] name = Encoding.UTF8.GetBytes(p.Name);
					w.Write(p.Rid); w.Write(p.Rp); w.Write(p.Lc); w.Write(name.Length); w.Write(name);
				}
			});
		}

		// Sends a voice message (16-bit little-endian mono PCM, 8000 Hz) to a connected player.
		public bool SendVoice(int rid, byte[] pcm)
		{
			lock (lk) {
				Conn c;
				if (!conns.TryGetValue(rid, out c))
					return false;
				Send(c, Contents(0, CONTENTS_VOICE, pcm));
				return true;
			}
		}
	}
}
