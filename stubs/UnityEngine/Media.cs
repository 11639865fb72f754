// Stand-in for the Unity engine (not the engine itself): downloads, pictures and sound, with only
// what the game's scripts call.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public enum TextureFormat { ARGB32 }
	public enum FilterMode { Bilinear }

	public class Texture2D : Object
	{
		public int width, height;
		public FilterMode filterMode;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the picture's own size from its PNG or JPEG header.
		public bool LoadImage(byte[] data)
		{
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P')
			{
				width = data[18] << 8 | data[19];
				height = data[22] << 8 | data[23];
				return true;
			}
			int i = 2;
			while (data.Length > i + 8 && data[0] == 0xFF && data[1] == 0xD8 && data[i] == 0xFF)
			{
				int m = data[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = data[i + 5] << 8 | data[i + 6];
					width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
				i += 2 + (data[i + 2] << 8 | data[i + 3]);
			}
			return false;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		AudioClip current;
		// Setting a clip stops the one playing, as in the engine.
		public AudioClip clip { get { return current; } set { current = value; isPlaying = false; } }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
	}

	// A GET of an http(s) address, or a read of a "file:///" + absolute path address.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		// Requests not done yet: the engine paces its frames in real time while there are any.
		internal static int inFlight;
		readonly string url;
		readonly Task task;
		public string error { get; private set; }
		public byte[] bytes { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Interlocked.Increment(ref inFlight);
			task = Load();
		}

		async Task Load()
		{
			try
			{
				if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring(7));
				else using (HttpResponseMessage r = await client.GetAsync(url))
				{
					if (!r.IsSuccessStatusCode) throw new Exception((int)r.StatusCode + " " + r.ReasonPhrase);
					bytes = await r.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception e) { error = e.Message; }
			finally { Interlocked.Decrement(ref inFlight); }
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				if (bytes != null) t.LoadImage(bytes);
				return t;
			}
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return new AudioClip { name = Path.GetFileName(url) };
		}
	}
}
