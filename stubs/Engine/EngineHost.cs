// Stand-in of Unity's engine API: the host's side, doing what Unity's player and its scene files would do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Registers a level's builder; the level's index is the order of registration. Application.LoadLevel(0) loads the first.
		public static void RegisterLevel(string name, Action build) => Scene.levels.Add(new KeyValuePair<string, Action>(name, build));

		// Runs one frame: Start of new objects, FixedUpdate, Update, coroutines, LateUpdate, animations and sounds, OnGUI, end-of-frame destruction and level load; then Time advances by deltaTime.
		public static void Frame(float deltaTime) => Scene.Frame(deltaTime);

		// Touches a screen point (pixels from the bottom left): a Began touch with mouse button 0 down next frame, Ended with the button up the frame after.
		public static void Touch(Vector2 screenPos) => Drag(screenPos, screenPos, 0);

		// Drags between screen points one frame at a time: Began at from, steps Moved touches, then Ended at to.
		public static void Drag(Vector2 from, Vector2 to, int steps)
		{
			Vector2 last = from;
			Input.queue.Enqueue(new UnityEngine.Touch { position = from, phase = TouchPhase.Began });
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
				Input.queue.Enqueue(new UnityEngine.Touch { position = p, deltaPosition = p - last, phase = TouchPhase.Moved });
				last = p;
			}
			Input.queue.Enqueue(new UnityEngine.Touch { position = to, deltaPosition = to - last, phase = TouchPhase.Ended });
		}

		// Presses a key for the next frame (Input.anyKeyDown, Input.GetKeyDown).
		public static void AnyKey(KeyCode key = KeyCode.Space) => Input.keys.Enqueue(key);

		// The open on-screen keyboard, or null.
		public static TouchScreenKeyboard Keyboard => TouchScreenKeyboard.open;

		// Types text into the open keyboard: the text shows for the next frame, then the keyboard is done. False when none is open.
		public static bool TypeKeyboard(string text) { TouchScreenKeyboard.open?.Finish(text, false); return TouchScreenKeyboard.open != null; }

		// Cancels the open keyboard (it closes at the end of the next frame). False when none is open.
		public static bool CancelKeyboard() { TouchScreenKeyboard.open?.Finish(null, true); return TouchScreenKeyboard.open != null; }

		// Names the PlayerPrefs file and loads what it holds.
		public static void SetPrefsFile(string path) => PlayerPrefs.Load(path);

		// Makes Resources.Load(path) answer this asset.
		public static void RegisterResource(string path, Object asset) => Resources.assets[path] = asset;

		// Makes an asset GameObject (a prefab): not in the level, no Awake/Start/Update until Instantiate copies it in. Parent children to it before adding their scripts.
		public static GameObject NewAsset(string name) => new GameObject(name, true);

		// Adds a named clip of some length to an Animation (the first becomes its clip); when it finishes playing, endFunction is sent to the object's scripts.
		public static AnimationState AddClip(Animation animation, string name, float length, string endFunction = null)
		{
			AnimationClip clip = new AnimationClip { name = name, length = length, endFunction = endFunction };
			AnimationState s = new AnimationState { name = name, clip = clip };
			animation.states.Add(s);
			if (animation.clip == null) animation.clip = clip;
			return s;
		}

		// URLs given to Application.OpenURL, in order.
		public static readonly List<string> OpenedURLs = new List<string>();

		// What audio sources were asked to play, "object: Play clip" or "object: PlayOneShot clip", in order.
		public static readonly List<string> AudioLog = new List<string>();

		// Live level objects, active or not, in creation order.
		public static GameObject[] AllObjects() => Scene.Live().ToArray();

		// Achievements reported through Social by a signed-in user, "id progress", in order.
		public static readonly List<string> ReportedAchievements = new List<string>();

		// Sends OnApplicationPause(paused) to every script in the level.
		public static void Pause(bool paused) => Scene.Pause(paused);

		// Set when the game calls Application.Quit.
		public static bool QuitRequested;
	}
}
