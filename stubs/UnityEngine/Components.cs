// Stand-in for Unity's built-in components AudioSource, TextMesh, Collider, BoxCollider, Renderer, MeshRenderer, Camera (Unity engine):
// they keep their state; nothing is played or drawn.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		double playStart = -1;

		public float time
		{
			// After Play this keeps growing, even past the clip's end; Unity's time stays within
			// the clip.
			get { return playStart < 0 ? 0f : (float)(Time.timeD - playStart); }
			set { if (playStart >= 0) playStart = Time.timeD - value; }
		}
		public void Play() { playStart = Time.timeD; }
		public void Stop() { playStart = -1; }
		public void PlayOneShot(AudioClip clip) {}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer {}

	public class Camera : Behaviour
	{
		// The UI's world units are screen pixels around the screen's centre (nothing is drawn or scaled here).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x + Screen.width * 0.5f, position.y + Screen.height * 0.5f, position.z);
		}
	}
}
