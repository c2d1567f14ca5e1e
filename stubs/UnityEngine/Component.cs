// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject, scripts with coroutines.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal override bool IsGone { get { return m_Destroyed || m_GameObject == null || m_GameObject.m_Destroyed; } }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken, m_Started, m_OnEnabled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!m_Awoken || !m_GameObject.activeInHierarchy || !m_GameObject.InScene) return;
				if (value) Engine.Enable(this); else Engine.Disable(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			object r = Engine.Call(this, methodName, null, true);
			return r is IEnumerator ? Engine.StartCoroutine(this, (IEnumerator)r) : null;
		}
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}
}
