// Engine stand-in: textures (a loaded image's bytes kept and written back)

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] encoded;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Keeps the image bytes; a PNG's size is read from its header.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			if (png) { width = BigEndian(data, 16); height = BigEndian(data, 20); }
			encoded = (byte[])data.Clone();
			return png || (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xD8);
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		/// <summary>Nothing is rendered here: the pixels stay as they are.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { encoded = null; }
		public void Apply() { }

		/// <summary>The loaded image's bytes as they were; nothing else is encoded here.</summary>
		public byte[] EncodeToPNG() { return encoded == null ? new byte[0] : (byte[])encoded.Clone(); }
	}
}
