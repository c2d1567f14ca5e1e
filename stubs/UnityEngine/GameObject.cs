// Stands in for UnityEngine.GameObject: a named node holding components, active or not, found by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Kept;		// DontDestroyOnLoad
		internal bool m_Scene;		// a scene object, a blank or a clone of one: fills what is missing
		internal bool m_Hidden;		// a blank prefab: not in the scene until parented into it
		internal bool m_Building;	// made by the scene table: its blanks come once the scene's links are set
		Transform m_Transform;

		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag just compares strings. Unity
		/// rejects tags not defined in the project: it throws on set and logs an error in
		/// CompareTag.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		internal static GameObject Blank(string name)
		{
			GameObject go = new GameObject(name);
			go.m_Scene = true;
			go.m_Hidden = true;
			return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}
		internal bool InScene { get { return !m_Destroyed && !m_Transform.root.gameObject.m_Hidden; } }

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was == activeInHierarchy) return;
			if (value) Engine.Activate(this); else Engine.Deactivate(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (FindComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (m_Scene && !m_Building) Engine.FillBlanks(c);
			if (InScene && activeInHierarchy) Engine.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component FindComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) && !t.ContainsGenericParameters
				&& t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		public Component GetComponent(Type type)
		{
			Component c = FindComponent(type);
			// On scene objects a missing component is added and returned. Unity's GetComponent
			// only looks and gives null.
			if (c == null && m_Scene && CanAdd(type)) c = AddComponent(type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in m_Components) if (c is T) l.Add((T)(object)c);
			return l.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject go, bool inactive, List<T> l)
		{
			if (!inactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components) if (c is T) l.Add((T)(object)c);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) Collect(t.gameObject, inactive, l);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool got = false;
			foreach (Component c in m_Components.ToArray())
				if (!c.m_Destroyed && Engine.Send(c, methodName, value)) got = true;
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		// Only existing active objects of the scene, by name or by path "a/b".
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Engine.Roots())
				{
					if (root.name != parts[0] || !root.activeSelf) continue;
					Transform t = root.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t.FindExisting(parts[i]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
