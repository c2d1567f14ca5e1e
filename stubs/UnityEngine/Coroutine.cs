// Stands in for Unity's coroutine types: Coroutine and what a coroutine may wait on (WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Wait;
		internal float m_Until;
		internal int m_Frame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
	}
}
