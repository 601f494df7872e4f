// Stand-in for the ZipUtility plug-in: extracts a zip archive into a folder with System.IO.Compression,
// overwriting files already there (password-protected archives are not supported).
using System;
using System.IO;
using System.IO.Compression;

public static class ZipUtility
{
	public static void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
	{
		if (!string.IsNullOrEmpty(password))
			throw new NotSupportedException("Password-protected zip archives are not supported.");
		Directory.CreateDirectory(outFolder);
		ZipFile.ExtractToDirectory(archiveFilenameIn, outFolder, true);
	}
}
