// Stand-in for the Unity engine's player loop (UnityEngine): the scene table, scene loading with kept
// objects, the lifecycle messages found by name, coroutines, destruction at the end of a frame, input
// fed by the host, and the fixed frame step. The host program (player/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>One object at a scene's root: its name, tag and the components the scene gives it.</summary>
	public class SceneObject
	{
		public string Name, Tag;
		public Type[] Components;
		public SceneObject(string zName, string zTag, params Type[] zComponents) { Name = zName; Tag = zTag; Components = zComponents; }
	}

	public static class Host
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Object> sPendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<float, Action>> sTimed = new List<KeyValuePair<float, Action>>();
		static readonly Dictionary<string, SceneObject[]> sScenes = new Dictionary<string, SceneObject[]>();
		static readonly List<string> sSceneOrder = new List<string>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static string sPendingScene;

		public static string SceneName { get; private set; }
		public static int FrameCount { get; private set; }
		public static float FrameStep = 1f / 60f;
		public static bool QuitRequested;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static TextWriter LogWriter = Console.Out;
		/// <summary>The label of the GUILayout button to click in the next OnGUI pass.</summary>
		public static string GuiClick;
		public static readonly List<string> GuiLabels = new List<string>();

		public static void RegisterScene(string zName, params SceneObject[] zRoots)
		{
			if (!sScenes.ContainsKey(zName)) sSceneOrder.Add(zName);
			sScenes[zName] = zRoots;
		}
		public static bool HasScene(string zName) { return sScenes.ContainsKey(zName); }

		/// <summary>Clears every object, the pending work and the input: a fresh engine for the next boot.</summary>
		public static void Reset()
		{
			foreach (GameObject o in sObjects.ToArray()) DestroyNow(o, false);
			sObjects.Clear(); sCoroutines.Clear(); sPendingDestroy.Clear(); sTimed.Clear();
			sPendingScene = null; SceneName = null; QuitRequested = false; GuiClick = null;
			Input.Reset();
			Time.timeScale = 1f;
		}

		/// <summary>Loads the first scene at once, as the player does on launch.</summary>
		public static void Boot(string zScene)
		{
			Reset();
			BuildScene(zScene, false);
		}

		public static void Frames(int zCount) { for (int i = 0; i < zCount && !QuitRequested; i++) Frame(); }

		public static void Frame()
		{
			FrameCount++;
			// The time step is the fixed FrameStep on every frame, scaled by timeScale, however
			// much real time has passed. Unity instead measures the real length of each frame.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.unscaledDeltaTime = FrameStep;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			float lNow = Time.unscaledTime += FrameStep;
			foreach (var t in sTimed.ToArray()) if (t.Key <= lNow) { sTimed.Remove(t); Guard(t.Value); }
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && !b.mStarted) Start(b);
			// FixedUpdate runs exactly once per call to Frame here. Unity runs it zero or more
			// times per frame to keep pace with its fixed timestep.
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && b.mStarted) Call(b, "FixedUpdate");
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b)) { if (!b.mStarted) Start(b); Call(b, "Update"); }
			// Coroutines keep stepping after their owner's object is deactivated, because
			// Deactivate leaves sCoroutines untouched. Unity stops a behaviour's coroutines when
			// its GameObject is deactivated.
			foreach (Coroutine c in sCoroutines.ToArray()) Step(c);
			GuiLabels.Clear();
			// OnGUI is called once per frame here. Unity calls it several times per frame, once
			// for each GUI event such as layout and repaint.
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && b.mStarted) Call(b, "OnGUI");
			GuiClick = null;
			EndFrame();
		}

		static void EndFrame()
		{
			while (sPendingDestroy.Count > 0)
			{
				Object[] l = sPendingDestroy.ToArray();
				sPendingDestroy.Clear();
				foreach (Object o in l) DestroyNow(o, true);
			}
			if (sPendingScene != null)
			{
				string lScene = sPendingScene;
				sPendingScene = null;
				BuildScene(lScene, true);
			}
		}

		/// <summary>Runs an action after the given seconds of frames, as a clip's event does.</summary>
		public static void After(float zSeconds, Action zAction) { sTimed.Add(new KeyValuePair<float, Action>(Time.unscaledTime + zSeconds, zAction)); }

		internal static void RequestScene(string zName)
		{
			if (!sScenes.ContainsKey(zName)) { Debug.LogError("Scene '" + zName + "' couldn't be loaded because it is not in the scene table"); return; }
			sPendingScene = zName;
		}

		static void BuildScene(string zName, bool zbLevelLoaded)
		{
			foreach (GameObject o in sObjects.ToArray()) if (o.transform.mParent == null && !o.mKeep) DestroyNow(o, true);
			SceneName = zName;
			Debug.Log("Scene loaded: " + zName);
			List<GameObject> lRoots = new List<GameObject>();
			List<Component> lComps = new List<Component>();
			// Built whole before any message, as a scene file is read: the objects come alive after.
			foreach (SceneObject s in sScenes[zName])
			{
				GameObject lObj = new GameObject(s.Name, true);
				if (s.Tag != null) lObj.tag = s.Tag;
				foreach (Type t in s.Components) lComps.Add(t == typeof(Transform) || t == typeof(RectTransform) ? lObj.transform : lObj.AddComponent(t));
				lRoots.Add(lObj);
			}
			Data.FillScene(lRoots, lComps);
			foreach (GameObject o in lRoots) MakeLive(o);
			foreach (GameObject o in lRoots) Activate(o);
			if (zbLevelLoaded)
			{
				int lIndex = sSceneOrder.IndexOf(zName);
				foreach (MonoBehaviour b in Behaviours()) if (Runs(b)) Call(b, "OnLevelWasLoaded", lIndex);
			}
		}

		internal static void MakeLive(GameObject zObj)
		{
			zObj.mAsset = false;
			if (!sObjects.Contains(zObj)) sObjects.Add(zObj);
			foreach (Transform t in zObj.transform.mChildren) MakeLive(t.gameObject);
		}

		// ---------------------------------------------------------------- lifecycle
		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject o in sObjects.ToArray())
				foreach (Component c in o.mComponents) if (c is MonoBehaviour) l.Add((MonoBehaviour)c);
			return l;
		}
		static bool Runs(MonoBehaviour b) { return !b.mDestroyed && b.enabled && b.mGameObject.Live && b.mGameObject.activeInHierarchy; }

		static void Start(MonoBehaviour b) { b.mStarted = true; Call(b, "Start"); }

		/// <summary>Awake and OnEnable for each behaviour of an object that has become active, children included.</summary>
		internal static void Activate(GameObject zObj)
		{
			if (!zObj.Live || !zObj.activeInHierarchy) return;
			foreach (Component c in zObj.mComponents.ToArray())
			{
				if (c is Animator && ((Animator)c).enabled) ((Animator)c).Fire("Entry");
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.mDestroyed) continue;
				if (!b.mAwoken) { b.mAwoken = true; Call(b, "Awake"); }
				if (b.enabled && !b.mOnEnabled && !b.mDestroyed && zObj.activeInHierarchy) { b.mOnEnabled = true; Call(b, "OnEnable"); }
			}
			foreach (Transform t in zObj.transform.mChildren.ToArray()) Activate(t.gameObject);
		}
		static void Deactivate(GameObject zObj)
		{
			foreach (Component c in zObj.mComponents.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.mOnEnabled) { b.mOnEnabled = false; Call(b, "OnDisable"); }
			}
			foreach (Transform t in zObj.transform.mChildren.ToArray()) Deactivate(t.gameObject);
		}

		internal static void ActiveChanged(GameObject zObj, bool zbNowActive) { if (zbNowActive) Activate(zObj); else Deactivate(zObj); }
		internal static void Reparented(GameObject zObj, bool zbWasActive)
		{
			if (!zObj.Live) return;
			bool lbNow = zObj.activeInHierarchy;
			if (lbNow != zbWasActive) ActiveChanged(zObj, lbNow);
		}
		internal static void Added(Component zComp)
		{
			MonoBehaviour b = zComp as MonoBehaviour;
			if (b != null && zComp.mGameObject.activeInHierarchy)
			{
				b.mAwoken = true; Call(b, "Awake");
				if (b.enabled && !b.mDestroyed) { b.mOnEnabled = true; Call(b, "OnEnable"); }
			}
		}
		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (b.enabled) { if (!b.mAwoken) { b.mAwoken = true; Call(b, "Awake"); } if (!b.mOnEnabled) { b.mOnEnabled = true; Call(b, "OnEnable"); } }
			else if (b.mOnEnabled) { b.mOnEnabled = false; Call(b, "OnDisable"); }
		}

		internal static void Destroy(Object zObj)
		{
			if (Object.IsNull(zObj)) return;
			if (zObj is GameObject ? ((GameObject)zObj).mAsset : zObj is Component && ((Component)zObj).mGameObject.mAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss: " + zObj.name);
				return;
			}
			if (!sPendingDestroy.Contains(zObj)) sPendingDestroy.Add(zObj);
		}

		static void DestroyNow(Object zObj, bool zbMessages)
		{
			if (zObj.mDestroyed) return;
			if (zObj is Transform) zObj = ((Transform)zObj).gameObject;
			GameObject lObj = zObj as GameObject;
			if (lObj != null)
			{
				foreach (Transform t in lObj.transform.mChildren.ToArray()) DestroyNow(t.gameObject, zbMessages);
				foreach (Component c in lObj.mComponents.ToArray()) if (!(c is Transform)) DestroyNow(c, zbMessages);
				lObj.mDestroyed = lObj.transform.mDestroyed = true;
				if (lObj.transform.mParent != null) lObj.transform.mParent.mChildren.Remove(lObj.transform);
				sObjects.Remove(lObj);
				return;
			}
			Component lComp = (Component)zObj;
			MonoBehaviour b = lComp as MonoBehaviour;
			if (b != null && zbMessages)
			{
				if (b.mOnEnabled) { b.mOnEnabled = false; Call(b, "OnDisable"); }
				if (b.mAwoken) Call(b, "OnDestroy");
			}
			sCoroutines.RemoveAll(c => c.mOwner == lComp);
			lComp.mDestroyed = true;
		}

		// ---------------------------------------------------------------- messages
		static MethodInfo Find(Type zType, string zName)
		{
			Dictionary<string, MethodInfo> lCache;
			if (!sMessages.TryGetValue(zType, out lCache)) sMessages[zType] = lCache = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!lCache.TryGetValue(zName, out m))
			{
				for (Type t = zType; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == zName && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length > 0)) m = mi;
				lCache[zName] = m;
			}
			return m;
		}

		static bool Call(MonoBehaviour b, string zName, object zArg = null)
		{
			MethodInfo m = Find(b.GetType(), zName);
			if (m == null) return false;
			object[] lArgs = m.GetParameters().Length == 0 ? null : new object[] { zArg };
			Guard(() => m.Invoke(b, lArgs));
			return true;
		}

		/// <summary>Runs a script's code as the engine does: an exception is logged and the frame goes on.</summary>
		internal static void Guard(Action zAction)
		{
			try { zAction(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogException(e);
			}
		}

		internal static void SendMessage(GameObject zObj, string zMethod, object zValue, bool zbRequire)
		{
			bool lbFound = false;
			foreach (Component c in zObj.mComponents.ToArray())
				if (c is MonoBehaviour && !c.mDestroyed) lbFound |= Call((MonoBehaviour)c, zMethod, zValue);
			if (!lbFound && zbRequire) Debug.LogError("SendMessage " + zMethod + " has no receiver on " + zObj.name);
		}

		/// <summary>The components of a type on live, active objects, for the host.</summary>
		public static List<T> FindAll<T>()
		{
			List<T> l = new List<T>();
			foreach (GameObject o in sObjects.ToArray()) if (o.activeInHierarchy) foreach (Component c in o.mComponents) if (!c.mDestroyed && c is T) l.Add((T)(object)c);
			return l;
		}

		/// <summary>Calls a public method of a live component by type and method name, as a wired UI button does;
		/// the argument, when given, is converted to the handler's parameter type. zIndex picks among several live ones.</summary>
		public static bool Press(string zType, string zMethod, object zArg = null, int zIndex = 0)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.GetType().Name != zType || !b.mGameObject.activeInHierarchy || zIndex-- > 0) continue;
				MethodInfo m = null;
				foreach (MethodInfo mi in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					int n = mi.GetParameters().Length;
					if (mi.Name != zMethod || n > 1) continue;
					if (m == null || (zArg != null) == (n == 1)) m = mi;
				}
				if (m == null) continue;
				object[] lArgs = null;
				if (m.GetParameters().Length == 1)
				{
					ParameterInfo p = m.GetParameters()[0];
					Type t = p.ParameterType;
					lArgs = new object[] { zArg == null ? p.DefaultValue : t.IsEnum ? Enum.Parse(t, zArg.ToString()) : Convert.ChangeType(zArg, t, System.Globalization.CultureInfo.InvariantCulture) };
				}
				Guard(() => m.Invoke(b, lArgs));
				return true;
			}
			return false;
		}

		/// <summary>Types into the first active input field, as a keyboard would, up to its character limit.</summary>
		public static bool Type(string zText)
		{
			foreach (UI.InputField f in FindAll<UI.InputField>())
			{
				f.text = f.characterLimit > 0 && zText.Length > f.characterLimit ? zText.Substring(0, f.characterLimit) : zText;
				if (f.textComponent != null) f.textComponent.text = f.text;
				return true;
			}
			return false;
		}

		/// <summary>Drags the slider on the named active object to a value, as a finger would.</summary>
		public static bool Slide(string zName, float zValue)
		{
			foreach (UI.Slider l in FindAll<UI.Slider>()) if (l.name == zName) { l.value = zValue; return true; }
			return false;
		}

		// ---------------------------------------------------------------- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour zOwner, IEnumerator zRoutine)
		{
			Coroutine c = new Coroutine { mOwner = zOwner };
			c.mStack.Push(zRoutine);
			sCoroutines.Add(c);
			Step(c, true);
			return c;
		}

		static void Step(Coroutine c, bool zbFirst = false)
		{
			if (c.mbDone || !sCoroutines.Contains(c)) return;
			IEnumerator e = c.mStack.Peek();
			object lWait = zbFirst ? null : e.Current;
			if (lWait is AsyncOperation && !((AsyncOperation)lWait).isDone) return;
			if (lWait is Coroutine && !((Coroutine)lWait).mbDone) return;
			bool lbMore = false;
			Guard(() => lbMore = e.MoveNext());
			if (!lbMore)
			{
				c.mStack.Pop();
				if (c.mStack.Count == 0) { c.mbDone = true; sCoroutines.Remove(c); }
				return;
			}
			if (e.Current is IEnumerator) { c.mStack.Push((IEnumerator)e.Current); Step(c, true); }
		}
	}
}
