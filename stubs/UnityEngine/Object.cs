// Stands in for UnityEngine.Object: the base of every engine object (name, null-when-destroyed, Instantiate, Destroy).
using System;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name;

		public HideFlags hideFlags;
		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		internal Object Copy() { return (Object)MemberwiseClone(); }
		internal virtual bool IsGone { get { return m_Destroyed; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.IsGone;
			bool bn = ReferenceEquals(b, null) || b.IsGone;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsGone); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			// A child's whole root is kept here. Unity applies DontDestroyOnLoad only to root
			// objects and warns for others.
			if (go != null) go.transform.root.gameObject.m_Kept = true;
		}

		public static Object Instantiate(Object original) { return Clone.Make(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Clone.Make(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : o is Component ? ((Component)o).transform : null;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Make(original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				Component c = go.activeInHierarchy ? go.FindComponent(typeof(T)) : null;
				if (c != null) return (T)c;
			}
			return null;
		}
	}

	[Flags]
	public enum HideFlags { HideInHierarchy = 1, HideAndDontSave = 61 }
}
