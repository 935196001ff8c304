// Stand-in of Unity's engine API: the scene and its lifecycle (Awake, Start, Update, coroutines, destruction, levels).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator it; public object wait; public float since; public int frame; public Coroutine handle; }

		internal static List<GameObject> all = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		internal static List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		internal static bool building, inFrame;
		internal static int pendingLevel = -1;
		internal static event Action perFrame;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Live level objects (not assets, not destroyed), in creation order; remade after any change, so safe to iterate.
		internal static int version;
		static int seenVersion = -1;
		static List<GameObject> live;
		static List<Camera> cameras;
		internal static List<GameObject> Live()
		{
			if (seenVersion != version)
			{
				live = all.FindAll(g => g.InLevel);
				cameras = new List<Camera>();
				foreach (GameObject g in live) foreach (Component c in g.comps) if (c is Camera k) cameras.Add(k);
				seenVersion = version;
			}
			return live;
		}
		internal static List<Camera> Cameras() { Live(); return cameras; }

		internal static MethodInfo Method(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
			return methods[key] = m;
		}

		// Calls a message method on a behaviour if it has one; an exception is reported as Unity logs it, and the frame goes on.
		internal static object Call(MonoBehaviour b, string name, object[] args = null)
		{
			MethodInfo m = Method(b.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return null;
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		internal static void Send(GameObject go, string name, object[] args)
		{
			foreach (Component c in go.comps.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Call(b, name, args);
		}

		// Awake for the behaviours of an active level object and its children (deferred while a level is being built).
		internal static void AwakeTree(GameObject go)
		{
			if (building || !go.InLevel || !go.activeInHierarchy) return;
			foreach (Component c in go.comps.ToArray())
				if (c is MonoBehaviour b && !b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
			foreach (Transform t in go.transform.children.ToArray()) AwakeTree(t.gameObject);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			// A Destroy with no delay outside a frame removes the object at once, unlike Unity,
			// which always waits for the end of the current frame.
			if (delay <= 0 && !inFrame) DestroyNow(obj);
			else doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (Component c in go.comps.ToArray()) Kill(c);
				go.transform.Detach();
				go.destroyed = true;
				all.Remove(go);
				version++;
			}
			else if (obj is Component c && !(c is Transform))
			{
				Kill(c);
				c.gameObject.comps.Remove(c);
				version++;
			}
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
			c.destroyed = true;
		}

		// Instantiate: copies a GameObject hierarchy with its components; references inside the copy point at the copied parts.
		internal static Object Clone(Object original, Vector3? pos, Quaternion rot)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> scripts = new List<Component>();
			GameObject copy = Copy(src, map, scripts);
			copy.name = src.name + "(Clone)";
			copy.transform.position = pos ?? src.transform.position;
			copy.transform.rotation = pos.HasValue ? rot : src.transform.rotation;
			foreach (Component c in scripts)
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly) f.SetValue(c, Remap(f.GetValue(c), map));
			AwakeTree(copy);
			return map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<Component> scripts)
		{
			GameObject go = new GameObject(src.name) { layer = src.layer, tag = src.tag, self = src.self };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			foreach (Component c in src.comps)
			{
				if (c is Transform) continue;
				Component k = c.CloneTo(go);
				go.comps.Add(k);
				map[c] = k;
				if (k is MonoBehaviour) scripts.Add(k);
			}
			foreach (Transform t in src.transform.children)
			{
				GameObject child = Copy(t.gameObject, map, scripts);
				child.transform.Attach(go.transform);
			}
			return go;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : v;
			if (v is Array a && !a.GetType().GetElementType().IsValueType && a.GetType().GetElementType() != typeof(string))
			{
				Array r = (Array)a.Clone();
				for (int i = 0; i < r.Length; i++) r.SetValue(Remap(r.GetValue(i), map), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) r.Add(Remap(e, map));
				return r;
			}
			return v;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator it)
		{
			Routine r = new Routine { owner = owner, it = it, handle = new Coroutine() };
			if (Step(r)) routines.Add(r);
			return r.handle;
		}

		// Runs a coroutine to its next yield; false when it has finished.
		static bool Step(Routine r)
		{
			bool more = false;
			try { more = r.it.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); }
			if (!more) { r.handle.done = true; return false; }
			r.wait = r.it.Current;
			r.since = Time.time;
			r.frame = Time.frameCount;
			return true;
		}

		static bool Ready(Routine r)
		{
			if (Time.frameCount <= r.frame) return false;
			if (r.wait is WaitForSeconds w) return Time.time >= r.since + w.seconds;
			if (r.wait is WWW www) return www.isDone;
			if (r.wait is Coroutine c) return c.done;
			return true;
		}

		static IEnumerable<MonoBehaviour> Behaviours(bool started)
		{
			foreach (GameObject go in Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.comps.ToArray())
						if (c is MonoBehaviour b && b.enabled && b.awoken && !b.destroyed && b.started == started) yield return b;
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in Behaviours(true)) if (!b.destroyed) Call(b, message);
		}

		internal static void Frame(float dt)
		{
			inFrame = true;
			Time.deltaTime = dt;
			Input.BeginFrame();
			for (List<MonoBehaviour> fresh; (fresh = new List<MonoBehaviour>(Behaviours(false))).Count > 0;)
				foreach (MonoBehaviour b in fresh)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator e) StartRoutine(b, e);
				}
			// FixedUpdate runs exactly once per frame in this stub, whatever dt is; Unity runs it
			// on a fixed timestep, zero or several times a frame.
			Each("FixedUpdate");
			Each("Update");
			foreach (Routine r in routines.ToArray())
				if (!r.owner) routines.Remove(r);
				else if (Ready(r) && !Step(r)) routines.Remove(r);
			Each("LateUpdate");
			foreach (GameObject go in Live())
				if (go.activeInHierarchy)
				{
					go.animation?.Advance(Time.deltaTime);
					go.audio?.Advance(Time.deltaTime);
				}
			GUI.BeginFrame();
			// OnGUI is called once per frame in this stub; Unity calls it several times a frame,
			// once per GUI event.
			Each("OnGUI");
			TouchScreenKeyboard.EndFrame();
			perFrame?.Invoke();
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
				if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
			if (all.RemoveAll(g => g.destroyed || g.transform.root.gameObject.asset) > 0) version++;
			inFrame = false;
			if (pendingLevel >= 0) { int l = pendingLevel; pendingLevel = -1; Load(l); }
			Time.time += dt;
			Time.realtimeSinceStartup += dt;
			Time.frameCount++;
		}

		internal static void Load(int index)
		{
			if (inFrame) { pendingLevel = index; return; }
			foreach (GameObject go in Live())
				if (!go.transform.root.gameObject.keep) DestroyNow(go);
			doomed.RemoveAll(d => !d.Key);
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			building = true;
			try { levels[index].Value(); }
			finally { building = false; }
			foreach (GameObject go in Live()) if (go.transform.parent == null) AwakeTree(go);
		}

		internal static void Pause(bool paused)
		{
			foreach (GameObject go in Live())
				foreach (Component c in go.comps.ToArray())
					if (c is MonoBehaviour b && b.awoken) Call(b, "OnApplicationPause", new object[] { paused });
		}
	}
}
