using System;
using System.Collections;

/// <summary>
/// A store of named files in the cloud: loads, saves, checks and deletes them. Loads and saves
/// are coroutines that answer through their callback.
/// </summary>
public interface IFileDownloader
{
	IEnumerator LoadFile(string fileName, Action<bool, string, LoadErrorType> onResult = null);

	IEnumerator SaveFile(string fileName, string fileContent, Action<bool> onResult = null);

	bool ExistsFile(string fileName);

	bool DeleteFile(string fileName);
}
