// Part of the stand-in for the Unity engine: the base of every engine object (null semantics, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string m_Name = "";
		[NonSerialized] HideFlags m_HideFlags;

		public Object() { EngineHost.Track(this); }

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get { return m_HideFlags; } set { m_HideFlags = value; } }
		internal Object CloneMemberwise()
		{
			Object c = (Object)MemberwiseClone();
			c.id = ++nextId;
			EngineHost.Track(c);
			return c;
		}

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o)
		{
			if (o != null && !(o is Object)) return false;
			return this == (Object)o;
		}
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- creation and destruction ----
		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) EngineHost.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }

		/// <summary>
		/// Marks the root of the object's hierarchy even when given a child, unlike Unity, where
		/// DontDestroyOnLoad works only on root GameObjects and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		// ---- finding (active scene objects only) ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineHost.ActiveSceneObjects(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> l = new List<T>();
			foreach (Object o in EngineHost.ActiveSceneObjects(typeof(T))) l.Add((T)o);
			return l.ToArray();
		}
	}
}
