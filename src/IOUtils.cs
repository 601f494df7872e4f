/*
 * Thin static helpers over System.IO for checking, reading, writing and deleting files. Write
 * methods create the parent directory first and return false when no file name is given or the
 * directory cannot be found afterwards. Read methods report a missing file as null or false
 * instead of throwing.
 */
using System.IO;
using System.Text;

public static class IOUtils
{
	public static bool ExistFile(string filename)
	{
		return File.Exists(filename);
	}

	public static bool ExistDirectory(string path)
	{
		return Directory.Exists(path);
	}

	public static string GetDirectoryName (string path)
	{
		return Path.GetDirectoryName(path);
	}

    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }

	/// <summary>
	/// Does nothing for a null or empty path or a directory that already exists.
	/// </summary>
	public static void CreateDirectory (string path)
	{
		if (!string.IsNullOrEmpty(path))
		{
			if (!ExistDirectory (path))
			{
				Directory.CreateDirectory (path);
			}    
		}
	}

	/// <summary>
	/// A bare name such as "a.txt" has an empty directory part, which fails the existence check, so
	/// it returns false without writing.
	/// </summary>
	public static bool WriteFile(string filename, byte[] data)
	{
		if (!string.IsNullOrEmpty(filename))
		{
			string directory = GetDirectoryName(filename);

			CreateDirectory(directory);

			if (ExistDirectory(directory))
			{
				File.WriteAllBytes(filename, data);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same rules as the byte overload, writing text instead.
	/// </summary>
	public static bool WriteFile(string filename, string data)
	{
		if (!string.IsNullOrEmpty(filename))
		{
			string directory = Path.GetDirectoryName(filename);

			CreateDirectory(directory);

			if (ExistDirectory(directory))
			{
				File.WriteAllText(filename, data);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null for an empty name or a missing file.
	/// </summary>
	public static byte[] ReadBinaryFile(string filename)
	{
		if (!string.IsNullOrEmpty(filename))
		{
			if (ExistFile(filename))
			{
				byte[] data = File.ReadAllBytes(filename);
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// data is set to an empty string first, so callers get an empty string, never null, when this
	/// returns false.
	/// </summary>
	public static bool ReadTextFile(string filename, out string data)
	{
		data = string.Empty;

		if (!string.IsNullOrEmpty(filename))
		{
			if (ExistFile(filename))
			{
				// Read as UTF-8, matching the encoding used by WriteFile.
				data = File.ReadAllText(filename, Encoding.UTF8);
				return true;
			}
		}

		return false;
	}

	public static string CombinePath(string path1, string path2)
	{
		return Path.Combine(path1, path2);
	}

	/// <summary>
	/// A missing file is ignored.
	/// </summary>
	public static void DeleteFile(string filename)
	{
		if (ExistFile(filename))
		{
			File.Delete(filename);
		}
	}
}
