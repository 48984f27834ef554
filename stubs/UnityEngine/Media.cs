// Stand-in for the Unity engine: orthographic Camera maths, renderers, materials, textures, sprites
// and audio (audio is kept as state only).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera of an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.FindAll<Camera>())
				{
					if (c.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2 * orthographicSize) + 0.5f, w.z - p.z);
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture2D mainTexture;

		public void SetColor(string propertyName, Color c)
		{
			if (propertyName == "_Color")
			{
				color = c;
			}
		}
	}

	public enum TextureFormat { ARGB32 }

	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		// Reads the size from PNG bytes; false (size unchanged) when they are not a PNG.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		// No pixels are kept: a JPEG start marker, a comment naming the size and quality, an end marker.
		public byte[] EncodeToJPG(int quality)
		{
			byte[] note = System.Text.Encoding.ASCII.GetBytes("blank " + width + "x" + height + " q" + quality);
			byte[] b = new byte[note.Length + 8];
			b[0] = 0xFF;
			b[1] = 0xD8;
			b[2] = 0xFF;
			b[3] = 0xFE;
			b[4] = (byte)((note.Length + 2) >> 8);
			b[5] = (byte)(note.Length + 2);
			note.CopyTo(b, 6);
			b[b.Length - 2] = 0xFF;
			b[b.Length - 1] = 0xD9;
			return b;
		}

		internal static Texture2D FromFile(string name, string file)
		{
			Texture2D t = new Texture2D(2, 2);
			t.name = name;
			if (System.IO.File.Exists(file))
			{
				t.LoadImage(System.IO.File.ReadAllBytes(file));
			}
			return t;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, name = texture == null ? null : texture.name };
		}
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}

	// A source plays from Play until Stop, or until its clip's length has passed when not looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		bool playing;
		double startedAt;

		public bool isPlaying { get { return playing && clip != null && (loop || Engine.time - startedAt < clip.length); } }

		public void Play()
		{
			playing = clip != null;
			startedAt = Engine.time;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	// Editor drawing: nothing is drawn here.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
