using UnityEngine;

namespace Host
{
	// Small builders for scene objects, as a scene file would hold them; art is a blank placeholder.
	// Children are parented before their scripts are added, so an asset's parts stay out of the level.
	static class Make
	{
		public const int UI = 8, BOARD = 4;

		public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
		{
			GameObject go = new GameObject(name);
			if (parent) {
				go.layer = parent.gameObject.layer;
				go.transform.parent = parent;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
			}
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static GameObject Root(string name, int layer, Vector3 pos)
		{
			GameObject go = new GameObject(name);
			go.layer = layer;
			go.transform.position = pos;
			return go;
		}

		public static GameObject Asset(string name, int layer = 0)
		{
			GameObject go = EngineHost.NewAsset(name);
			go.layer = layer;
			return go;
		}

		public static MeshRenderer Rend(GameObject go, float sx = 1, float sy = 1, float sz = 1)
		{
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			go.transform.localScale = new Vector3(sx, sy, sz);
			return r;
		}

		public static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

		public static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 44100, false, false); }

		// A mesh object that only shows (a flag, a photo, a light): a flat unit box scaled.
		public static Transform Part(string name, Transform parent, float x, float y, float sx = 0.3f, float sy = 0.3f)
		{
			GameObject go = Obj(name, parent, x, y);
			Rend(go, sx, sy, 0.02f);
			return go.transform;
		}

		public static TextMesh TMesh(string name, Transform parent, float x, float y, string text = "", bool renderer = false)
		{
			GameObject go = Obj(name, parent, x, y);
			if (renderer)
				Rend(go, 0.5f, 0.2f, 0.02f);
			TextMesh tm = go.AddComponent<TextMesh>();
			tm.text = text;
			return tm;
		}

		// A csMsText with its SysFontText part, as the text prefab has them.
		public static csMsText MsText(string name, Transform parent, float x, float y, string text = "", csText.Type id = csText.Type.NONE)
		{
			GameObject go = Obj(name, parent, x, y);
			GameObject font = Obj("sft", go.transform);
			SysFontText sft = font.AddComponent<SysFontText>();
			csMsText t = go.AddComponent<csMsText>();
			t.sft = sft;
			t.strText = text;
			t.idText = id;
			return t;
		}

		public static T Button<T>(string name, Transform parent, float x, float y, csMobileHelper handler, int id,
			float w = 1.2f, float h = 0.4f, float z = -0.5f) where T : csSimpleButton
		{
			GameObject go = Obj(name, parent, x, y, z);
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.1f);
			T b = go.AddComponent<T>();
			b.handler = handler;
			b.id = id;
			csButton cb = b as csButton;
			if (cb)
				cb.buttonID = id;
			return b;
		}

		public static csButton Btn(string name, Transform parent, float x, float y, csMobileHelper handler, int id,
			float w = 1.2f, float h = 0.4f)
		{
			return Button<csButton>(name, parent, x, y, handler, id, w, h);
		}

		public static Camera MainCamera()
		{
			GameObject go = Root("Main Camera", 0, new Vector3(1000, 0, -10));
			go.tag = "MainCamera";
			Camera c = go.AddComponent<Camera>();
			c.orthographic = true;
			c.orthographicSize = 2.4f;
			return c;
		}

		// The screen's UI: layer 8, seen by the main camera (800 x 480 pixels = 8 x 4.8 units).
		public static Transform UIRoot()
		{
			return Root("_UI", UI, new Vector3(1000, 0, 0)).transform;
		}
	}
}
