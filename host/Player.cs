using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	// The player's hand and eyes over the frame loop; the program and the tests both use it.
	public static class Player
	{
		public const float CommandSeconds = 0.5f;

		// A fresh start: no objects, time 0, scene 0 (the splash) built.
		public static void Boot()
		{
			if (Resources.DataDir == null)
				foreach (AssemblyMetadataAttribute m in typeof(Player).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
					if (m.Key == "DataDir") Resources.DataDir = m.Value;
			Engine.Reset();
			s_Held = null;
			Application.SceneNames = Scenes.Names;
			Application.SceneBuilder = Scenes.Build;
			Application.LoadNow(Scenes.Names[0]);
		}

		public static string Scene { get { return Application.loadedLevelName; } }
		public static bool Quit { get { return Application.quitRequested; } }

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Round(seconds / Engine.FrameStep);
			for (int i = 0; i < frames && !Quit; i++)
			{
				if (s_Held != null) s_Held.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
				Engine.Frame();
			}
			if (Quit) Engine.Quit();
		}

		// The finger on a 2D collider, as Unity's mouse messages and tk2d's touch have it: down on the collider whose centre
		// is nearest the point (the board's cells tile it), OnMouseDrag to it every frame while down, and on release
		// OnMouseUp, then the tk2d item's click if the finger is still on it.
		static GameObject s_Held;
		static GameObject Under(Vector3 p)
		{
			GameObject best = null;
			float d = float.MaxValue;
			foreach (GameObject root in Engine.Roots())
				foreach (Collider2D c in root.GetComponentsInChildren<Collider2D>())
				{
					Vector3 v = c.transform.position - p;
					float dd = v.x * v.x + v.y * v.y;
					if (c.enabled && dd < d) { d = dd; best = c.gameObject; }
				}
			return best;
		}
		public static void Release()
		{
			GameObject held = s_Held;
			s_Held = null;
			if (held == null) return;
			held.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			if (held != null && Under(Input.mousePosition) == held) held.SendMessage("SimpleClick", SendMessageOptions.DontRequireReceiver);
		}

		// An active object named by path ("UI Root/Panel/OkButton") or by name or by the end of its path; "#n" after it picks
		// the n-th such object, counting from 1 in tree order (rows of a list share a name).
		static GameObject Find(string target)
		{
			int n = 1, hash = target.LastIndexOf('#');
			if (hash > 0 && int.TryParse(target.Substring(hash + 1), out n)) target = target.Substring(0, hash);
			GameObject go = n == 1 ? GameObject.Find(target) : null;
			if (go != null) return go;
			foreach (GameObject root in Engine.Roots())
				foreach (Transform t in root.GetComponentsInChildren<Transform>())
					if (("/" + Path(t)).EndsWith("/" + target) && --n == 0) return t.gameObject;
			return null;
		}
		static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

		// The screen: active objects as an indented tree (not those hidden from the hierarchy), with the text and sprite names
		// their widgets carry.
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in Engine.Roots()) Show(root.transform, 0, sb);
			return sb.ToString();
		}
		static void Show(Transform t, int depth, StringBuilder sb)
		{
			if (!t.gameObject.activeSelf || (t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0) return;
			sb.Append(' ', depth * 2).Append(t.name);
			foreach (Component c in t.GetComponents<Component>())
			{
				string s = Prop(c, "text") ?? Prop(c, "value");
				if (!string.IsNullOrEmpty(s)) sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
				s = Prop(c, "sprite2D") ?? Prop(c, "sprite") ?? Prop(Get(c, "CurrentSprite"), "name");
				if (!string.IsNullOrEmpty(s)) sb.Append(" [").Append(s).Append(']');
			}
			sb.Append('\n');
			foreach (Transform c in t) Show(c, depth + 1, sb);
		}
		static object Get(object c, string name)
		{
			if (c == null) return null;
			PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			FieldInfo f = p == null ? c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public) : null;
			return p != null && p.CanRead ? p.GetValue(c) : f != null ? f.GetValue(c) : null;
		}
		static string Prop(object c, string name)
		{
			object v = Get(c, name);
			UnityEngine.Object o = v as UnityEngine.Object;
			return o != null ? o.name : v as string;
		}

		// One typed line; returns what it prints.
		public static string Do(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return "";
			string[] w = line.Split(new[] { ' ' }, 2);
			string rest = w.Length > 1 ? w[1].Trim() : "";
			switch (w[0])
			{
				case "wait":
					RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture));
					return "";
				case "show":
					return Show();
				case "mouse":
					// mouse <x> <y>: where the finger is on the screen, read by the next touch or drag
					string[] xy = rest.Split(' ');
					Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
					return "";
				case "touch":
					// touch <x> <y>: the finger goes down at that screen point; mouse moves it, release lifts it
					Do("mouse " + rest);
					s_Held = Under(Input.mousePosition);
					if (s_Held != null) s_Held.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
					RunSeconds(CommandSeconds);
					return "";
				case "release":
					Release();
					RunSeconds(CommandSeconds);
					return "";
				case "scene":
					// scene <Name> [level]: opens a scene as Unity's editor can (GameLevel with that level number)
					string[] nl = rest.Split(' ');
					if (nl.Length > 1) CUserInfo.Instance.LevelNo = int.Parse(nl[1], CultureInfo.InvariantCulture);
					Application.LoadLevel(nl[0]);
					RunSeconds(CommandSeconds);
					return "";
				case "type":
					// type <object> <text>: the keyboard fills that object's text input
					string[] ot = rest.Split(new[] { ' ' }, 2);
					GameObject input = Find(ot[0]);
					if (input == null) return "(no active object " + ot[0] + ")\n";
					input.GetComponent<UIInput>().value = ot.Length > 1 ? ot[1] : "";
					return "";
				case "key":
					Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					RunSeconds(CommandSeconds);
					return "";
				case "send":
					// send <object> <Method> [arg]; an object name with spaces is written with quotes: send "UI Root/Ok" OnClick
					string target, tail;
					if (rest.StartsWith("\"")) { int q = rest.IndexOf('"', 1); target = rest.Substring(1, q - 1); tail = rest.Substring(q + 1).Trim(); }
					else { string[] p = rest.Split(new[] { ' ' }, 2); target = p[0]; tail = p.Length > 1 ? p[1] : ""; }
					string[] ma = tail.Split(new[] { ' ' }, 2);
					GameObject go = Find(target);
					if (go == null) return "(no active object " + target + ")\n";
					go.SendMessage(ma[0], ma.Length > 1 ? ma[1] : null, SendMessageOptions.RequireReceiver);
					RunSeconds(CommandSeconds);
					return "";
				default:
					return "(unknown command " + w[0] + ")\n";
			}
		}
	}
}
