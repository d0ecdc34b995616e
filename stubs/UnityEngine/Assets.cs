// Part of the stand-in for Unity's engine (UnityEngine.dll): assets - text, textures (holders of their bytes and pixels), shaders, materials, sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class RenderTexture : Texture
	{
	}

	// Pixels set by the code are kept; an image loaded from bytes keeps its bytes and its size, not its pixels.
	public class Texture2D : Texture
	{
		Color32[] m_Pixels;
		byte[] m_Encoded;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// The mipmap and linear arguments are ignored in this stub, unlike Unity, which uses them
		/// for the mip chain and colour space.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) { m_Width = width; m_Height = height; this.format = format; }

		Color32[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color32[Math.Max(0, m_Width * m_Height)]); } }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			Pixels[y * m_Width + x] = color;
			m_Encoded = null;
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which uploads the pixels set so far to the GPU.
		/// </summary>
		public void Apply() { }

		// Reads the screen: a headless one, all black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}

		internal void Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; m_Encoded = null; }

		// Reads the size from a PNG, JPEG or GIF header and keeps the bytes.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) return false;
			m_Width = w; m_Height = h; m_Pixels = null; m_Encoded = data;
			return true;
		}

		/// <summary>
		/// Bytes loaded from a PNG come back as they are; a texture loaded from JPEG or GIF bytes
		/// is encoded at its size with every pixel zero (transparent black), because its pixels
		/// were never decoded, unlike Unity, which encodes the decoded image.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			if (m_Encoded != null && m_Encoded.Length > 8 && m_Encoded[0] == 0x89 && m_Encoded[1] == (byte)'P') return m_Encoded;
			MemoryStream raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++) { Color32 c = Pixels[y * m_Width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, m_Width); BigEndian(ihdr, 4, m_Height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { head, data })
				for (int i = part == head ? 4 : 0; i < part.Length; i++)
				{
					crc ^= part[i];
					for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
				}
			crc = ~crc;
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
		}

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19]; h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d[0] == 'G' && d[1] == 'I' && d[2] == 'F') { w = d[6] | d[7] << 8; h = d[8] | d[9] << 8; return true; }
			if (d[0] == 0xFF && d[1] == 0xD8)
				for (int i = 2; i + 9 < d.Length;)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8];
						return true;
					}
					i += 2 + (d[i + 2] << 8 | d[i + 3]);
				}
			return false;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		Shader() { }

		// Any name is found: the shaders are the renderer's business, not here.
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; color = source.color;
			foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
	}

	public sealed class AudioClip : Object
	{
	}

	public class Font : Object
	{
	}
}
