// Stand-in for Unity's built-in components and assets (the Unity engine is absent): plain state holders,
// with no rendering, sound or animation behind them.
using System;
using System.IO;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class Texture : Object { }
	public class Material : Object { }
	public class RuntimeAnimatorController : Object { }
	public class AudioClip : Object { }

	public class Texture2D : Texture
	{
		private byte[] data;
		public int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public bool LoadImage(byte[] bytes)
		{
			// The bytes are kept as given, and any non-empty array counts as success here, whereas
			// Unity decodes PNG or JPG data, fails on other bytes and resizes the texture to the
			// image.
			data = bytes;
			return bytes != null && bytes.Length > 0;
		}

		public byte[] EncodeToPNG()
		{
			// This returns the loaded bytes unchanged, or the placeholder when none were loaded,
			// whereas Unity encodes the texture's pixels as PNG.
			return data ?? Placeholder.Png;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override string ShowText()
		{
			return enabled && sprite != null ? sprite.name : null;
		}
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;

		internal override string ShowText()
		{
			MeshRenderer r = GetComponent<MeshRenderer>();
			return r != null && !r.enabled ? null : "\"" + text + "\"";
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public string state;

		public void Play(string stateName)
		{
			state = stateName;
		}

		internal override string ShowText()
		{
			return runtimeAnimatorController == null ? null : runtimeAnimatorController.name;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool isPlaying;
		public AudioClip lastPlayed;

		public void Play() { isPlaying = true; lastPlayed = clip; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip shot) { lastPlayed = shot; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// Screen units are world units.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		internal bool Contains(Vector2 point)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 centre = transform.position + Vector3.Scale(scale, offset);
			return Math.Abs(point.x - centre.x) <= Math.Abs(size.x * scale.x) / 2f && Math.Abs(point.y - centre.y) <= Math.Abs(size.y * scale.y) / 2f;
		}
	}

	public class BoxCollider : Component
	{
		public bool enabled = true;
	}

	// Reads file:// URLs (and plain paths) at once; it is done from the start.
	public class WWW
	{
		public string url;
		public byte[] bytes;
		public string error;
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
			if(File.Exists(path))
				bytes = File.ReadAllBytes(path);
			else
				error = "not found: " + url;
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(1, 1);
				t.name = Path.GetFileNameWithoutExtension(url);
				t.LoadImage(bytes);
				return t;
			}
		}
	}

	internal static class Placeholder
	{
		// A blank 1x1 PNG: placeholder art and every Facebook profile picture.
		public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
	}
}
