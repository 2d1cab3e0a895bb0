// Engine stand-in: textures (pixels kept in memory; PNG bytes kept and written)
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		byte[] encoded;

		public Texture2D(int width, int height) { Resize(width, height); }

		void Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; encoded = null; }

		/// <summary>Keeps the image bytes; a PNG's size is read from its header.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			if (png) Resize(BigEndian(data, 16), BigEndian(data, 20));
			encoded = (byte[])data.Clone();
			return png || (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xD8);
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		/// <summary>Nothing is rendered here: the pixels stay as they are.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { encoded = null; }
		public void Apply() { }

		/// <summary>The loaded PNG as it was, or a PNG (RGBA, 8 bit) of the pixels.</summary>
		public byte[] EncodeToPNG()
		{
			if (encoded != null && encoded.Length > 8 && encoded[1] == (byte)'P') return (byte[])encoded.Clone();
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			Put(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			Put(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}
}
