/*
 * Reads, writes, checks and deletes Google Play Games saved-game snapshots for the cloud save
 * flow, turning each asynchronous callback API into a Unity coroutine. Each coroutine raises a
 * busy flag, starts the Play Games call, then polls every 0.2 seconds until the matching callback
 * clears the flag and leaves its result in a field. The busy flags, the read buffer and the cached
 * open snapshot are shared by all operations of one instance. isWorking is raised when an
 * operation starts and lowered when it finishes. Saving is refused until CloudManager.synchronized
 * is set, which happens during a load run by CloudManager.
 */
using UnityEngine;
using System;
using System.Collections;

using ElmeNex.Core.Utils;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class CloudAndroidFileDownloader : IFileDownloader
{
    private const string LOG_CLOUD = "LogCloud";


    /// <summary>
    /// Public busy marker that CloudManager.IsDownloaderWorking reads; NonSerialized keeps Unity
    /// from serializing it.
    /// </summary>
    [NonSerialized]
    public bool isWorking;


    /// <summary>
    /// Read once in the constructor; when false, every diagnostic log in this class is skipped.
    /// </summary>
    bool logCloud;
    /// <summary>
    /// Each of these four flags is set just before a Play Games call and cleared only by that
    /// call's callback, which ends the matching polling loop.
    /// </summary>
    bool loging;
    bool openingSavedGame;
    bool readingSavedGame;
    bool saving;
    /// <summary>
    /// The open snapshot is cached between calls. Load, save and exists only reopen it when it is
    /// missing, no longer open or of another name.
    /// </summary>
    ISavedGameMetadata savedGameMetadata;
    /// <summary>
    /// Status of the latest CommitUpdate, set by OnSavedGameWritten and checked by SaveFile after
    /// its wait loop.
    /// </summary>
    SavedGameRequestStatus lastSaveRedquestStatus;
    /// <summary>
    /// Bytes from the latest ReadBinaryData; LoadFile and ExistsFileCoroutine both set it to null
    /// before reading and inspect it afterwards.
    /// </summary>
    byte[] data;
    /// <summary>
    /// A single 0.2 s yield instruction reused by every polling loop instead of creating a new one
    /// at each step.
    /// </summary>
    WaitForSeconds wait;

    
    public CloudAndroidFileDownloader()
    {
        logCloud = Singleton<DebugController>.Instance.ShowLogs(LOG_CLOUD);
        wait = new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Resolves fileName to its text. Reports SERVICE_NOT_AVALIABLE when the user is not signed in
    /// and auto sign-in is off or fails. Reports FILE_NOT_FOUND when the snapshot can't be opened
    /// or reads back empty, and WRONG_FORMAT when the decoded string is empty. On success it
    /// reports true, the text and NONE.
    /// </summary>
    public IEnumerator LoadFile(string fileName, Action<bool, string, LoadErrorType> onResult = null)
    {
        isWorking = true;

        if (!LoggedInGPGS())
        {
            // Any nonzero stored value enables automatic sign-in; with no stored key the default 0
            // leaves it off, so the load fails without prompting.
            bool autoLogin = !( PlayerPrefs.GetInt("GPGSAutoLogin", 0)==0);

            if(  !autoLogin)
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Auto login in Play Games Services is disabled");
                }

                if (onResult != null)
                {
                    onResult(false, null, LoadErrorType.SERVICE_NOT_AVALIABLE);
                }
                isWorking = false;
                yield break;
            }

            loging = true;
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Loging user in Play Games Services");
            }

            // OnLogin only drops the flag; whether sign-in worked is decided by asking the
            // platform again once the loop ends.
            Social.localUser.Authenticate(OnLogin);
            while (loging)
            {
                yield return wait;
            }

            if (!LoggedInGPGS())
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Loging user in Play Games Services failed or canceled");
                }

                if (onResult != null)
                {
                    onResult(false, null, LoadErrorType.SERVICE_NOT_AVALIABLE);
                }
                isWorking = false;
                yield break;
            }
        }

        // A snapshot opened by an earlier call is reused only while it is still open and named
        // fileName; otherwise a new one is opened and replaces it in the field.
        if (savedGameMetadata == null || !savedGameMetadata.IsOpen || savedGameMetadata.Filename != fileName)
        {
            openingSavedGame = true;
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Opening " + fileName + " file");
            }

            // The library settles conflicts with the UseUnmerged strategy. On failure
            // OnSavedGameOpened sets the cached snapshot to null, which the check after the loop
            // relies on.
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseUnmerged, OnSavedGameOpened);
            while (openingSavedGame)
            {
                yield return wait;
            }

            if (savedGameMetadata == null)
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Fail opening " + fileName + " file");
                }

                if (onResult != null)
                {
                    onResult(false, null, LoadErrorType.FILE_NOT_FOUND);
                }

                isWorking = false;
                yield break;
            }

        }

        readingSavedGame = true;
        if (logCloud)
        {
            Debug.Log("[CloudAndroidFileDownloader] Reading saved game");
        }

        data = null;
        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(savedGameMetadata, OnSavedGameDataRead);
        while (readingSavedGame)
        {
            yield return wait;
        }

        // The field is cleared before the read, so it stays null when the read fails.
        if (data == null || data.Length == 0)
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Fail reading saved game data");
            }

            if (onResult != null)
            {
                onResult(false, null, LoadErrorType.FILE_NOT_FOUND);
            }

            isWorking = false;
            yield break;
        }

        if (logCloud)
        {
            Debug.Log("[CloudAndroidFileDownloader] Parsing saved game data");
        }

        
        // Bytes are read back two per char, as GetBytes stored them; e.g. 8 bytes give a
        // 4-character string.
        string savedGame = GetString(data);

        if (string.IsNullOrEmpty(savedGame))
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Fail parsing saved game data");
            }

            if (onResult != null)
            {
                onResult(false, null, LoadErrorType.WRONG_FORMAT);
            }

            isWorking = false;
            yield break;
        }

        if (onResult != null)
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Game loaded!");
            }

            onResult(true, savedGame, LoadErrorType.NONE);
        }

        isWorking = false;
    }

    /// <summary>
    /// Commits fileContent into the snapshot called fileName. Unlike LoadFile it never starts a
    /// sign-in. It fails at once when CloudManager has not marked the cloud as synchronized or when
    /// the user is not signed in.
    /// </summary>
    public IEnumerator SaveFile(string fileName, string fileContent, Action<bool> onResult = null)
    {
        isWorking = true;

        if (!CloudManager.synchronized)
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Fail saving " + fileName + " file, cloud manager not synchronized");
            }

            if (onResult != null)
            {
                onResult(false);
            }

            isWorking = false;
            yield break;
        }

        if (!LoggedInGPGS())
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Fail saving " + fileName + " file, user is not logged");
            }

            if (onResult != null)
            {
                onResult(false);
            }

            isWorking = false;
            yield break;
        }

        if (savedGameMetadata == null || !savedGameMetadata.IsOpen || savedGameMetadata.Filename != fileName)
        {
            openingSavedGame = true;

            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Opening " + fileName + " file");
            }

            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, OnSavedGameOpened);
            while (openingSavedGame)
            {
                yield return wait;
            }

            if (savedGameMetadata == null)
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Fail opening " + fileName + " file");
                }

                if (onResult != null)
                {
                    onResult(false);
                }

                isWorking = false;
                yield break;
            }
        }
            
        saving = true;
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        // The description carries the local time of the save; the latest screenshot, if one
        // exists, becomes the PNG cover image.
        builder = builder.WithUpdatedDescription("Saved game at " + DateTime.Now);
        Texture2D savedImage = GPGSScreenshotsUtil.screenShot;
        if( savedImage != null)
        {
            byte[] pngData = savedImage.EncodeToPNG();
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }

        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        // The text is stored in the two-bytes-per-char layout that GetString reverses on load.
        PlayGamesPlatform.Instance.SavedGame.CommitUpdate(savedGameMetadata, updatedMetadata, GetBytes(fileContent), OnSavedGameWritten);
        while (saving)
        {
            yield return wait;
        }

        // Only a Success status counts as saved; any other status reports false.
        if (lastSaveRedquestStatus != SavedGameRequestStatus.Success)
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Fail saving game " + fileName);
            }

            if (onResult != null)
            {
                onResult(false);
            }

        }
        else
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] " + fileName + " saved!");
            }

            if (onResult != null)
            {
                onResult(true);
            }
        }

        isWorking = false;
    }

    /// <summary>
    /// Returns true as soon as deletion is requested, not when it is done. If the named snapshot is
    /// cached, it is deleted at once and the cache is cleared. Otherwise the snapshot is opened
    /// first and DeleteSavedGame deletes it from the callback, so isWorking stays raised until
    /// then.
    /// </summary>
    public bool DeleteFile(string fileName)
    {
        isWorking = true;
        if (!LoggedInGPGS())
        {
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Fail deleting " + fileName + " file, user is not logged");
            }

            isWorking = false;
            return false;
        }

        if (savedGameMetadata == null || !savedGameMetadata.IsOpen || savedGameMetadata.Filename != fileName)
        {
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, DeleteSavedGame);
        }
        else
        {
            PlayGamesPlatform.Instance.SavedGame.Delete(savedGameMetadata);
            savedGameMetadata = null;
            isWorking = false;
        }
        return true;
    }

    // No vale, se debe llamar a ExistsFileCoroutine
    public bool ExistsFile(string fileName)
    {
        return false;
    }

    /// <summary>
    /// Answers whether fileName holds data by signing in if allowed, opening the snapshot and
    /// reading it; true means the read returned at least one byte. The snapshot stays cached
    /// afterwards, so a following LoadFile for the same name skips reopening it.
    /// </summary>
    public IEnumerator ExistsFileCoroutine(string fileName, Action<bool> onResult = null)
    {
        isWorking = true;

        if (!LoggedInGPGS())
        {
            bool autoLogin = !(PlayerPrefs.GetInt("GPGSAutoLogin", 0) == 0);

            if (!autoLogin)
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Auto login in Play Games Services is disabled");
                }

                if (onResult != null)
                {
                    onResult(false);
                }
                isWorking = false;
                yield break;
            }

            loging = true;
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Loging user in Play Games Services");
            }

            Social.localUser.Authenticate(OnLogin);
            while (loging)
            {
                yield return wait;
            }

            if (!LoggedInGPGS())
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Loging user in Play Games Services failed or canceled");
                }

                if (onResult != null)
                {
                    onResult(false);
                }
                isWorking = false;
                yield break;
            }
        }

        // Reuses the cached snapshot when it is still open and belongs to this name.
        if (savedGameMetadata == null || !savedGameMetadata.IsOpen || savedGameMetadata.Filename != fileName)
        {
            openingSavedGame = true;
            if (logCloud)
            {
                Debug.Log("[CloudAndroidFileDownloader] Opening " + fileName + " file");
            }

            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseUnmerged, OnSavedGameOpened);
            while (openingSavedGame)
            {
                yield return wait;
            }

            if (savedGameMetadata == null)
            {
                if (logCloud)
                {
                    Debug.Log("[CloudAndroidFileDownloader] Fail opening " + fileName + " file");
                }

                if (onResult != null)
                {
                    onResult(false);
                }

                isWorking = false;
                yield break;
            }

        }

        readingSavedGame = true;
        if (logCloud)
        {
            Debug.Log("[CloudAndroidFileDownloader] Reading saved game");
        }

        data = null;
        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(savedGameMetadata, OnSavedGameDataRead);

        while (readingSavedGame)
        {
            yield return wait;
        }

        if (onResult != null)
        {
            onResult(data != null && data.Length > 0);

        }

        isWorking = false;

    }

    /// <summary>
    /// Play Games sign-in is the only condition checked here.
    /// </summary>
    public bool IsSynchronized()
    {
        return LoggedInGPGS();
    }

    bool LoggedInGPGS()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <summary>
    /// The success argument is ignored; callers check IsAuthenticated after the wait instead.
    /// </summary>
    private void OnLogin(bool success)
    {
        loging = false;
    }

    /// <summary>
    /// A failed open clears the cache, so the next call for any name opens a snapshot again.
    /// </summary>
    void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata savedGameMetadata)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            this.savedGameMetadata = savedGameMetadata;
        }
        else
        {
            this.savedGameMetadata = null;
        }
        openingSavedGame = false;
    }

    /// <summary>
    /// Keeps the bytes only on Success, then releases the reading loop.
    /// </summary>
    public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            this.data = data;
        }
        readingSavedGame = false;
    }

    /// <summary>
    /// Records the status for SaveFile; the metadata passed back here is not stored in the cached
    /// field.
    /// </summary>
    void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata savedGameMetadata)
    {
        lastSaveRedquestStatus = status;
        saving = false;
    }

    /// <summary>
    /// Open callback used only by DeleteFile: it deletes the snapshot when the open succeeded and
    /// clears isWorking whatever the status.
    /// </summary>
    private void DeleteSavedGame(SavedGameRequestStatus status, ISavedGameMetadata savedGameMetadata)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            PlayGamesPlatform.Instance.SavedGame.Delete(savedGameMetadata);
        }
        isWorking = false;
    }

    /// <summary>
    /// Copies the string's UTF-16 chars byte for byte, two bytes per char in the machine's byte
    /// order; e.g. a 3-character string becomes 6 bytes.
    /// </summary>
    byte[] GetBytes(string str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Reverses GetBytes: n bytes become n / 2 chars, e.g. 6 bytes give 3 chars.
    /// </summary>
    string GetString(byte[] bytes)
    {
        char[] chars = new char[bytes.Length / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }
}
