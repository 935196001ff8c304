// Stand-in of Unity's engine API: application and levels, time, input, keyboard, PlayerPrefs, resources, WWW, screen, GUI, logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese = 6, English = 10, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// Always LinuxPlayer here, whatever the machine; Unity reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// Always English here; Unity reports the language set in the operating system.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static int targetFrameRate = -1;
		public static void LoadLevel(int index) => Scene.Load(index);
		public static void LoadLevel(string name) => Scene.Load(Scene.levels.FindIndex(l => l.Key == name));
		/// <summary>
		/// Only records the URL for the host to read; Unity hands it to the system's browser or
		/// handler.
		/// </summary>
		public static void OpenURL(string url) { lock (EngineHost.OpenedURLs) EngineHost.OpenedURLs.Add(url); }
		/// <summary>
		/// Saves the prefs and raises a flag for the host, and the process keeps running; a built
		/// Unity player shuts down instead.
		/// </summary>
		public static void Quit() { PlayerPrefs.Save(); EngineHost.QuitRequested = true; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	// Set by the host per frame (EngineHost.Touch, Drag, Key): one touch that is also the left mouse button.
	public static class Input
	{
		internal static Queue<Touch> queue = new Queue<Touch>();
		internal static Queue<KeyCode> keys = new Queue<KeyCode>();
		static Touch[] now = new Touch[0];
		static KeyCode key;
		static Vector3 mouse;

		internal static void BeginFrame()
		{
			// At most one touch a frame, taken from the host's queue; Unity's touches can hold
			// several fingers at once.
			now = queue.Count > 0 ? new[] { queue.Dequeue() } : new Touch[0];
			if (now.Length > 0) mouse = now[0].position;
			key = keys.Count > 0 ? keys.Dequeue() : KeyCode.None;
		}
		public static Touch[] touches => (Touch[])now.Clone();
		public static Vector3 mousePosition => mouse;
		static bool Phase(TouchPhase p) => now.Length > 0 && now[0].phase == p;
		/// <summary>
		/// Only button 0 can ever be down here; Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && Phase(TouchPhase.Began);
		public static bool GetMouseButtonUp(int button) => button == 0 && (Phase(TouchPhase.Ended) || Phase(TouchPhase.Canceled));
		public static bool anyKeyDown => key != KeyCode.None || GetMouseButtonDown(0);
		public static bool GetKeyDown(KeyCode k) => key == k;
		/// <summary>
		/// Only Fire1 answers here; any other name gives false, even one set up in Unity's input
		/// settings.
		/// </summary>
		public static bool GetButtonDown(string name) => name == "Fire1" && GetMouseButtonDown(0);
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The host types into the open keyboard (EngineHost.TypeKeyboard / CancelKeyboard): the text shows for one frame, then it is done.
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard open;
		bool _active = true, finishing;
		public string text;
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }
		public bool active { get => _active; set { _active = value; if (!value && open == this) open = null; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			if (open != null) open.active = false;
			return open = new TouchScreenKeyboard { text = text ?? "" };
		}
		internal void Finish(string typed, bool cancel)
		{
			if (typed != null) text = typed;
			wasCanceled = cancel;
			finishing = true;
		}
		internal static void EndFrame()
		{
			if (open != null && open.finishing) { open.done = !open.wasCanceled; open.active = false; }
		}
	}

	// Kept in the file EngineHost.SetPrefsFile names, one "type<TAB>key<TAB>value" line each, written by Save (and Application.Quit).
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		internal static string file;
		static readonly object gate = new object();

		internal static void Load(string path)
		{
			lock (gate)
			{
				file = path;
				values.Clear();
				if (path == null || !File.Exists(path)) return;
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string k = Unescape(p[1]), v = Unescape(p[2]);
					values[k] = p[0] == "i" ? int.Parse(v) : (object)v;
				}
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
				else b.Append(s[i]);
			return b.ToString();
		}
		static void Set(string key, object v) { lock (gate) values[key] = v; }
		static T Get<T>(string key, T def) { lock (gate) return values.TryGetValue(key, out object v) && v is T t ? t : def; }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void Save()
		{
			lock (gate)
			{
				if (file == null) return;
				StringBuilder b = new StringBuilder();
				foreach (KeyValuePair<string, object> kv in values)
					b.Append(kv.Value is int ? "i" : "s").Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.ToString())).Append('\n');
				File.WriteAllText(file, b.ToString(), new UTF8Encoding(false));
			}
		}
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static Dictionary<string, Object> blanks = new Dictionary<string, Object>();

		// What the host registered for the path; otherwise null untyped (as for a missing asset), or a blank of the asked type.
		public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
		public static T Load<T>(string path) where T : Object
		{
			if (Load(path) is T t) return t;
			// Blanks are cached under the type name and path, so repeated typed loads of one
			// missing path return the same object, where Unity returns null.
			string key = typeof(T).Name + ":" + path;
			if (blanks.TryGetValue(key, out Object o)) return (T)o;
			o = typeof(T) == typeof(AudioClip) ? AudioClip.Create(path, 44100, 1, 44100, false, false) : typeof(T).IsAssignableFrom(typeof(Texture2D)) ? new Texture2D(4, 4) : (Object)Activator.CreateInstance(typeof(T), true);
			o.name = Path.GetFileName(path);
			blanks[key] = o;
			return (T)o;
		}
	}

	// A real HTTP GET done in the background; a coroutine that yields it waits until it is done.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		volatile bool done;
		string err;
		byte[] data;
		Texture2D tex;

		public WWW(string url)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage r = await http.GetAsync(url))
					{
						data = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e) { err = e.GetBaseException().Message; }
				done = true;
			});
		}
		public bool isDone => done;
		public string error => done ? err : null;
		public string text => done && data != null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
		/// <summary>
		/// Always a blank 4x4 texture, whatever was downloaded; Unity decodes the fetched image
		/// data into it.
		/// </summary>
		public Texture2D texture => tex ?? (tex = new Texture2D(4, 4));
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 800;
		public static int height { get; internal set; } = 480;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Desktop";
		// Differs for each PlayerPrefs file, so two hosts on one machine are two devices.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string key = Path.GetFullPath(PlayerPrefs.file ?? "default");
				using (var md5 = System.Security.Cryptography.MD5.Create())
					return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "").ToLowerInvariant();
			}
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();
		// Exceptions from scripts always go to stderr, as Unity's console shows them.
		public static void LogException(Exception e) { lock (gate) Console.Error.WriteLine("[engine] " + e); }
	}

	public class ScriptableObject : Object { }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public TextAnchor alignment;
	}

	public class GUISkin : ScriptableObject
	{
		Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		public GUIStyle GetStyle(string name) => styles.TryGetValue(name, out GUIStyle s) ? s : styles[name] = new GUIStyle();
	}

	// Draws nothing; a button answers true when a touch of this frame lands in its rectangle under GUI.matrix.
	public static class GUI
	{
		static GUISkin _skin, standard = new GUISkin();
		public static GUISkin skin { get => _skin ?? standard; set => _skin = value; }
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white, contentColor = Color.white;

		internal static void BeginFrame() { matrix = Matrix4x4.identity; color = contentColor = Color.white; }
		static bool Pressed(Rect r)
		{
			if (!Input.GetMouseButtonDown(0)) return false;
			Vector3 p = Input.mousePosition;
			return r.Contains(matrix.inverse.MultiplyPoint(new Vector3(p.x, Screen.height - p.y, 0)));
		}
		public static bool Button(Rect r, string text) => Pressed(r);
		public static void DrawTexture(Rect r, Texture image) { }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			Vector3 p = pivot;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
