// Stand-in for UnityEngine's art assets (Texture, Texture2D, Sprite, Material, AudioClip, AnimationClip): blank placeholders.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		byte[] image;
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public bool LoadImage(byte[] data)
		{
			bool png = data != null && data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			bool jpg = data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8;
			if (!png && !jpg) return false;
			// Only the bytes are kept, and width and height stay as they were. Unity decodes the
			// image and resizes the texture to match it.
			image = data;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			// A loaded PNG comes back as is; otherwise a blank image of width by height is built.
			// Unity encodes the texture's actual pixels.
			if (image != null && image[0] == 0x89) return image;
			int w = Math.Max(width, 1), h = Math.Max(height, 1);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = 0; y < h; y++) z.Write(new byte[1 + w * 4], 0, 1 + w * 4);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(MemoryStream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			crc = ~crc;
			Big(s, (uint)data.Length);
			s.Write(body, 0, body.Length);
			Big(s, crc);
		}
		static void Big(MemoryStream s, uint v) { s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	// A clip's event: at time into the clip, the engine sends functionName to the animated object's scripts.
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}
}
