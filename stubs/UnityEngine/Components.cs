// Stand-in of the game engine (UnityEngine and UnityEngine.UI): sound, sprites, renderers, text and
// UI components. Nothing is drawn; what a player would hear is printed.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { Host.Print("Sound " + (clip == null ? "none" : clip.name)); }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public int sortingOrder;
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component { }

	public class Collision2D { }
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		/// <summary>Sizes the image to its sprite; nothing is laid out here.</summary>
		public void SetNativeSize() { }
	}

	public class Text : Behaviour
	{
		public string text;
		public Color color = Color.white;
	}
}
