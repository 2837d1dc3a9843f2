// Stand-in for the Unity engine's services and components (UnityEngine): time, application, screen,
// input fed by the host, camera, physics raycasts, renderers, animator (parameters kept, clip events
// named in data), audio and particles that play nothing, blank assets, player prefs in the save folder,
// debug log, immediate-mode GUI, scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime = 1f / 60f, unscaledDeltaTime = 1f / 60f, fixedDeltaTime = 1f / 60f, timeScale = 1f, time, unscaledTime;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Italian, Japanese, Korean, Spanish }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate;
		/// <summary>The save folder: the setting GAME_SAVE_DIR, else ./save.</summary>
		public static string persistentDataPath
		{
			get
			{
				string lDir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
				Directory.CreateDirectory(lDir);
				return lDir;
			}
		}
		public static void OpenURL(string zUrl) { Debug.Log("OpenURL: " + zUrl); }
		public static void Quit() { Debug.Log("Application.Quit"); Host.QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public enum KeyCode { None, Escape, S, C, H, O, R, Space }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>Input as the host feeds it: the mouse position and button, and keys pressed for one frame.</summary>
	public static class Input
	{
		static Vector3 sMouse;
		static bool sHeld, sWasHeld, sWant;
		static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sNextKeys = new HashSet<KeyCode>();

		public static void SetMouse(Vector3 zPos, bool zbButton) { sMouse = zPos; sWant = zbButton; }
		public static void PressKey(KeyCode zKey) { sNextKeys.Add(zKey); }
		internal static void Reset() { sHeld = sWasHeld = sWant = false; sKeys.Clear(); sNextKeys.Clear(); }
		internal static void BeginFrame()
		{
			sWasHeld = sHeld; sHeld = sWant;
			sKeys.Clear(); sKeys.UnionWith(sNextKeys); sNextKeys.Clear();
		}

		public static Vector3 mousePosition { get { return sMouse; } }
		public static bool GetMouseButton(int zButton) { return zButton == 0 && sHeld; }
		public static bool GetMouseButtonDown(int zButton) { return zButton == 0 && sHeld && !sWasHeld; }
		public static bool GetMouseButtonUp(int zButton) { return zButton == 0 && !sHeld && sWasHeld; }
		public static bool GetKeyDown(KeyCode zKey) { return sKeys.Contains(zKey); }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int zIndex) { return new Touch(); }
	}

	/// <summary>An orthographic camera looking down +z: screen pixels map onto its view of the world.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public static Camera main
		{
			get
			{
				foreach (GameObject o in Host.sObjects.ToArray()) if (o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() != null) return o.GetComponent<Camera>();
				return null;
			}
		}
		float Aspect { get { return (float)Screen.width / Screen.height; } }
		public Vector3 WorldToViewportPoint(Vector3 zPos)
		{
			Vector3 p = transform.InverseTransformPoint(zPos);
			return new Vector3(p.x / (2 * orthographicSize * Aspect) + 0.5f, p.y / (2 * orthographicSize) + 0.5f, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 zPos)
		{
			Vector3 v = WorldToViewportPoint(zPos);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 zPos)
		{
			Vector3 lLocal = new Vector3((zPos.x / Screen.width - 0.5f) * 2 * orthographicSize * Aspect, (zPos.y / Screen.height - 0.5f) * 2 * orthographicSize, 0);
			return new Ray(transform.TransformPoint(lLocal), transform.forward);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		internal virtual bool Hit(Ray zRay, out float zDist) { zDist = 0; return false; }
	}
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override bool Hit(Ray zRay, out float zDist)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			Vector3 o = zRay.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(o, zRay.direction), c = o.sqrMagnitude - r * r, d = b * b - c;
			zDist = -b - (float)Math.Sqrt(Math.Max(d, 0));
			return d >= 0 && -b + Math.Sqrt(d) >= 0;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override bool Hit(Ray zRay, out float zDist)
		{
			Vector3 o = transform.InverseTransformPoint(zRay.origin) - center;
			Vector3 d = transform.InverseTransformPoint(zRay.origin + zRay.direction) - transform.InverseTransformPoint(zRay.origin);
			float lMin = float.NegativeInfinity, lMax = float.PositiveInfinity;
			float[] lo = { o.x, o.y, o.z }, ld = { d.x, d.y, d.z }, lh = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ld[i]) < 1e-8f) { if (Math.Abs(lo[i]) > lh[i]) { zDist = 0; return false; } continue; }
				float t1 = (-lh[i] - lo[i]) / ld[i], t2 = (lh[i] - lo[i]) / ld[i];
				lMin = Math.Max(lMin, Math.Min(t1, t2)); lMax = Math.Min(lMax, Math.Max(t1, t2));
			}
			zDist = lMin;
			return lMax >= lMin && lMax >= 0;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider of an active object along the ray.</summary>
		public static bool Raycast(Ray zRay, out RaycastHit zHit)
		{
			zHit = new RaycastHit();
			float lBest = float.PositiveInfinity;
			foreach (GameObject o in Host.sObjects.ToArray())
			{
				if (!o.activeInHierarchy) continue;
				foreach (Collider c in o.GetComponents<Collider>())
				{
					float d;
					if (c.enabled && c.Hit(zRay, out d) && d < lBest) { lBest = d; zHit = new RaycastHit { collider = c, distance = d, point = zRay.GetPoint(d) }; }
				}
			}
			return zHit.collider != null;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material material;
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class MeshRenderer : Renderer
	{
		public bool receiveShadows;
		public Rendering.ShadowCastingMode shadowCastingMode;
	}
	public class MeshFilter : Component
	{
		Mesh mMesh;
		public Mesh mesh { get { return mMesh ?? (mMesh = new Mesh()); } set { mMesh = value; } }
	}

	/// <summary>Keeps its parameters and plays nothing. A clip's event that moves a job on is named in
	/// data (events: trigger, bool or int parameter (set above 0) or state name → method, "Method:arg" with an argument, "Method@seconds" for a delay; "Entry" for the default
	/// state's clip, played when the object becomes active) and sent when set.</summary>
	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> sNames = new Dictionary<int, string>();
		public Dictionary<string, string> events;
		/// <summary>Whether the panel it moves is on screen, as the host's show reads it: "Appear" and "AppearMid" bring it in,
		/// "Disappear" and "DisappearMid" take it out; data gives a panel that starts out of view false.</summary>
		public bool shown = true;
		readonly Dictionary<int, object> mParams = new Dictionary<int, object>();
		readonly HashSet<int> mPlaying = new HashSet<int>();

		public static int StringToHash(string zName) { int h = StableHash(zName); sNames[h] = zName; return h; }
		static int StableHash(string s) { int h = 17; foreach (char c in s) h = h * 31 + c; return h; }
		public void SetTrigger(int zHash)
		{
			mParams[zHash] = true;
			string lName;
			if (sNames.TryGetValue(zHash, out lName) && (lName == "Appear" || lName == "AppearMid" || lName == "Disappear" || lName == "DisappearMid")) shown = lName.StartsWith("Appear");
			Fire(zHash);
		}
		public void SetTrigger(string zName) { SetTrigger(StringToHash(zName)); }
		public void ResetTrigger(int zHash) { mParams.Remove(zHash); }
		public void SetBool(int zHash, bool zValue) { mParams[zHash] = zValue; if (zValue) Fire(zHash); }
		/// <summary>An int parameter above 0 plays its state's clip, which plays again while the parameter stays above 0.</summary>
		public void SetInteger(int zHash, int zValue)
		{
			mParams[zHash] = zValue;
			string lName;
			if (zValue > 0 && !mPlaying.Contains(zHash) && sNames.TryGetValue(zHash, out lName) && Fire(lName, () => mPlaying.Remove(zHash))) mPlaying.Add(zHash);
		}
		public bool GetBool(int zHash) { object v; return mParams.TryGetValue(zHash, out v) && (bool)v; }
		public void Play(string zState) { Fire(StringToHash(zState)); }
		public void Play(string zState, int zLayer, float zTime) { Play(zState); }

		void Fire(int zHash)
		{
			string lName;
			if (sNames.TryGetValue(zHash, out lName)) Fire(lName);
		}

		/// <summary>The default state's clip plays when the object becomes active: its events are named "Entry".</summary>
		internal bool Fire(string zName, Action zEnd = null)
		{
			string lEvent;
			if (events == null || !events.TryGetValue(zName, out lEvent)) return false;
			string[] lEvents = lEvent.Split(',');
			foreach (string e in lEvents)
			{
				bool lbLast = e == lEvents[lEvents.Length - 1];
				string[] p = e.Trim().Split('@');
				GameObject lObj = gameObject;
				string[] m = p[0].Split(':');
				object lArg = null;
				int i;
				if (m.Length > 1) lArg = int.TryParse(m[1], out i) ? (object)i : m[1];
				Host.After(p.Length > 1 ? float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture) : 0f, () =>
				{
					if (lbLast && zEnd != null) zEnd();
					if (lObj != null && lObj.activeInHierarchy) lObj.SendMessage(m[0], lArg);
				});
			}
			return true;
		}
	}

	public class AudioClip : Object { public float length; }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool mPlaying;
		public bool isPlaying { get { return mPlaying && clip != null && clip.length > 0; } }
		public void Play() { mPlaying = true; }
		public void Stop() { mPlaying = false; }
	}
	public class AudioLowPassFilter : Behaviour { public float cutoffFrequency = 5000f; }

	/// <summary>Blank art: a particle system plays nothing and is never alive.</summary>
	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
		public bool IsAlive() { return false; }
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int w, int h) { width = w; height = h; }
	}
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D zTexture, Rect zRect, Vector2 zPivot) { return new Sprite { texture = zTexture, rect = zRect, name = zTexture == null ? "" : zTexture.name }; }
	}
	public class Material : Object { }
	public class Font : Object { }
	public class TextAsset : Object
	{
		readonly string mText;
		public TextAsset() { mText = string.Empty; }
		public TextAsset(string zText) { mText = zText; }
		public string text { get { return mText; } }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public void MarkDynamic() { }
		public void SetTriangles(int[] zTriangles, int zSubmesh) { triangles = zTriangles; }
		public void RecalculateNormals() { }
	}

	public enum CursorMode { Auto }
	public static class Cursor { public static void SetCursor(Texture2D zTexture, Vector2 zHotspot, CursorMode zMode) { } }

	public static class Debug
	{
		public static void Log(object zMessage) { Write(zMessage == null ? "Null" : zMessage.ToString()); }
		public static void LogWarning(object zMessage) { Write("Warning: " + zMessage); }
		public static void LogError(object zMessage) { Write("Error: " + zMessage); }
		public static void LogException(Exception e) { Host.Exceptions.Add(e); Write("Exception: " + e); }
		static void Write(string zLine)
		{
			Host.Log.Add(zLine);
			if (Host.Log.Count > 20000) Host.Log.RemoveRange(0, 10000);
			if (Host.LogWriter != null) Host.LogWriter.WriteLine(zLine);
		}
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 zFrom, Vector3 zTo) { }
	}

	/// <summary>PlayerPrefs kept in PlayerPrefs.json in the save folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> sPrefs;
		static string PrefsFile { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Prefs
		{
			get
			{
				if (sPrefs == null) sPrefs = File.Exists(PrefsFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PrefsFile)) : new Dictionary<string, string>();
				return sPrefs;
			}
		}
		/// <summary>Forgets what was read, so the next use reads the save folder again (a new run of the player).</summary>
		public static void Reload() { sPrefs = null; }
		static string Get(string zKey) { string v; return Prefs.TryGetValue(zKey, out v) ? v : null; }
		public static string GetString(string zKey) { return Get(zKey) ?? string.Empty; }
		public static int GetInt(string zKey) { int v; return int.TryParse(Get(zKey), out v) ? v : 0; }
		public static float GetFloat(string zKey) { float v; return float.TryParse(Get(zKey), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : 0f; }
		public static void SetString(string zKey, string zValue) { Prefs[zKey] = zValue; Save(); }
		public static void SetInt(string zKey, int zValue) { SetString(zKey, zValue.ToString()); }
		public static void SetFloat(string zKey, float zValue) { SetString(zKey, zValue.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static bool HasKey(string zKey) { return Prefs.ContainsKey(zKey); }
		public static void DeleteKey(string zKey) { Prefs.Remove(zKey); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save() { File.WriteAllText(PrefsFile, JsonSerializer.Serialize(Prefs)); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }
	public class GUIStyleState { public Color textColor; }
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}
	public class GUILayoutOption { }
	public static class GUI { public static void Label(Rect zRect, string zText, GUIStyle zStyle) { Host.GuiLabels.Add(zText); } }
	/// <summary>Immediate-mode GUI: labels are kept for the host to show; a button is clicked when the host names its label.</summary>
	public static class GUILayout
	{
		public static bool Button(string zText, params GUILayoutOption[] zOptions)
		{
			Host.GuiLabels.Add("[" + zText + "]");
			if (Host.GuiClick != zText) return false;
			Host.GuiClick = null;
			return true;
		}
		public static void Label(string zText, params GUILayoutOption[] zOptions) { Host.GuiLabels.Add(zText); }
		public static string TextField(string zText, params GUILayoutOption[] zOptions) { Host.GuiLabels.Add("<" + zText + ">"); return zText; }
		public static void BeginHorizontal(params GUILayoutOption[] zOptions) { }
		public static void EndHorizontal() { }
	}

	namespace Rendering { public enum ShadowCastingMode { Off, On } }

	namespace SceneManagement
	{
		public static class SceneManager
		{
			/// <summary>Loads at the end of the frame: the objects not kept go, the named scene is built from the host's table.</summary>
			public static void LoadScene(string zName) { Host.RequestScene(zName); }
		}
	}
}
