// Stands in for Unity's Instantiate: copies an object tree, its components and their inspector fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Clone
	{
		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static Object Make(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				// Other objects are copied shallowly, with every field. Unity copies only their
				// serialized state.
				Object copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject go = Tree(src, map);
			go.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform)) Fields((Component)p.Key, (Component)p.Value, map);
			foreach (Object o in map.Values)
				if (o is Component && !(o is Transform) && go.m_Scene) Engine.FillBlanks((Component)o);
			if (go.activeInHierarchy) Engine.Activate(go);
			return map[original];
		}

		static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_Scene = src.m_Scene;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				go.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.m_Children.ToArray())
			{
				GameObject child = Tree(t.gameObject, map);
				child.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(child.transform);
			}
			return go;
		}

		// Inspector fields are copied; the engine stand-ins' own state too, except what is marked [NonSerialized]. References inside the tree go to the copies.
		static void Fields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (!Serialized(f) && t.Assembly != typeof(Object).Assembly)) continue;
					f.SetValue(dst, Value(f.GetValue(src), map));
				}
		}
		static object Value(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object m;
			if (o != null) return map.TryGetValue(o, out m) ? m : o;
			Array a = v as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(Value(c.GetValue(i), map), i);
				return c;
			}
			if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(Value(e, map));
				return l;
			}
			// Other values, such as [Serializable] class instances or dictionaries, stay shared
			// with the original. Unity deep-copies serializable classes and skips types it cannot
			// serialize.
			return v;
		}
	}
}
