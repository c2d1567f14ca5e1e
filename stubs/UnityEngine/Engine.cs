// Stands in for Unity's player loop: the scene's objects, the lifecycle messages, coroutines and the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Frame moves simulated time on by this fixed step in this stub, while Unity's frame
		/// time follows the real clock and varies from frame to frame.
		/// </summary>
		public static float FrameStep = 1f / 30f;
		static readonly List<GameObject> s_All = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static int s_FillDepth;
		static bool s_QuitSent;

		internal static void Register(GameObject go) { s_All.Add(go); }

		// Root objects of the scene (blank prefabs are not in it).
		public static List<GameObject> Roots()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in s_All)
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_Hidden) l.Add(go);
			return l;
		}
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject r in Roots()) foreach (GameObject go in Walk(r)) yield return go;
		}
		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.m_Children.ToArray()) foreach (GameObject c in Walk(t.gameObject)) yield return c;
		}

		// For the host's scene table: objects that join the scene together, and wake, when Open is called on their roots.
		public static GameObject SceneObject(string name, Transform parent)
		{
			GameObject go = GameObject.Blank(name);
			go.m_Building = true;
			go.m_Hidden = parent == null;
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}
		public static void Open(List<GameObject> roots)
		{
			foreach (GameObject root in roots)
				foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.m_Building = false;
					foreach (Component c in t.gameObject.m_Components.ToArray()) if (!(c is Transform)) FillBlanks(c);
				}
			foreach (GameObject root in roots) root.m_Hidden = false;
			foreach (GameObject root in roots) if (root.activeInHierarchy) Activate(root);
		}

		// Everything gone: objects, coroutines, time and input (a fresh start for tests).
		public static void Reset()
		{
			foreach (GameObject go in s_All.ToArray()) go.m_Destroyed = true;
			s_All.Clear(); s_Coroutines.Clear(); s_Doomed.Clear(); s_Touching.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Random.InitState(1);
			s_QuitSent = false;
		}

		// One frame: pending scene load, Start, Update, coroutines, LateUpdate, end of frame, destroys.
		public static void Frame()
		{
			Time.Advance(FrameStep);
			Application.DoPendingLoad();
			List<Behaviour> live = LiveBehaviours();
			foreach (Behaviour b in live)
				if (!b.m_Started && b.m_Awoken && Alive(b))
				{
					b.m_Started = true;
					object r = Call(b, "Start", null, false);
					if (r is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)r);
				}
			foreach (Behaviour b in live) if (b.m_Started && Alive(b)) Call(b, "Update", null, false);
			StepCoroutines(false);
			foreach (Behaviour b in live) if (b.m_Started && Alive(b)) Call(b, "LateUpdate", null, false);
			StepCoroutines(true);
			// In this stub, triggers are checked after LateUpdate, boxes are compared only by
			// position and scale with no rotation or collider offset, and only OnTriggerEnter2D is
			// sent. Unity runs triggers in its physics step before Update and also sends
			// OnTriggerStay2D and OnTriggerExit2D.
			StepTriggers();
			foreach (KeyValuePair<Object, float> d in s_Doomed.ToArray())
				if (d.Value <= Time.time + 1e-4f) { s_Doomed.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
		}
		// The game closing (Application.Quit, or the player closing it): every live script gets OnApplicationQuit, once.
		public static void Quit()
		{
			if (s_QuitSent) return;
			s_QuitSent = true;
			foreach (Behaviour b in LiveBehaviours()) if (Alive(b)) Call(b, "OnApplicationQuit", null, false);
		}
		static bool Alive(Behaviour b) { return !b.IsGone && b.m_Enabled && b.gameObject.activeInHierarchy; }
		static List<Behaviour> LiveBehaviours()
		{
			List<Behaviour> l = new List<Behaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components) if (c is Behaviour) l.Add((Behaviour)c);
			return l;
		}

		// 2D physics as far as triggers go: when two collider boxes begin to overlap, one a trigger and one of the two on an
		// object with a Rigidbody2D, both objects get OnTriggerEnter2D with the other collider.
		static HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>> s_Touching = new HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>>();
		static void StepTriggers()
		{
			List<BoxCollider2D> all = new List<BoxCollider2D>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c is BoxCollider2D && ((BoxCollider2D)c).enabled && !c.m_Destroyed) all.Add((BoxCollider2D)c);
			HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>> now = new HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					BoxCollider2D a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || !(HasBody(a) || HasBody(b)) || !Overlap(a, b)) continue;
					KeyValuePair<BoxCollider2D, BoxCollider2D> pair = new KeyValuePair<BoxCollider2D, BoxCollider2D>(a, b);
					now.Add(pair);
					if (s_Touching.Contains(pair)) continue;
					a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
					if (!b.IsGone) b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
				}
			s_Touching = now;
		}
		static bool HasBody(Component c) { return c.gameObject.m_Components.Exists(x => x is Rigidbody2D); }
		static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Vector3 sa = a.transform.lossyScale, sb = b.transform.lossyScale, d = a.transform.position - b.transform.position;
			return Math.Abs(d.x) < (Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)) / 2 && Math.Abs(d.y) < (Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y)) / 2;
		}

		// Awake and OnEnable for the active components of an object that has just come into the scene or become active.
		internal static void Activate(GameObject go)
		{
			if (!go.InScene) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (!c.m_Destroyed) Awaken(c);
			}
			foreach (Transform t in go.transform.m_Children.ToArray())
				if (t.gameObject.m_ActiveSelf && go.activeInHierarchy) Activate(t.gameObject);
		}
		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake", null, false); }
			if (b.m_Enabled && !b.m_OnEnabled && !b.IsGone && b.gameObject.activeInHierarchy) Enable(b);
		}
		internal static void Enable(Behaviour b) { b.m_OnEnabled = true; Call(b, "OnEnable", null, false); }
		internal static void Disable(Behaviour b) { b.m_OnEnabled = false; Call(b, "OnDisable", null, false); }
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null) continue;
				if (b.m_OnEnabled) Disable(b);
				StopCoroutines(b);
			}
			foreach (Transform t in go.transform.m_Children.ToArray())
				if (t.gameObject.m_ActiveSelf) Deactivate(t.gameObject);
		}

		internal static void ScheduleDestroy(Object obj, float t) { s_Doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		internal static void DestroyNow(Object obj)
		{
			if (obj.IsGone) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy && go.InScene) Deactivate(go);
				Kill(go);
				if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			// Destroying a Transform is silently ignored in this stub, whereas Unity refuses it
			// and logs an error.
			if (c is Transform) return;
			if (c != null)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.m_OnEnabled) Disable(b);
				if (b != null) StopCoroutines(b);
				if (b != null && b.m_Awoken) Call(b, "OnDestroy", null, false);
				c.m_Destroyed = true;
				c.gameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Destroyed = true;
		}
		static void Kill(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is Behaviour && ((Behaviour)c).m_Awoken) Call(c, "OnDestroy", null, false);
			foreach (Transform t in go.transform.m_Children.ToArray()) Kill(t.gameObject);
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			go.m_Destroyed = true;
			s_All.Remove(go);
		}

		// Scene load: all roots but the kept ones go.
		internal static void ClearScene()
		{
			foreach (GameObject go in Roots()) if (!go.m_Kept) DestroyNow(go);
			foreach (KeyValuePair<Object, float> d in s_Doomed.ToArray()) if (d.Key.IsGone) s_Doomed.Remove(d);
		}

		// Finds a method by name in the type and its bases, private ones too; null when absent.
		static MethodInfo Method(Type t, string name, bool withArg)
		{
			string key = t.FullName + ":" + name + ":" + withArg;
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type x = t; x != null && m == null; x = x.BaseType)
			{
				foreach (MethodInfo mi in x.GetMethods(F))
				{
					if (mi.Name != name || mi.ContainsGenericParameters) continue;
					int n = mi.GetParameters().Length;
					if (n > 1 || (n == 1 && !withArg)) continue;
					if (m == null || n == 1) m = mi;
				}
			}
			s_Methods[key] = m;
			return m;
		}

		// Calls a message on a component; exceptions are logged as Unity does and the game goes on.
		public static object Call(Component c, string name, object arg, bool withArg)
		{
			MethodInfo m = Method(c.GetType(), name, withArg);
			if (m == null) return null;
			return Invoke(c, m, arg);
		}
		static object Invoke(Component c, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			try
			{
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					if (arg is string && pt != typeof(string) && pt != typeof(object))
						arg = pt.IsEnum ? Enum.Parse(pt, (string)arg) : Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture);
					args = new object[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		internal static bool Send(Component c, string name, object arg)
		{
			MethodInfo m = Method(c.GetType(), name, arg != null);
			if (m == null) return false;
			object r = Invoke(c, m, arg);
			if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			return true;
		}

		// Inspector fields of engine-object type left empty get blank placeholders: a component (or transform) on a blank child
		// named after the field, a blank prefab-like object for a GameObject, a blank asset; so do the empty elements of such
		// arrays (an array left null stays null). Hidden fields are not set in the inspector and stay as they are. A null string
		// is "", as Unity serialises it. Two levels deep at most.
		internal static void FillBlanks(Component c)
		{
			if (s_FillDepth >= 2) return;
			s_FillDepth++;
			try
			{
				for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!Clone.Serialized(f)) continue;
						object v = f.GetValue(c);
						if (f.FieldType == typeof(string) && v == null) f.SetValue(c, "");
						if (f.IsDefined(typeof(HideInInspector), false)) continue;
						Array a = v as Array;
						if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
							for (int i = 0; i < a.Length; i++)
								if (a.GetValue(i) == null) a.SetValue(MakeBlank(a.GetType().GetElementType(), f.Name, c.transform), i);
						if (!typeof(Object).IsAssignableFrom(f.FieldType) || v != null) continue;
						// In this stub an empty engine-object field gets a blank object, unlike
						// Unity, which leaves an unassigned reference null.
						Object blank = MakeBlank(f.FieldType, f.Name, c.transform);
						if (blank != null) f.SetValue(c, blank);
					}
			}
			finally { s_FillDepth--; }
		}
		internal static Object MakeBlank(Type type, string name, Transform owner)
		{
			if (type == typeof(GameObject)) return GameObject.Blank(name.StartsWith("m_") ? name.Substring(2) : name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type != typeof(Transform) && !GameObject.CanAdd(type)) return null;
				GameObject go = GameObject.Blank(name);
				if (owner != null) { go.m_Hidden = false; go.transform.SetParent(owner, false); }
				return type == typeof(Transform) ? (Object)go.transform : go.AddComponent(type);
			}
			if (type.IsAbstract || type == typeof(Object) || type.GetConstructor(Type.EmptyTypes) == null) return null;
			Object o = (Object)Activator.CreateInstance(type);
			o.name = name.StartsWith("m_") ? name.Substring(2) : name;
			return o;
		}

		// Coroutines: each waits on what it yielded (null: next frame; seconds; another coroutine; an operation).
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || co.m_Done) { Finish(co); return; }
			object y = co.m_Routine.Current;
			co.m_Wait = y;
			co.m_Frame = Time.frameCount;
			if (y is WaitForSeconds) co.m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is IEnumerator) co.m_Wait = StartCoroutine(co.m_Owner, (IEnumerator)y);
		}
		static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.m_Wait;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is Coroutine) return ((Coroutine)y).m_Done;
			if (Time.frameCount <= co.m_Frame) return false;
			if (y is WaitForSeconds) return Time.time + 1e-4f >= co.m_Until;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			if (y is WWW) return ((WWW)y).isDone;
			return true;
		}
		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && Ready(co, endOfFrame)) Step(co);
		}
		internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }
		internal static void StopCoroutines(Behaviour owner)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.m_Owner == (object)owner) Finish(co);
		}
	}
}
