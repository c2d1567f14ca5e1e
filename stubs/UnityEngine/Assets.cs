// Stands in for Unity's asset types: Sprite, TextAsset, AudioClip, ScriptableObject.
namespace UnityEngine
{
	public class Sprite : Object { }

	public class TextAsset : Object
	{
		readonly string m_Text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		public string text { get { return m_Text; } }
	}

	public class AudioClip : Object { }

	public class ScriptableObject : Object { }
}
