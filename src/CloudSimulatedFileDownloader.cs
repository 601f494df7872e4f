/*
 * Downloader with fixed answers that stores nothing: LoadFile reports failure with no content and
 * error NONE, and SaveFile reports success. ExistsFile and DeleteFile both return false. TEST_PATH
 * only builds a folder path under the project's data path.
 */
using UnityEngine;
using System;
using System.Collections;

public class CloudSimulatedFileDownloader : IFileDownloader
{
    

	public CloudSimulatedFileDownloader()
    {

    }

    public static string TEST_PATH
    {
        get
        {
            return Application.dataPath + "/CloudSimulator/";
        }
    }

    public IEnumerator LoadFile(string fileName, Action<bool, string, LoadErrorType> onResult = null)
    {
        string fileContent = null;

        if (onResult != null)
        {
            onResult(false, fileContent, LoadErrorType.NONE);
        }

        yield return null;
    }

    public IEnumerator SaveFile(string fileName, string fileContent, Action<bool> onResult = null)
    {  
        if (onResult != null)
        {
            onResult(true);
        }
        yield return null;
    }

    public bool ExistsFile(string fileName)
    {    
        string fileContent = null;

        bool result = !string.IsNullOrEmpty(fileContent);

        return result;
    }

    public bool DeleteFile(string fileName)
    {
        return false;
    }
}
