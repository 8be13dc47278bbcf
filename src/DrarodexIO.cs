/*
 * Static helpers that read and write files under Unity's persistent data folder. Paths passed to
 * the file methods are relative and are joined to AppRootDevicePath through GetCombinedPath before
 * any System.IO call. Most methods catch exceptions, log them with Debug.Log, and report failure
 * as false, null or DateTime.MinValue instead of throwing. The image helpers strip the extension
 * with RemoveExtensionFromFilePath and then probe for a .jpg or .png file with Exists. The Secure
 * write methods write a "_tmp" file first, then delete the target and rename the temp file over
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DrarodexIO : MonoBehaviour
{
	/// <summary>
	/// These constants are used by the import and lookup methods; ExportTextureToImageFormat
	/// appends its own literal ".jpg" or ".png".
	/// </summary>
	public static string FILE_EXTENSION_PNG = ".png";

	public static string FILE_EXTENSION_JPG = ".jpg";

	private static string appRootDevicePath;

	public static string AppRootDevicePath
	{
		get
		{
			// The root is read once from Application.persistentDataPath and cached; later calls
			// return the cached string.
			if (string.IsNullOrEmpty(appRootDevicePath))
			{
				appRootDevicePath = Application.persistentDataPath;
			}
			return appRootDevicePath;
		}
	}

	private static string StripAndTrimDirectory(string path)
	{
		// Only whitespace at both ends and trailing slashes are removed, so "/x/ " becomes "/x"
		// and a leading slash survives.
		return path.Trim().TrimEnd('/');
	}

	/// <summary>
	/// Each non-null part after the first is appended after a '/', and a null part is skipped
	/// without stopping later parts. For example, ("root/", " a ", null, "b/") gives "root/a/b". An
	/// empty first part gives "", so ("", "x") gives "/x"; an empty later part adds a bare '/', so
	/// ("a", "") gives "a/".
	/// </summary>
	public static string GetCombinedPath(string fileOrFoldername1, string fileOrFoldername2 = null, string fileOrFoldername3 = null, string fileOrFoldername4 = null, string fileOrFoldername5 = null)
	{
		string combinedPath = ((!string.IsNullOrEmpty(fileOrFoldername1)) ? StripAndTrimDirectory(fileOrFoldername1) : "");
		combinedPath = ((fileOrFoldername2 != null) ? $"{combinedPath}/{StripAndTrimDirectory(fileOrFoldername2)}" : combinedPath);
		combinedPath = ((fileOrFoldername3 != null) ? $"{combinedPath}/{StripAndTrimDirectory(fileOrFoldername3)}" : combinedPath);
		combinedPath = ((fileOrFoldername4 != null) ? $"{combinedPath}/{StripAndTrimDirectory(fileOrFoldername4)}" : combinedPath);
		return (fileOrFoldername5 != null) ? $"{combinedPath}/{StripAndTrimDirectory(fileOrFoldername5)}" : combinedPath;
	}

	public static string RemoveExtensionFromFilePath(string filePath)
	{
		// The text after the last '.' is treated as an extension only if it has at most three
		// characters, e.g. "pic.jpeg" (5 from the dot) is returned unchanged. With no '.' at all,
		// the path is returned whole.
		if (filePath.LastIndexOf('.') < 0 || filePath.Length - filePath.LastIndexOf('.') > 4)
		{
			return filePath;
		}
		return filePath.Substring(0, filePath.LastIndexOf('.'));
	}

	public static bool DirectoryExists(string path)
	{
		var exists = false;
		try
		{
			// Any exception is logged and reported as false, the same result as a missing folder.
			exists = Directory.Exists(GetCombinedPath(AppRootDevicePath, path));
		}
		catch (Exception ex)
		{
			exists = false;
			Debug.Log("DrarodexIO: Error checking if Directory exists: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Error checking if Directory exists msg: " + ex.Message);
		}
		return exists;
	}

	public static bool CreateDirectory(string path)
	{
		// An existing folder counts as success, so callers can call this before every write.
		if (DirectoryExists(path))
		{
			return true;
		}
		var success = true;
		try
		{
			// Directory.CreateDirectory also creates any missing parent folders along the path.
			Directory.CreateDirectory(GetCombinedPath(AppRootDevicePath, path));
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Failed creating the folder: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Failed creating the folder msg: " + ex.Message);
			success = false;
		}
		return success;
	}

	public static IEnumerable<string> GetFileList(string folderPath, string searchPattern = null)
	{
		string[] fileNames = null;
		try
		{
			// A null or empty pattern lists every file; any exception leaves the list null and
			// the method returns null rather than an empty list.
			fileNames = string.IsNullOrEmpty(searchPattern) ? Directory.GetFiles(GetCombinedPath(AppRootDevicePath, folderPath)) : Directory.GetFiles(GetCombinedPath(AppRootDevicePath, folderPath), searchPattern);
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Error getting filelist from: " + folderPath);
			Debug.Log("DrarodexIO: Error getting filelist from msg: " + ex.Message);
		}
		if (fileNames != null)
		{
			for (var i = 0; i < fileNames.Length; i++)
			{
				// Only the text after the last '/' is kept, so callers get bare file names such as
				// "a.png" rather than full device paths.
				fileNames[i] = fileNames[i].Substring(fileNames[i].LastIndexOf('/') + 1);
			}
		}
		return fileNames;
	}

	public static string[] GetFilesList(string folderPath, string searchPattern, SearchOption searchOption)
	{
		// Unlike GetFileList, this method has no try block, so exceptions reach the caller, and it
		// returns full paths rather than bare names.
		return Directory.GetFiles(GetCombinedPath(AppRootDevicePath, folderPath), searchPattern, searchOption);
	}

	public static void SaveTextureBinary(Texture2D texture, string filePath, bool compression = false)
	{
		Debug.Log("Texture height: " + texture.height);
		Debug.Log("Texture width: " + texture.width);
		Debug.Log("Texture format: " + texture.format.ToString());
		Dbug.CurrentTimerStatus("Binary1");
		// The compressed flag is only stored in the header; the pixel bytes are written exactly as
		// GetRawTextureData returns them.
		var rawTexture = new RawTexture();
		rawTexture.TextureRaw = texture.GetRawTextureData();
		rawTexture.Height = texture.height;
		rawTexture.Width = texture.width;
		rawTexture.RawTextureFormat = texture.format;
		rawTexture.compressed = compression;
		using Stream stream = new FileStream(GetCombinedPath(AppRootDevicePath, filePath), FileMode.Create, FileAccess.Write);
		var binaryWriter = new BinaryWriter(stream);
		// The header is written by BinaryWriter in this order: int height, int width, int format,
		// one-byte bool, int byte count, then the raw bytes. A reader must consume the fields in
		// the same order.
		binaryWriter.Write(rawTexture.Height);
		binaryWriter.Write(rawTexture.Width);
		binaryWriter.Write((int)rawTexture.RawTextureFormat);
		binaryWriter.Write(rawTexture.compressed);
		binaryWriter.Write(rawTexture.TextureRaw.Length);
		binaryWriter.Write(rawTexture.TextureRaw);
		binaryWriter.Flush();
		stream.Close();
		Dbug.CurrentTimerStatus("Binary2");
	}

	/// <summary>
	/// The whole file is returned, header included, so the caller must parse the layout that
	/// SaveTextureBinary writes. A missing file gives null.
	/// </summary>
	public static byte[] ReadTextureBinary(string filePath)
	{
		Debug.Log("ReadTextureBinary1 " + filePath);
		if (!Exists(filePath))
		{
			return null;
		}
		Debug.Log("ReadTextureBinary2 " + filePath);
		ReadBytes(filePath);
		return ReadBytes(filePath);
	}

	public static void ExportTextureToImageFormat(Texture2D texture, string filePath, ImageEncoding imageEncoding, int quality = 100)
	{
		// Any is handled like JPG. The existing extension is replaced, so "photo.png" exported as
		// JPG becomes "photo.jpg". Because of the three-character rule, "photo.jpeg" becomes
		// "photo.jpeg.jpg". A write failure is only logged inside WriteBytes.
		switch (imageEncoding)
		{
		case ImageEncoding.Any:
		case ImageEncoding.JPG:
			WriteBytes(RemoveExtensionFromFilePath(filePath) + ".jpg", texture.EncodeToJPG(quality));
			break;
		case ImageEncoding.PNG:
			WriteBytes(RemoveExtensionFromFilePath(filePath) + ".png", texture.EncodeToPNG());
			break;
		}
	}

	public static Texture2D ImportImageToTexture(string filePath, ImageEncoding imageEncoding, TextureFormat textureFormat)
	{
		filePath = RemoveExtensionFromFilePath(filePath);
		switch (imageEncoding)
		{
		case ImageEncoding.JPG:
			if (!Exists(filePath + FILE_EXTENSION_JPG))
			{
				return null;
			}
			filePath += FILE_EXTENSION_JPG;
			break;
		case ImageEncoding.PNG:
			if (!Exists(filePath + FILE_EXTENSION_PNG))
			{
				return null;
			}
			filePath += FILE_EXTENSION_PNG;
			break;
		// With Any, a .jpg file wins when both .jpg and .png exist; null is returned only when
		// neither exists.
		case ImageEncoding.Any:
			if (Exists(filePath + FILE_EXTENSION_JPG))
			{
				filePath += FILE_EXTENSION_JPG;
			}
			else
			{
				if (!Exists(filePath + FILE_EXTENSION_PNG))
				{
					return null;
				}
				filePath += FILE_EXTENSION_PNG;
			}
			break;
		}
		// The 1x1 size is a placeholder, because LoadImage resizes the texture to the dimensions
		// of the decoded image. If loading throws, the error is logged and this placeholder is
		// still returned.
		var texture = new Texture2D(1, 1, textureFormat, false);
		try
		{
			texture.LoadImage(ReadBytes(filePath));
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Error loading image into texture format: " + ex.Message);
		}
		return texture;
	}

	/// <summary>
	/// This uses the same lookup rules as GetValidatedExistingImageFileName but returns only
	/// whether a file was found.
	/// </summary>
	public static bool ExistsImage(string filePath, ImageEncoding imageEncoding = ImageEncoding.Any)
	{
		var pathWithoutExtension = RemoveExtensionFromFilePath(filePath);
		switch (imageEncoding)
		{
		case ImageEncoding.JPG:
			if (Exists(pathWithoutExtension + FILE_EXTENSION_JPG))
			{
				return true;
			}
			break;
		case ImageEncoding.PNG:
			if (Exists(pathWithoutExtension + FILE_EXTENSION_PNG))
			{
				return true;
			}
			break;
		case ImageEncoding.Any:
			if (Exists(pathWithoutExtension + FILE_EXTENSION_JPG) || Exists(pathWithoutExtension + FILE_EXTENSION_PNG))
			{
				return true;
			}
			break;
		}
		return false;
	}

	public static string GetValidatedExistingImageFileName(string filePath, ImageEncoding imageEncoding = ImageEncoding.Any)
	{
		var pathWithoutExtension = RemoveExtensionFromFilePath(filePath);
		switch (imageEncoding)
		{
		case ImageEncoding.JPG:
			if (Exists(pathWithoutExtension + FILE_EXTENSION_JPG))
			{
				return pathWithoutExtension + FILE_EXTENSION_JPG;
			}
			break;
		case ImageEncoding.PNG:
			if (Exists(pathWithoutExtension + FILE_EXTENSION_PNG))
			{
				return pathWithoutExtension + FILE_EXTENSION_PNG;
			}
			break;
		// The .jpg file is checked first, so it is returned even when a .png with the same base
		// name also exists.
		case ImageEncoding.Any:
			if (Exists(pathWithoutExtension + FILE_EXTENSION_JPG))
			{
				return pathWithoutExtension + FILE_EXTENSION_JPG;
			}
			if (Exists(pathWithoutExtension + FILE_EXTENSION_PNG))
			{
				return pathWithoutExtension + FILE_EXTENSION_PNG;
			}
			break;
		}
		return null;
	}

	public static bool Exists(string filePath)
	{
		try
		{
			// An exception inside the check is logged and treated as "not found". Every miss also
			// writes a log line, so frequent probing for optional files makes the log noisy.
			if (File.Exists(GetCombinedPath(AppRootDevicePath, filePath)))
			{
				return true;
			}
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: File not found:" + ex.Message);
		}
		Debug.Log("DrarodexIO: File not found:" + GetCombinedPath(AppRootDevicePath, filePath));
		return false;
	}

	public static DateTime GetLastWriteTime(string path)
	{
		var result = DateTime.MinValue;
		try
		{
			if (File.Exists(GetCombinedPath(AppRootDevicePath, path)))
			{
				// File.GetLastWriteTime returns local time. A missing file or an error leaves
				// DateTime.MinValue, which callers can compare against to detect "no file".
				result = File.GetLastWriteTime(GetCombinedPath(AppRootDevicePath, path));
			}
		}
		catch (Exception)
		{
			Debug.Log("DrarodexIO: Error getting the lastWriteFile time of: " + GetCombinedPath(AppRootDevicePath, path));
		}
		return result;
	}

	public static bool Delete(string path)
	{
		var success = true;
		try
		{
			// Deleting a file that does not exist is reported as success; only an exception gives
			// false.
			if (File.Exists(GetCombinedPath(AppRootDevicePath, path)))
			{
				File.Delete(GetCombinedPath(AppRootDevicePath, path));
			}
		}
		catch (Exception ex)
		{
			success = false;
			Debug.Log("DrarodexIO: Deleting file failed: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Deleting file failed msg: " + ex.Message);
		}
		return success;
	}

	public static bool CreateEmptyFile(string path)
	{
		var success = true;
		try
		{
			// File.Create truncates an existing file to zero length, and Dispose releases the
			// handle at once so the file can be opened again.
			File.Create(GetCombinedPath(AppRootDevicePath, path)).Dispose();
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Failed to create file: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Failed to create file msg: " + ex.Message);
			success = false;
		}
		return success;
	}

	public static bool Rename(string pathFrom, string pathTo)
	{
		var success = true;
		try
		{
			// File.Move in this form throws when the target already exists, so the Secure write
			// methods delete the target before renaming.
			File.Move(GetCombinedPath(AppRootDevicePath, pathFrom), GetCombinedPath(AppRootDevicePath, pathTo));
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Renaming Failed: " + ex.Message);
			Debug.Log("DrarodexIO: Renaming From: " + pathFrom);
			Debug.Log("DrarodexIO: Renaming To: " + pathTo);
			success = false;
		}
		return success;
	}

	public static bool SecureWriteText(string fullPath, string content)
	{
		// The content goes to "<path>_tmp" first, so a failed write leaves the existing file
		// untouched. The result of Delete is ignored. If Rename fails, the new content remains in
		// the _tmp file and the method returns false.
		var path = $"{fullPath}_tmp";
		var result = WriteText(path, content);
		if (result)
		{
			Delete(fullPath);
			result = Rename(path, fullPath);
		}
		return result;
	}

	public static bool WriteText(string path, string content)
	{
		var success = true;
		try
		{
			// WriteAllText creates or overwrites the file, but the parent folder must already
			// exist; CreateDirectory can create it first.
			File.WriteAllText(GetCombinedPath(AppRootDevicePath, path), content);
		}
		catch (Exception ex)
		{
			success = false;
			Debug.Log("DrarodexIO: Failed to write data, path: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Failed to write data, because: " + ex.Message);
		}
		return success;
	}

	public static string ReadText(string path)
	{
		string result = null;
		try
		{
			// Any read error, including a missing file, is logged and gives null rather than an
			// exception.
			result = File.ReadAllText(GetCombinedPath(AppRootDevicePath, path));
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Error reading file: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Error reading file msg: " + ex.Message);
		}
		return result;
	}

	public static bool SecureWriteBytes(string fullPath, byte[] content)
	{
		// This follows the same temp-file, delete and rename sequence as SecureWriteText, but for
		// byte content.
		var path = $"{fullPath}_tmp";
		var result = WriteBytes(path, content);
		if (result)
		{
			Delete(fullPath);
			result = Rename(path, fullPath);
		}
		return result;
	}

	public static bool WriteBytes(string path, byte[] content)
	{
		var success = true;
		try
		{
			File.WriteAllBytes(GetCombinedPath(AppRootDevicePath, path), content);
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Error writing file: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Error writing file msg: " + ex.Message);
			success = false;
		}
		return success;
	}

	public static byte[] ReadBytes(string path)
	{
		byte[] result = null;
		try
		{
			result = File.ReadAllBytes(GetCombinedPath(AppRootDevicePath, path));
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Error reading file: " + GetCombinedPath(AppRootDevicePath, path));
			Debug.Log("DrarodexIO: Error reading file msg: " + ex.Message);
		}
		return result;
	}

	public static FileStream CreateFileStream(string path)
	{
		Debug.Log("DrarodexIO: CreateFileStream: " + path);
		FileStream result = null;
		try
		{
			// FileMode.Create truncates an existing file. The caller owns the returned stream and
			// must dispose it; null means it could not be opened.
			result = new FileStream(GetCombinedPath(AppRootDevicePath, path), FileMode.Create);
		}
		catch (Exception ex)
		{
			Debug.Log("DrarodexIO: Error creating filestream: " + path);
			Debug.Log("DrarodexIO: Error creating filestream msg: " + ex.Message);
		}
		return result;
	}

	public static FileStream ReadFileStream(string path)
	{
		if (!Exists(path))
		{
			return null;
		}
		// Only the existence check guards this call, so an error while opening the file is thrown
		// to the caller.
		return new FileStream(GetCombinedPath(AppRootDevicePath, path), FileMode.Open, FileAccess.Read);
	}

	[Serializable]
	public class RawTexture
	{
		public byte[] TextureRaw;

		public int Height;

		public int Width;

		public TextureFormat RawTextureFormat;

		public bool compressed;
	}

	public enum ImageEncoding
	{
		/// <summary>
		/// Any is written as JPG on export, and on lookup it tries .jpg before .png.
		/// </summary>
		Any,
		PNG,
		JPG
	}
}
