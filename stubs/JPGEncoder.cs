// Replacement of the JPEG encoder script: encodes a texture's pixels with StbImageWriteSharp.
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
	readonly byte[] bytes;
	public bool isDone;

	public JPGEncoder(Texture2D texture, float quality)
	{
		Color[] pixels = texture.GetPixels();
		byte[] rgb = new byte[pixels.Length * 3];
		// Texture rows run from the bottom up; JPEG rows from the top down.
		for (int y = 0; y < texture.height; y++)
			for (int x = 0; x < texture.width; x++)
			{
				Color c = pixels[(texture.height - 1 - y) * texture.width + x];
				int o = (y * texture.width + x) * 3;
				rgb[o] = (byte)(c.r * 255); rgb[o + 1] = (byte)(c.g * 255); rgb[o + 2] = (byte)(c.b * 255);
			}
		using (MemoryStream stream = new MemoryStream())
		{
			new ImageWriter().WriteJpg(rgb, texture.width, texture.height, ColorComponents.RedGreenBlue, stream, (int)quality);
			bytes = stream.ToArray();
		}
		isDone = true;
	}

	public byte[] GetBytes() { return bytes; }
}
