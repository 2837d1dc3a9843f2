// Stand-in for the Unity engine's object model (UnityEngine): objects with the engine's null rule,
// GameObjects and their components, transforms, behaviours and their messages. Host.cs runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model, reporting every activation, enabling, component add and
	/// reparent of a scene object to Host, whose object list is what Find and FindGameObjectWithTag
	/// search; GameObjects built as assets stay out of that list and get no such reports.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

	public class Object
	{
		string mName = string.Empty;
		internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value; } }

		internal static bool IsNull(Object zObj) { return ReferenceEquals(zObj, null) || zObj.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object zObj) { return !IsNull(zObj); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T zOriginal) where T : Object { return Cloner.Instantiate(zOriginal, null, null); }
		public static T Instantiate<T>(T zOriginal, Vector3 zPos, Quaternion zRot) where T : Object { return Cloner.Instantiate(zOriginal, zPos, zRot); }
		public static void Destroy(Object zObj) { Host.Destroy(zObj); }
		/// <summary>
		/// Unity only keeps root objects and warns when given a child. This stub instead marks the
		/// root of whatever it is given.
		/// </summary>
		public static void DontDestroyOnLoad(Object zObj)
		{
			GameObject lObj = zObj is Component ? ((Component)zObj).gameObject : zObj as GameObject;
			if (lObj != null) lObj.transform.root.gameObject.mKeep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mAsset;	// a prefab held by Resources: in no scene, so no messages
		internal bool mKeep;	// survives scene loads
		readonly Transform mTransform;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string zName) : this(zName, false) { }
		internal GameObject(string zName, bool zbAsset)
		{
			name = zName;
			mAsset = zbAsset;
			// Every GameObject gets a RectTransform here, where Unity gives a plain Transform to
			// objects built this way.
			mTransform = new RectTransform();
			Attach(mTransform);
			if (!mAsset) Host.sObjects.Add(this);
		}

		internal void Attach(Component zComp) { zComp.mGameObject = this; mComponents.Add(zComp); }
		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return !mDestroyed && mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); }
		}
		internal bool Live { get { return !mAsset && !mDestroyed; } }

		public void SetActive(bool zbActive)
		{
			if (mActiveSelf == zbActive) return;
			bool lbWas = activeInHierarchy;
			mActiveSelf = zbActive;
			if (Live && lbWas != activeInHierarchy) Host.ActiveChanged(this, !lbWas);
		}
		public bool CompareTag(string zTag) { return tag == zTag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type zType)
		{
			Component lComp = (Component)Activator.CreateInstance(zType, true);
			Attach(lComp);
			if (Live) Host.Added(lComp);
			return lComp;
		}

		public T GetComponent<T>() { foreach (Component c in mComponents) if (!c.mDestroyed && c is T) return (T)(object)c; return default(T); }
		public Component GetComponent(Type zType) { foreach (Component c in mComponents) if (!c.mDestroyed && zType.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in mComponents) if (!c.mDestroyed && c is T) l.Add((T)(object)c); return l.ToArray(); }
		public T GetComponentInChildren<T>(bool zbInactive = false)
		{
			T[] l = GetComponentsInChildren<T>(zbInactive);
			return l.Length > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool zbInactive = false)
		{
			List<T> l = new List<T>();
			Collect(this, l, zbInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject zObj, List<T> zList, bool zbInactive)
		{
			if (zObj.mDestroyed || (!zbInactive && !zObj.mActiveSelf)) return;
			foreach (Component c in zObj.mComponents) if (!c.mDestroyed && c is T) zList.Add((T)(object)c);
			foreach (Transform t in zObj.mTransform.mChildren.ToArray()) Collect(t.gameObject, zList, zbInactive);
		}
		/// <summary>
		/// This search includes inactive parents, unlike Unity's default, which skips inactive
		/// objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.mParent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		public void SendMessage(string zMethod) { SendMessage(zMethod, null); }
		public void SendMessage(string zMethod, object zValue) { Host.SendMessage(this, zMethod, zValue, true); }

		/// <summary>
		/// An undefined tag gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string zTag)
		{
			foreach (GameObject o in Host.sObjects.ToArray()) if (o.tag == zTag && o.activeInHierarchy) return o;
			return null;
		}
		public static GameObject FindWithTag(string zTag) { return FindGameObjectWithTag(zTag); }
		/// <summary>
		/// Only whole names are matched here, while Unity also reads a name containing '/' as a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find(string zName)
		{
			foreach (GameObject o in Host.sObjects.ToArray()) if (o.name == zName && o.activeInHierarchy) return o;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool CompareTag(string zTag) { return mGameObject.tag == zTag; }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(Type zType) { return mGameObject.GetComponent(zType); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool zbInactive = false) { return mGameObject.GetComponentInChildren<T>(zbInactive); }
		public T[] GetComponentsInChildren<T>(bool zbInactive = false) { return mGameObject.GetComponentsInChildren<T>(zbInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public void SendMessage(string zMethod, object zValue = null) { mGameObject.SendMessage(zMethod, zValue); }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (this is MonoBehaviour && mGameObject != null && mGameObject.Live && mGameObject.activeInHierarchy) Host.EnabledChanged((MonoBehaviour)this);
			}
		}
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted, mOnEnabled;
		public Coroutine StartCoroutine(IEnumerator zRoutine) { return Host.StartCoroutine(this, zRoutine); }
		public void StopAllCoroutines() { Host.sCoroutines.RemoveAll(c => c.mOwner == this); }
		public static void print(object zMessage) { Debug.Log(zMessage); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs here, while Unity's CreateInstance also calls Awake and
		/// OnEnable.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour mOwner;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal bool mbDone;
	}

	public class AsyncOperation
	{
		internal volatile bool mbDone;
		public bool isDone { get { return mbDone; } }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int zIndex) { return mChildren[zIndex]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		/// <summary>Hangs an object under this one as it is built, before it has any life or place to keep.</summary>
		internal void AddChild(Transform zChild) { zChild.mParent = this; mChildren.Add(zChild); }

		public void SetParent(Transform zParent) { SetParent(zParent, true); }
		public void SetParent(Transform zParent, bool zbWorldPositionStays)
		{
			if (zParent != null && zParent.gameObject.mAsset && gameObject.Live)
			{
				Debug.LogError("Setting the parent of a transform which resides in a Prefab Asset is disabled to prevent data corruption (" + name + ")");
				return;
			}
			Vector3 lPos = position; Quaternion lRot = rotation; Vector3 lScale = lossyScale;
			bool lbWas = gameObject.activeInHierarchy;
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = zParent;
			if (zParent != null) zParent.mChildren.Add(this);
			if (zbWorldPositionStays)
			{
				position = lPos; rotation = lRot;
				Vector3 lParentScale = zParent == null ? Vector3.one : zParent.lossyScale;
				mLocalScale = new Vector3(Div(lScale.x, lParentScale.x), Div(lScale.y, lParentScale.y), Div(lScale.z, lParentScale.z));
			}
			Host.Reparented(gameObject, lbWas);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 TransformPoint(Vector3 zPoint)
		{
			Vector3 lLocal = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, zPoint);
			return mParent == null ? lLocal : mParent.TransformPoint(lLocal);
		}
		public Vector3 InverseTransformPoint(Vector3 zPoint)
		{
			Vector3 p = mParent == null ? zPoint : mParent.InverseTransformPoint(zPoint);
			p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
			return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
		}
		public Vector3 TransformDirection(Vector3 zDir) { return rotation * zDir; }
		public void Translate(Vector3 zDelta) { position = position + rotation * zDelta; }
		public void Rotate(Vector3 zEuler) { mLocalRotation = mLocalRotation * Quaternion.Euler(zEuler); }
		public void SetAsLastSibling() { if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Add(this); } }
		public void SetAsFirstSibling() { if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Insert(0, this); } }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	}
}
