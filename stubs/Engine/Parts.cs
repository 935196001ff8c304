// Stand-in of Unity's engine API: cameras, colliders and raycasts, renderers, materials, textures, sound, animation, particles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f;
		public bool orthographic;
		public float aspect => (float)pixelWidth / pixelHeight;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		static IEnumerable<Camera> Active()
		{
			foreach (Camera c in Scene.Cameras())
				if (c.enabled && c.gameObject.activeInHierarchy) yield return c;
		}
		// The enabled camera tagged "MainCamera", else the one named "Main Camera".
		public static Camera main
		{
			get
			{
				Camera named = null;
				foreach (Camera c in Active())
				{
					if (c.gameObject.tag == "MainCamera") return c;
					if (named == null && c.name == "Main Camera") named = c;
				}
				return named;
			}
		}
		public static Camera[] allCameras => new List<Camera>(Active()).ToArray();

		public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1));

		float Half => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		// Screen x, y in pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float nx, ny;
			if (orthographic) { nx = c.x / (orthographicSize * aspect); ny = c.y / orthographicSize; }
			else { nx = c.x / (c.z * Half * aspect); ny = c.y / (c.z * Half); }
			return new Vector3((nx + 1) / 2 * pixelWidth, (ny + 1) / 2 * pixelHeight, c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float nx = s.x / pixelWidth * 2 - 1, ny = s.y / pixelHeight * 2 - 1, z = s.z;
			Vector3 c = orthographic ? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z) : new Vector3(nx * z * Half * aspect, ny * z * Half, z);
			return transform.position + transform.rotation * c;
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 a = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), b = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane + 1));
			return new Ray(a, b - a);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hit = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Hits on the boxes of enabled BoxColliders of active objects in the mask, nearest first; a ray starting inside a box does not hit it.
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Scene.Live())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.comps)
					if (c is BoxCollider box && box.enabled && box.Hit(ray, out RaycastHit h) && h.distance <= distance) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public Bounds bounds => Renderer.WorldBox(transform, center, size);

		internal bool Hit(Ray ray, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Matrix4x4 inv = transform.worldToLocalMatrix;
			Vector3 o = inv.MultiplyPoint3x4(ray.origin) - center, d = inv.MultiplyVector(ray.direction);
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				float h = Math.Abs(size[i]) / 2;
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < -h || o[i] > h) return false; continue; }
				float a = (-h - o[i]) / d[i], b = (h - o[i]) / d[i];
				if (a > b) { float t = a; a = b; b = t; }
				if (a > t0) { t0 = a; axis = i; }
				if (b < t1) t1 = b;
				if (t0 > t1) return false;
			}
			if (t0 < 0) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			hit.point = ray.GetPoint(t0);
			hit.distance = t0;
			hit.normal = transform.TransformDirection(n);
			hit.collider = this;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// No physics runs in this stub: a Rigidbody only holds its constraints, and nothing falls
		/// or moves under forces as it would in Unity.
		/// </summary>
		public RigidbodyConstraints constraints;
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	// A renderer's mesh is a unit cube around the object's origin, so its bounds follow the transform; it starts with a blank material.
	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared = new Material((Shader)null);
		bool own;
		public Material sharedMaterial { get => shared; set { shared = value; own = false; } }
		public Material material
		{
			get { if (!own && shared != null) { shared = new Material(shared); own = true; } return shared; }
			set { shared = value; own = true; }
		}
		public Bounds bounds => WorldBox(transform, Vector3.zero, Vector3.one);

		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}
		internal override Component CloneTo(GameObject go) { Renderer r = (Renderer)base.CloneTo(go); if (own) r.own = false; return r; }
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub; Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader;
		public Vector2 mainTextureOffset;

		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			mainTextureOffset = source.mainTextureOffset;
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string property, Color c) => colors[property] = c;
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.clear;
		public void SetTexture(string property, Texture t) => textures[property] = t;
		public Texture GetTexture(string property) => textures.TryGetValue(property, out Texture t) ? t : null;
		public bool HasProperty(string property) => colors.ContainsKey(property) || textures.ContainsKey(property);
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are ignored in this stub; Unity's texture keeps its size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// No particles exist in this stub: particleCount stays 0 and Play and Stop do nothing,
		/// unlike Unity's emitter.
		/// </summary>
		public int particleCount { get; }
		public void Play() { }
		public void Stop() { }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
		internal float[] data;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0, data = new float[lengthSamples * Math.Max(channels, 1)] };
		}
		public bool SetData(float[] d, int offset) { Array.Copy(d, 0, data, offset, Math.Min(d.Length, data.Length - offset)); return true; }
	}

	// Plays nothing; what it is asked to play goes to EngineHost.AudioLog. A clip plays for its length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float minDistance = 1;
		bool playing;
		public bool isPlaying => playing;
		public float time { get; set; }

		void Log(string what, AudioClip c) { lock (EngineHost.AudioLog) EngineHost.AudioLog.Add(gameObject.name + ": " + what + " " + (c ? c.name : "(none)")); }
		public void Play() { Log("Play", clip); playing = clip; time = 0; }
		public void Stop() { playing = false; time = 0; }
		public void PlayOneShot(AudioClip c) => Log("PlayOneShot", c);

		internal void Advance(float dt)
		{
			if (!playing) return;
			time += dt;
			if (time >= clip.length) { if (loop && clip.length > 0) time %= clip.length; else Stop(); }
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		internal string endFunction;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1, time;
		public bool enabled;
		public WrapMode wrapMode;
		public float length => clip.length;
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	// Holds named states and plays them by time only; a clip that ends sends its end function to its object's scripts.
	public class Animation : Behaviour
	{
		internal List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;

		public AnimationState this[string name] => states.Find(s => s.name == name);
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public bool isPlaying => states.Exists(s => s.enabled);
		public bool IsPlaying(string name) => this[name]?.enabled == true;

		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states) if (o != s) o.enabled = false;
			s.enabled = true;
			return true;
		}
		/// <summary>
		/// Blend only enables the state at once in this stub, with no weights; Unity fades the
		/// state's weight toward a target over time.
		/// </summary>
		public void Blend(string name) { AnimationState s = this[name]; if (s != null) s.enabled = true; }

		internal void Advance(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				bool over = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
				if (!over) continue;
				if (s.wrapMode == WrapMode.Loop) { s.time = s.length > 0 ? ((s.time % s.length) + s.length) % s.length : 0; continue; }
				if (s.wrapMode == WrapMode.ClampForever) { s.time = Mathf.Clamp(s.time, 0, s.length); continue; }
				s.enabled = false;
				s.time = 0;
				if (s.clip.endFunction != null) Scene.Send(gameObject, s.clip.endFunction, null);
			}
		}

		internal override Component CloneTo(GameObject go)
		{
			Animation a = (Animation)base.CloneTo(go);
			a.states = states.ConvertAll(s => s.Copy());
			return a;
		}
	}
}
