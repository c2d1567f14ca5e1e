// Stands in for UnityEngine.Input and KeyCode: keys pressed by the host for one frame, a mouse position it sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

		// The host presses a key: it is down for the next frame.
		public static void Press(KeyCode key) { s_Down.Add(key); }
		internal static void EndFrame() { s_Down.Clear(); }
		internal static void Reset() { s_Down.Clear(); mousePosition = Vector3.zero; }
	}

	public enum KeyCode { Escape = 27 }
}
