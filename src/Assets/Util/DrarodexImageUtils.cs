using UnityEngine;

namespace Assets.Util
{
	/// <summary>
	/// Image helpers on top of DrarodexIO.
	/// </summary>
	public static class DrarodexImageUtils
	{
		/// <summary>
		/// Scales the texture to width x height and writes it under the app's data folder, as JPG or PNG by the
		/// extension of relPath.
		/// </summary>
		public static void CreateThumbnail(Texture2D src, string relPath, int width, int height)
		{
			Color32[] source = src.GetPixels32();
			Color32[] scaled = new Color32[width * height];
			for (int y = 0; y < height; y++)
			{
				int sy = Mathf.Min(src.height - 1, y * src.height / height);
				for (int x = 0; x < width; x++)
				{
					scaled[y * width + x] = source[sy * src.width + Mathf.Min(src.width - 1, x * src.width / width)];
				}
			}
			Texture2D thumbnail = new Texture2D(width, height, TextureFormat.RGBA32, false);
			thumbnail.SetPixels32(scaled);
			thumbnail.Apply();
			bool png = relPath.ToLowerInvariant().EndsWith(DrarodexIO.FILE_EXTENSION_PNG);
			DrarodexIO.WriteBytes(relPath, png ? thumbnail.EncodeToPNG() : thumbnail.EncodeToJPG(90));
			Object.Destroy(thumbnail);
		}
	}
}
