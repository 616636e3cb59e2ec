// Stand-in for the engine: textures hold their size and pixels; nothing is uploaded or drawn.
namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5 }

	public enum TextureWrapMode { Clamp = 1 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.ARGB32;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
			this.format = format;
		}

		Color[] Pixels
		{
			get
			{
				if (pixels == null || pixels.Length != width * height)
					pixels = new Color[width * height];
				return pixels;
			}
		}

		public void SetPixel(int x, int y, Color color) { Pixels[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public void SetPixels(Color[] colors) { System.Array.Copy(colors, Pixels, Mathf.Min(colors.Length, Pixels.Length)); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>Copies from the active render texture, which holds no pixels here: the area is
		/// cleared.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Color[] p = Pixels;
			for (int y = destY; y < Mathf.Min(height, destY + (int)source.height); y++)
				for (int x = destX; x < Mathf.Min(width, destX + (int)source.width); x++)
					p[y * width + x] = Color.clear;
		}

		/// <summary>Takes the size from PNG or JPEG data; false when the data is neither.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
				return false;
			width = w;
			height = h;
			pixels = null;
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24)
				return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>The render texture that ReadPixels reads from.</summary>
		public static RenderTexture active;
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static class Graphics
	{
		/// <summary>Copies source into dest through the material; dest becomes the active render
		/// texture. No pixels are held.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { RenderTexture.active = dest; }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { RenderTexture.active = dest; }
	}

	public class Font : Object
	{
	}
}
