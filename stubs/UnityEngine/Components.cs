// Stands in for Unity's built-in components: audio, renderers, animation, colliders, bodies, particles, camera. No rendering,
// physics or sound: they keep their settings and do nothing else, but for 2D trigger boxes (Engine.StepTriggers).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		bool m_Playing;
		public bool isPlaying { get { return m_Playing; } }
		public void Play() { m_Playing = clip != null; }
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Animation : Behaviour
	{
		bool m_Playing;
		public bool isPlaying { get { return m_Playing; } }
		public bool Play() { m_Playing = true; return true; }
	}

	public class BoxCollider : Component
	{
		public bool isTrigger;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	// A box about its object's position, scaled with it; the engine sends OnTriggerEnter2D when one begins to overlap another.
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool IsAlive(bool withChildren) { return false; }
	}

	// The camera maps the screen onto the world 1:1 (no projection; there is no screen).
	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}
}
