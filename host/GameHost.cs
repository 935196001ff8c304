/*
 * Runs the game without a screen through text commands. Start prepares prefs and, once per
 * process, the assets and levels, then loads level 0. Run splits a command line and turns it into
 * frames, touches, keys, keyboard text or Google Play room events through EngineHost and
 * PlayGamesPlatform; each input command then runs INPUT_FRAMES frames so the game reacts before
 * the reply. Show builds a report of what is on screen, and the nAudio and nURL counters mark how
 * much of the shared audio and URL logs has been printed, so each show lists only new entries.
 * Each reply begins with "ok" or "error".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Host
{
	// Does Unity's part: loads the levels, runs frames, turns commands into screen touches, keys and
	// keyboard text, and prints what the screen shows. One game a process (the engine stand-in is static).
	public class GameHost
	{
		/// <summary>
		/// One frame is a thirtieth of a second; the wait command converts seconds into frames with
		/// this value.
		/// </summary>
		public const float FRAME = 1f / 30;
		const int INPUT_FRAMES = 3;		// a touch: Began, Ended, then the frame that acts on it
		/// <summary>
		/// Static so a second GameHost in the same process does not register the assets and levels
		/// again.
		/// </summary>
		static bool registered;
		/// <summary>
		/// Read positions in EngineHost.AudioLog and OpenedURLs; Start sets them to the current
		/// counts so a new game does not report entries from an earlier one.
		/// </summary>
		int nAudio, nURL;
		/// <summary>
		/// Ensures the "game quit" line is added to only one reply.
		/// </summary>
		bool bQuitShown;

		public bool Quit { get; private set; }
		public string Level => Application.loadedLevelName;
		/// <summary>
		/// Unity's object-to-bool test makes a destroyed board read as null here.
		/// </summary>
		public csBoard Board => csBoard.theBoard ? csBoard.theBoard : null;
		public GameObject[] Objects => EngineHost.AllObjects();

		public void Start(string server, string prefsFile)
		{
			// The prefs file is set before anything reads or writes PlayerPrefs; ServerURL is
			// written only when a server is given.
			EngineHost.SetPrefsFile(prefsFile);
			if (server != null)
				PlayerPrefs.SetString("ServerURL", server);
			if (!registered) {
				registered = true;
				Assets.Load();
				Levels.Register();
			}
			// Both logs are read under the same locks that Show takes.
			lock (EngineHost.AudioLog) nAudio = EngineHost.AudioLog.Count;
			lock (EngineHost.OpenedURLs) nURL = EngineHost.OpenedURLs.Count;
			Application.LoadLevel(0);
		}

		// The active object of that name (the last made when several are), or null.
		public GameObject Find(string name)
		{
			// The loop keeps overwriting found, so the last matching object in AllObjects order
			// wins.
			GameObject found = null;
			foreach (GameObject go in EngineHost.AllObjects())
				if (go.name == name && go.activeInHierarchy) found = go;
			return found;
		}

		// Runs frames at FRAME each, spreading realSeconds of real time over them for threads and the network.
		public void Frames(int n, float realSeconds = 0)
		{
			Stopwatch sw = Stopwatch.StartNew();
			for (int i = 0; i < n; i++) {
				EngineHost.Frame(FRAME);
				// Target real time after frame i+1, minus the time already spent. For example,
				// with n 30 and realSeconds 1, frame 10 aims for 333 ms. A slow run never sleeps,
				// and realSeconds 0 never sleeps at all.
				int due = (int)(realSeconds * 1000 * (i + 1) / n - sw.ElapsedMilliseconds);
				if (due > 0)
					Thread.Sleep(due);
			}
		}

		public string Run(string commandLine)
		{
			string line = commandLine.Trim();
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string r;
			try {
				switch (cmd) {
				case "wait":
					// "wait 2.5" runs Round(2.5 × 30) = 75 frames over 2.5 real seconds. "wait 0"
					// still runs 1 frame, and "wait 10" runs 300 frames but spreads them over only
					// 5 real seconds.
					float s = float.Parse(arg, CultureInfo.InvariantCulture);
					Frames(Math.Max(1, (int)Math.Round(s / FRAME)), Math.Min(s, 5f));
					r = "ok wait " + arg;
					break;
				case "click":
					// A trailing number is taken as an index only after a name: "click Start 2"
					// clicks index 2 of "Start", while "click 3" looks for a button named "3". A
					// failed TryParse sets index to 0, which is why the else branch resets it.
					int index = -1;
					if (a.Length > 1 && int.TryParse(a[a.Length - 1], out index))
						arg = arg.Substring(0, arg.LastIndexOf(' ')).Trim();
					else
						index = -1;
					r = Click(arg, index);
					break;
				case "tap":
					// A non-number throws FormatException and a missing argument throws
					// IndexOutOfRangeException; the catch below turns both into "bad arguments".
					r = Tap(int.Parse(a[0]), int.Parse(a[1]));
					break;
				case "touch":
					float x = float.Parse(a[0], CultureInfo.InvariantCulture), y = float.Parse(a[1], CultureInfo.InvariantCulture);
					// The y coordinate is counted from the top and flipped to Unity's bottom-up
					// screen: with a height of 480, "touch 100 50" touches (100, 430).
					r = TouchAt(new Vector2(x, Screen.height - y), "ok touch " + arg);
					break;
				case "type":
					r = EngineHost.TypeKeyboard(arg) ? AfterInput("ok type " + arg) : "error type: no keyboard is open";
					break;
				case "cancel":
					r = EngineHost.CancelKeyboard() ? AfterInput("ok cancel") : "error cancel: no keyboard is open";
					break;
				case "key":
					EngineHost.AnyKey();
					r = AfterInput("ok key");
					break;
				case "show":
					r = Show() + "ok show";
					break;
				case "invited":		// the other phone's part in a Google Play room: invites, accepts, declines, sends its RID
					// Only an empty argument or "accepted" is allowed; TrimEnd removes the
					// trailing space the reply would have when the argument is empty.
					r = arg == "" || arg == "accepted" ? AfterInput(("ok invited " + GooglePlayGames.PlayGamesPlatform.ReceiveInvitation(arg != "") + " " + arg).TrimEnd())
						: "error invited: bad arguments";
					break;
				case "accepted":
					r = GooglePlayGames.PlayGamesPlatform.OpponentJoins() ? AfterInput("ok accepted") : "error accepted: no room waits";
					break;
				case "declined":
					r = GooglePlayGames.PlayGamesPlatform.RoomFails() ? AfterInput("ok declined") : "error declined: no room waits";
					break;
				case "peer":
					// The number is sent as the 4 bytes BitConverter gives on this machine.
					r = GooglePlayGames.PlayGamesPlatform.ReceiveMessage(BitConverter.GetBytes(int.Parse(arg))) ? AfterInput("ok peer " + arg) : "error peer: no room is connected";
					break;
				case "room":
					r = "room: " + GooglePlayGames.PlayGamesPlatform.RoomState + "\n";
					// Four-byte messages are printed as ints, to match what peer sends; any other
					// length is printed as base64.
					foreach (byte[] m in GooglePlayGames.PlayGamesPlatform.Sent)
						r += "room sent: " + (m.Length == 4 ? BitConverter.ToInt32(m, 0).ToString() : Convert.ToBase64String(m)) + "\n";
					r += "ok room";
					break;
				case "quit":
					Quit = true;
					r = "ok quit";
					break;
				default:
					r = "error unknown command: " + line;
					break;
				}
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				r = "error " + cmd + ": bad arguments";
			}
			// Checked after every command, so the first reply after the game asks to quit carries
			// the note.
			if (EngineHost.QuitRequested && !bQuitShown) {
				bQuitShown = true;
				r += "\ngame quit";
			}
			return r;
		}

		string AfterInput(string ok)
		{
			Frames(INPUT_FRAMES);
			return ok;
		}

		string TouchAt(Vector2 screen, string ok)
		{
			EngineHost.Touch(screen);
			return AfterInput(ok);
		}

		// Presses a button where it shows: the centre of its collider through the camera it raycasts with.
		string Click(string name, int index)
		{
			// Candidates need the exact name, an active hierarchy, a csSimpleButton and a
			// BoxCollider, and are kept in AllObjects order. An index of -1 picks the last one,
			// which matches Find.
			List<csSimpleButton> found = new List<csSimpleButton>();
			foreach (GameObject go in EngineHost.AllObjects()) {
				csSimpleButton b = go.GetComponent<csSimpleButton>();
				if (go.name == name && go.activeInHierarchy && b && go.GetComponent<BoxCollider>())
					found.Add(b);
			}
			if (found.Count == 0)
				return "error click " + name + ": no such button on screen";
			if (index >= found.Count)
				return "error click " + name + ": only " + found.Count + " on screen";
			csSimpleButton btn = found[index < 0 ? found.Count - 1 : index];
			Camera cam = CameraOf(btn);
			// The collider's world centre is projected into screen pixels through the camera the
			// button uses.
			Vector3 s = cam.WorldToScreenPoint(btn.GetComponent<BoxCollider>().bounds.center);
			string ok = "ok click " + name + (index >= 0 ? " " + index : "");
			RaycastHit hit;
			// If another collider is hit first, the reply notes it, but the touch still goes to
			// that point.
			if (Physics.Raycast(cam.ScreenPointToRay(s), out hit) && hit.collider != btn.collider)
				ok += " (under " + hit.collider.name + ")";
			return TouchAt(new Vector2(s.x, s.y), ok);
		}

		// The camera csSimpleButton.FindProperCamera picks: layer 8 the main camera, else named cameras.
		static Camera CameraOf(csSimpleButton b)
		{
			// An explicit myCam wins. Otherwise layer 0 takes a camera named "Camera:UnitFollow",
			// and layers 10 and 31 take their named camera only when its root is the button's
			// parent. Every other case falls back to the main camera, and among several matches
			// the last one wins.
			if (b.myCam)
				return b.myCam;
			Camera cam = Camera.main;
			int layer = b.gameObject.layer;
			if (layer == 8)
				return cam;
			foreach (Camera c in Camera.allCameras) {
				if (layer == 0 && c.name == "Camera:UnitFollow")
					cam = c;
				if ((layer == 10 && c.name == "Camera:Document" || layer == 31 && c.name == "Camera:Overlay")
					&& c.transform.root == b.transform.parent)
					cam = c;
			}
			return cam;
		}

		// Touches a cell where it shows: its point on the board's collider as csBoard.GetOrigins and
		// OnTouchBoard place cells (row along x, column along z, from the box's low corner), through the view camera.
		string Tap(int row, int col)
		{
			// Tap requires both a live board and its rule, because CellOnScreen reads MAXROW and
			// MAXCOL.
			csBoard b = Board;
			if (b == null || b.rule == null)
				return "error tap: no board on screen";
			return TouchAt(CellOnScreen(b, row, col), "ok tap " + row + " " + col);
		}

		/// <summary>
		/// For example, with the Ingame collider's size of 7 centred on the origin and a MAXROW of
		/// 7, row 3 maps to local x -3.5 + 7 × 3 / 7 = -0.5. The point sits on the collider's top
		/// face and is projected through the board's view camera.
		/// </summary>
		public static Vector2 CellOnScreen(csBoard b, int row, int col)
		{
			BoxCollider box = b.GetComponent<BoxCollider>();
			Vector3 min = box.center - box.size / 2;
			Vector3 local = new Vector3(min.x + box.size.x * row / b.rule.MAXROW, box.center.y + box.size.y / 2,
				min.z + box.size.z * col / b.rule.MAXCOL);
			Vector3 s = b.viewCamera.camera.WorldToScreenPoint(b.transform.TransformPoint(local));
			return new Vector2(s.x, s.y);
		}

		static void Line(StringBuilder o, string key, string value)
		{
			// Carriage returns are dropped and newlines escaped, so each entry stays on one output
			// line.
			o.Append(key).Append(": ").Append(value.Replace("\r", "").Replace("\n", "\\n")).Append('\n');
		}

		/// <summary>
		/// Starts at go itself and walks up through its parents; with exact set, a subclass of T
		/// does not count.
		/// </summary>
		static bool Under<T>(GameObject go, bool exact = false) where T : Component
		{
			for (Transform t = go.transform; t != null; t = t.parent) {
				T c = t.GetComponent<T>();
				if (c && (!exact || c.GetType() == typeof(T)))
					return true;
			}
			return false;
		}

		// What the screen shows: level, texts, buttons, dialogs, alarms, the board, the keyboard, and the
		// sounds played and URLs opened since the last show.
		public string Show()
		{
			StringBuilder o = new StringBuilder();
			Line(o, "level", Application.loadedLevelName);
			List<string> buttons = new List<string>();
			foreach (GameObject go in EngineHost.AllObjects()) {
				if (!go.activeInHierarchy)
					continue;
				// Listed buttons need any Collider, while Click needs a BoxCollider.
				if (go.GetComponent<csSimpleButton>() && go.GetComponent<Collider>())
					buttons.Add(go.name);
				csDialog dlg = go.GetComponent<csDialog>();
				// Only a plain csDialog, not a subclass, is reported as a dialog, with its Message
				// text and its DlgButton children.
				if (dlg && dlg.GetType() == typeof(csDialog)) {
					Transform msg = go.transform.Find("Message");
					Line(o, "dialog", msg && msg.GetComponent<TextMesh>() ? msg.GetComponent<TextMesh>().text : "");
					for (int i = 0; i < go.transform.childCount; i++) {
						Transform c = go.transform.GetChild(i);
						if (c.name.StartsWith("DlgButton") && c.GetComponent<TextMesh>())
							Line(o, "dialog button " + c.name, c.GetComponent<TextMesh>().text);
					}
				}
				csSimpleText alarm = go.GetComponent<csSimpleText>();
				if (alarm && alarm.txt)
					Line(o, "alarm", alarm.txt.strText ?? "");
				// Texts under a plain csDialog or a csSimpleText were already reported above, so
				// they are skipped here.
				if (Under<csDialog>(go, true) || Under<csSimpleText>(go))
					continue;
				TextMesh tm = go.GetComponent<TextMesh>();
				if (tm && !string.IsNullOrEmpty(tm.text))
					Line(o, "text " + go.name, tm.text);
				SysFontText sft = go.GetComponent<SysFontText>();
				Transform p = go.transform.parent;
				if (sft && !string.IsNullOrEmpty(sft.Text))
					Line(o, "text " + (p && p.GetComponent<csMsText>() ? p.name : go.name), sft.Text);
			}
			Line(o, "buttons", string.Join(" ", buttons));
			csBoard b = Board;
			if (b != null && b.rule != null) {
				// Rows and columns run from 0 through MAXROW and MAXCOL inclusive. A negative cell
				// prints '.', UT_WHITE prints 'W', and any other value prints 'B'.
				Line(o, "turn", b.rule.nTurn.ToString());
				for (int r = 0; r <= b.rule.MAXROW; r++) {
					StringBuilder row = new StringBuilder();
					for (int c = 0; c <= b.rule.MAXCOL; c++) {
						int v = b.rule.get(r, c);
						row.Append(v < 0 ? '.' : v == csRuleO.UT_WHITE ? 'W' : 'B');
					}
					Line(o, "board " + r, row.ToString());
				}
			}
			if (EngineHost.Keyboard != null)
				Line(o, "keyboard", EngineHost.Keyboard.text ?? "");
			lock (EngineHost.AudioLog) {
				// nAudio advances past skipped entries as well as printed ones, so neither kind is
				// read again.
				for (; nAudio < EngineHost.AudioLog.Count; nAudio++)
					if (!EngineHost.AudioLog[nAudio].EndsWith(" (none)"))		// a source with no clip plays nothing
						Line(o, "sound", EngineHost.AudioLog[nAudio]);
			}
			lock (EngineHost.OpenedURLs) {
				for (; nURL < EngineHost.OpenedURLs.Count; nURL++)
					Line(o, "url", EngineHost.OpenedURLs[nURL]);
			}
			return o.ToString();
		}
	}
}
