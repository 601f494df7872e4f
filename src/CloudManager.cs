/*
 * Coordinates cloud save loading and storing on top of a Play Games file downloader. A load checks
 * internet access, picks the encrypted or legacy cloud file and decrypts it. It then reads the
 * local save from the memory card and either returns the cloud text or hands both versions to
 * SWCloudConflictSolver. Along the way it sets the static synchronized flag that the downloader's
 * SaveFile requires. A store checks internet access, encrypts the text and writes it under the
 * encrypted name. Every cloud wait runs under a 60-second timer, and InitComponent must run before
 * either path because it creates the downloader, the resolver and the internet checker link.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using JsonFx.Json;

using ObnoNex.Utils;
using ObnoNex.AppManager;

using ElmeNex.Core.Utils;
using ObnoNex.RewardsSystem;

public class CloudManager : MonoBehaviour
{
    const string LOG_CLOUD = "LogCloud";
    const string FILE_NAME_SAVEGAME_CLOUD = "SaveGame.dat";
    const string FILE_NAME_SAVEGAME_CLOUD_ENCRYPTED = "SaveGame2.dat";
    const float TIMEOUT_VALUE = 60;

    const string PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID = "SAVEGAME_CLOUD_ID";


    public static bool synchronized = false; // Mientras no se conecta a cloud no lo considero sincronizado

    IFileDownloader cloudDownloader;
    public SWCloudConflictSolver conflictResolver;

    /// <summary>
    /// loadingSaveGame and savingSaveGame guard their whole coroutine against a second concurrent
    /// run; the other flags hold the state of the step currently awaited.
    /// </summary>
    bool loadingSaveGame;
    bool loadingFileFromCloud;
    bool loadingFromCloudSuccess;
    string cloudFileContent;
    string cloudFileName;
    string solvedConfictFileContent;
    bool savingSaveGame;
    bool savingFileInCloud;
    bool savingInCloudSuccess;
    bool logCloud;


    /// <summary>
    /// Each load starts with WRONG_FORMAT, so if the timer fires before the load callback runs,
    /// this value survives and the load ends as a failure.
    /// </summary>
    private LoadErrorType loadingErrorType = LoadErrorType.WRONG_FORMAT;

    Coroutine loadCoroutine;

    Coroutine storeCoroutine;

    Coroutine loadTimeoutCoroutine;

    Coroutine storeTimeoutCoroutine;

    /// <summary>
    /// Taken from the same GameObject in InitComponent. When it is absent no check runs and
    /// internetOK stays false, so loads and stores end early.
    /// </summary>
    private InternetChecker internetChecker;
    private bool internetChecking;
    private bool internetOK;

    private void OnDestroy()
    {
        if (internetChecker != null)
        {
            internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        }
    }

    /// <summary>
    /// Creating the downloader also initializes and activates Play Games and adds the SWGPGS and
    /// screenshot components to this GameObject.
    /// </summary>
    public void InitComponent()
    {        
        logCloud = Singleton<DebugController>.Instance.ShowLogs (LOG_CLOUD);
        GenerateCloudDownloader();

        conflictResolver = new SWCloudConflictSolver();

        if (internetChecker == null)
        {
            internetChecker = GetComponent<InternetChecker>();
        }
    }

    public void LoadSaveGameOnDemand (Action<string> onResult)
    {

        StartCoroutine(LoadSaveGame(onResult));
    }
    //el flujo del guardado de nube actualmente es:
    //1. Se busca la version que hay guardada en nube.
    //2. Se busca la version que hay guardada en local.
    //3. Se resuelve el conflicto entre las dos versiones/formatos devolviendo un solo resultado de la mejor forma posible desde el punto de vista del usuario (quedándose con la que mas monedas tiene por ejemplo)
    public IEnumerator LoadSaveGame(Action<string> onResult)
    {
        // onResult gets null when a load is already running, when internet is missing, or when the
        // cloud error is WRONG_FORMAT or SERVICE_NOT_AVALIABLE. It gets the cloud text when there
        // is no local save, and the resolver's result otherwise.
        if (logCloud)
        {
            Debug.Log("[CloudManager] Load save game");
        }

        if (loadingSaveGame)
        {
            if (onResult != null)
            {
                onResult(null);
            }
            yield break;
        }

        loadingSaveGame = true;
        loadingFileFromCloud = false;
        loadingFromCloudSuccess = false;

        loadingErrorType = LoadErrorType.WRONG_FORMAT;

        cloudFileContent = null;
        solvedConfictFileContent = null;


        StartInternetChecking();
        // If another check is already running, StartInternetChecking does nothing and this loop
        // waits for that check's result.
        while (internetChecking)
        {
            yield return null;
        }

        if (!internetOK)
        {
            if (onResult != null)
            {
                onResult(null);
            }

            loadingSaveGame = false;
            yield break;
        }

        yield return StartCoroutine(LoadFromCloudProcess());

        string localFileContent = Singleton<DordaTo>.Instance.memoryCard.GetLocalFileContent();
        if (logCloud)
        {
            Debug.Log("[CloudManager] Loaded file from local. fileContent = " + localFileContent);
        }


        if (string.IsNullOrEmpty(localFileContent))
        {
            // En caso de que no exista partida en memoria, reseteamos la clave de cloud para sinconozarlo con la nube
            ResetSaveGameCloudId();
        }

        

        if (logCloud)
        {
            Debug.Log("[CloudManager] Loaded save game from cloud. loadingErrorType = " + loadingErrorType);
        }
           
        // NONE and FILE_NOT_FOUND both mean the cloud answered, so a missing cloud ID is generated
        // here; any other error stops the load.
        if (loadingErrorType == LoadErrorType.NONE || loadingErrorType == LoadErrorType.FILE_NOT_FOUND)
        {                           
            if (string.IsNullOrEmpty(GetSaveGameCloudId()))
            {
                GenerateSaveGameCloudId();
            }
        }
        else
        {
            // Si  es error por otro motivo, no continuamos
            if (onResult != null)
            {
                onResult(null);
            }

            loadingSaveGame = false;
            yield break;
        }

        if (string.IsNullOrEmpty(localFileContent))
        {
            // True when the cloud returned non-empty text with NONE, or when the cloud load failed
            // with FILE_NOT_FOUND. For example, a legacy file rejected by its version leaves empty
            // text after a successful load, so the flag becomes false.
            synchronized = (loadingFromCloudSuccess && !string.IsNullOrEmpty(cloudFileContent) && loadingErrorType == LoadErrorType.NONE) ||
           (!loadingFromCloudSuccess && loadingErrorType == LoadErrorType.FILE_NOT_FOUND);

            //si no existe partida en memoria, devolvemos simplemente lo que haya en nube (que puede ser la partida si existe o null si no hay partida en nube ni local).
            if (onResult != null)
            {
                onResult (cloudFileContent); 
            }

            loadingSaveGame = false;
            yield break;
        }


        if (logCloud)
        {
            Debug.Log("[CloudManager] Start solving conflict");
        }

        // The resolver reports through HandleSolvedConfict; if it never calls back, the null set
        // at the start of the load is returned.
        yield return StartCoroutine(conflictResolver.SolveConflict(localFileContent, cloudFileContent, HandleSolvedConfict));

        synchronized = (loadingFromCloudSuccess && !string.IsNullOrEmpty(cloudFileContent) && loadingErrorType == LoadErrorType.NONE) ||
            (!loadingFromCloudSuccess && loadingErrorType == LoadErrorType.FILE_NOT_FOUND);
           

        if (logCloud)
        {
            Debug.Log("[CloudManager] Finish solving conflict. solvedConfictFileContent = " + solvedConfictFileContent);
        }

        if (onResult != null)
        {
            onResult(solvedConfictFileContent);
        }

        loadingSaveGame = false;
        yield return null;
    }

    /// <summary>
    /// Writes fileContent to the cloud encrypted, always under the encrypted file name. Reports the
    /// downloader's result, or false when a store is already running, internet is missing or the
    /// timer fires.
    /// </summary>
    public IEnumerator StoreSaveGame(string fileContent, Action<bool> onResult = null)
    {
        if (logCloud)
        {
            Debug.Log("[CloudManager] Store save game");
        }

        if (savingSaveGame)
        {
            if (onResult != null)
            {
                onResult(false);
            }
            yield break;
        }

        savingSaveGame = true;

        StartInternetChecking();
        while (internetChecking)
        {
            yield return null;
        }

        if (!internetOK)
        {
            if (onResult != null)
            {
                onResult(false);
            }

            savingSaveGame = false;
            yield break;
        }

        if (logCloud)
        {
            Debug.Log("[CloudManager] Start timeout for store save game");
        }

        // Start timeout checking
        if (storeTimeoutCoroutine != null)
        {
            // A timer left from an earlier store is stopped first so it cannot cut this store
            // short.
            StopCoroutine(storeTimeoutCoroutine);
        }
        storeTimeoutCoroutine = StartCoroutine(StartStoreSaveGameTimeoutChecking());


        savingFileInCloud = true;

        if (logCloud)
        {
            Debug.Log("[CloudManager] Init store save game in cloud");
        }


        string appliedContent = ExternalDataController.EncryptString(fileContent);
        storeCoroutine = StartCoroutine(cloudDownloader.SaveFile(FILE_NAME_SAVEGAME_CLOUD_ENCRYPTED, appliedContent, HandleSaveFileInCloud));
        // Ends when HandleSaveFileInCloud runs or when the timer clears the flag, which leaves
        // savingInCloudSuccess false.
        while (savingFileInCloud)
        {
            yield return null;
        }

        if (onResult != null)
        {
            onResult(savingInCloudSuccess);
        }

        savingSaveGame = false;
        yield return null;
    }



    /// <summary>
    /// Asks the downloader to delete both the legacy and the encrypted cloud file without waiting
    /// for either result.
    /// </summary>
    public void DeleteSaveGame()
    {
        cloudDownloader.DeleteFile(FILE_NAME_SAVEGAME_CLOUD);
        cloudDownloader.DeleteFile(FILE_NAME_SAVEGAME_CLOUD_ENCRYPTED);
    }

    public string GetSaveGameCloudId()
    {
        return PlayerPrefs.GetString(PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID);
    }

    /// <summary>
    /// For the Android downloader the answer is the Play Games sign-in state alone, replacing the
    /// stored-ID check.
    /// </summary>
    public bool IsSynchronized()
    {
        bool result = (!string.IsNullOrEmpty(GetSaveGameCloudId()));
        // Si el downloader es el de android le preguntamos no solo si tiene ID asignado, sino si esta sesionado en googleServices
        if( cloudDownloader is CloudAndroidFileDownloader)
        {
            result = ((CloudAndroidFileDownloader)cloudDownloader).IsSynchronized();
        }

        if (logCloud)
        {
            Debug.Log("[CloudManager] IsSynchronized?. result = " + result);
        }

        return result;
    }

    void GenerateCloudDownloader()
    {
        
        // The Play Games downloader is created unconditionally here.
        GenerateCloudDownloaderAndroid();

        gameObject.AddComponent<SWGPGS>();
        gameObject.AddComponent<GPGSScreenshotsUtil>();
    }

    void GenerateCloudDownloaderAndroid()
    {
		if(logCloud)
			Debug.Log("[CloudManager] Activating Google Play Games");
		// Saved games are enabled in the configuration before the platform instance is initialized
		// and activated.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			// enables saving game progress.
			.EnableSavedGames()
			.Build();
		
		PlayGamesPlatform.InitializeInstance(config);

		if(logCloud)
			PlayGamesPlatform.DebugLogEnabled = true;

		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
        

        cloudDownloader = new CloudAndroidFileDownloader();
    }

    void GenerateCloudDownloaderUnityEditor()
    {
        cloudDownloader = new CloudSimulatedFileDownloader();        
    }

    /// <summary>
    /// Fills cloudFileContent, loadingFromCloudSuccess and loadingErrorType through
    /// HandleLoadFileFromCloud. If the 60-second timer fires first, they keep their reset values.
    /// </summary>
    IEnumerator LoadFromCloudProcess()
    {
        if (logCloud)
        {
            Debug.Log("[CloudManager] Start timeout for loading save game");
        }

        // Start timeout checking
        if (loadTimeoutCoroutine != null)
        {
            // A timer left from an earlier load is stopped so it cannot end this load early.
            StopCoroutine(loadTimeoutCoroutine);
        }
        loadTimeoutCoroutine = StartCoroutine(StartLoadSaveGameTimeoutChecking());

        if (logCloud)
        {
            Debug.Log("[CloudManager] Init loading save game from cloud");
        }

        loadingFileFromCloud = true;

        // The legacy name is the default; HandleExistsFile switches to the encrypted name when
        // that file holds data.
        cloudFileName = FILE_NAME_SAVEGAME_CLOUD;
        

        // Comprobamos si existe el archivo encriptado en la nube, y cual cargamos (el viejo o el encriptado)
        yield return StartCoroutine( ((CloudAndroidFileDownloader)cloudDownloader).ExistsFileCoroutine(FILE_NAME_SAVEGAME_CLOUD_ENCRYPTED, HandleExistsFile));        
        

        // The exists check above casts to the Android downloader and finishes before this line, so
        // cloudFileName already holds the chosen name.
        loadCoroutine = StartCoroutine( cloudDownloader.LoadFile(cloudFileName, HandleLoadFileFromCloud));
        while (loadingFileFromCloud)
        {
            yield return null;
        }

        if (logCloud)
        {
            Debug.Log("[CloudManager] Loaded file from cloud. fileContent = " + cloudFileContent);
        }            
    }

    /// <summary>
    /// When exists is false the choice falls back to ExistsFile, which the Android downloader
    /// answers with false, so the legacy name is used.
    /// </summary>
    void HandleExistsFile(bool exists)
    {
        // Actualizamos el cloudFileNameToLoad en recepcion de info de si el encriptado existe
        cloudFileName = GetCloudFileNameToLoad(exists);
    }

    /// <summary>
    /// Returns null or empty input unchanged. Plain content is treated as legacy JSON and kept only
    /// when its version is below 1.2.0, with a missing version counting as 0.0.0. Encrypted content
    /// is decrypted.
    /// </summary>
    private string GetDecryptedFileContent(string fileContent, string fileCode)
    {
        if (string.IsNullOrEmpty(fileContent))
        {
            // Si no hay contenido no interpretamos un string vacio como encriptado cuando apliquemos la nueva encriptacion por fallo en la anterior
            return fileContent;
        }

        string appliedContent = null;

        if (!ExternalDataController.IsEncryptedFileContent(fileContent))
        {
            // Cargamos el archivo viejo sin encriptar
            if (logCloud)
            {
                Debug.Log("[CloudManager] GetDecryptedFileContent. File content isn't encrypted");
            }

            appliedContent = fileContent;
            
            Dictionary<string, object> state = JsonReader.Deserialize<Dictionary<string, object>>(appliedContent);
            string version = RenneZoUtils.TryGetValue(state, "version", "0.0.0");
            var cloudVersion = new Version(version);
            var checkAgainst = new Version("1.2.0");
            // E.g. version 1.1.9 compares below 1.2.0 and the text is kept, while plain text at
            // 1.2.0 or later is replaced by an empty string.
            if (cloudVersion.CompareTo(checkAgainst) >= 0)
            {
                Debug.LogError("[CloudManager] Error in cloud savegame decryption. Incorrect version");
                appliedContent = string.Empty;
            }
             
            
        }
        else
        {
            // Cargamos la partida encriptada y la desciframos

            if (logCloud)
            {
                Debug.Log("[CloudManager] GetDecryptedFileContent. File content is encrypted");
            }

            appliedContent = ExternalDataController.DecryptString(fileContent);          
        }

        return appliedContent;
    }
    
    /// <summary>
    /// Fires once after 60 seconds and acts only if the cloud load is still pending. It then clears
    /// the results and stops the load coroutine, so the loop in LoadFromCloudProcess exits.
    /// </summary>
    IEnumerator StartLoadSaveGameTimeoutChecking()
    {
        yield return new WaitForSeconds(TIMEOUT_VALUE);

        if (loadingFileFromCloud)
        {
            Debug.LogWarning("[CloudManager] Loading save game TIMEOUT");
            loadingFileFromCloud = false;
            loadingFromCloudSuccess = false;
            cloudFileContent = null;

            if (loadCoroutine != null)
            {
                StopCoroutine(loadCoroutine);
            }
        }
    }


    /// <summary>
    /// The same timer for stores: a pending save is marked failed and its coroutine stopped.
    /// </summary>
    IEnumerator StartStoreSaveGameTimeoutChecking()
    {
        yield return new WaitForSeconds(TIMEOUT_VALUE);

        if (savingFileInCloud)
        {
            Debug.LogWarning("[CloudManager] Storing save game TIMEOUT");
            savingInCloudSuccess = false;
            savingFileInCloud = false;

            if (storeCoroutine != null)
            {
                StopCoroutine(storeCoroutine);
            }
        }
    }


    /// <summary>
    /// Subscribes once per started check; HandleOnInternetCheckerDone unsubscribes, so handlers
    /// don't pile up across checks.
    /// </summary>
    void StartInternetChecking()
    {
        if (internetChecking || internetChecker==null)
        {
            return;
        }

        internetChecking = true;
        internetOK = false;

        internetChecker.OnInternetCheckerDone += HandleOnInternetCheckerDone;
         internetChecker.StartChecking();
    }

    public bool IsDownloaderWorking()
    {
        bool result = false;

        // Reports false for any downloader other than the Android one.
        if (cloudDownloader!=null && cloudDownloader is CloudAndroidFileDownloader)
        {
            result = ((CloudAndroidFileDownloader)cloudDownloader).isWorking;
        }
        return result;
    }

    /// <summary>
    /// The ID is the milliseconds since the Unix epoch, taken from UnbiasedTime, as text; e.g. a
    /// span of 1.5 s would give 1500.
    /// </summary>
    void GenerateSaveGameCloudId()
    {
        System.DateTime date1 = new System.DateTime(1970, 1, 1);
        System.DateTime date2 = UnbiasedTime.Instance.Now();
        System.TimeSpan ts = date2 - date1;

        string saveGameCloudId = ts.TotalMilliseconds.ToString();

        PlayerPrefs.SetString(PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID, saveGameCloudId);

        if (logCloud)
        {
            Debug.Log("[CloudManager] Generated saveGameCloudId. saveGameCloudId = " + saveGameCloudId);
        }
    }

    void ResetSaveGameCloudId()
    {
        PlayerPrefs.SetString(PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID, null);

        if (logCloud)
        {
            Debug.Log("[CloudManager] Reseted saveGameCloudId.");
        }
    }

    string GetCloudFileNameToLoad(bool forceEncrypted = false)
    {
        string result;

        // The encrypted name wins when forced or when the downloader's synchronous ExistsFile says
        // so; otherwise the legacy name is used.
        if (forceEncrypted || cloudDownloader.ExistsFile(FILE_NAME_SAVEGAME_CLOUD_ENCRYPTED))
        {
            result = FILE_NAME_SAVEGAME_CLOUD_ENCRYPTED;
        }
        else
        {
            result = FILE_NAME_SAVEGAME_CLOUD;
        }

        return result;
    }

    void HandleLoadFileFromCloud(bool success, string fileContent, LoadErrorType errorType)
    {
        loadingFromCloudSuccess = success;

        // Decryption runs on failures too; null content passes through GetDecryptedFileContent
        // unchanged.
        cloudFileContent = GetDecryptedFileContent(fileContent, "Cloud");
        
       

        loadingErrorType = errorType;
        // Cleared last so the waiting loop resumes only after all results are stored.
        loadingFileFromCloud = false;
    }

    void HandleSolvedConfict(string fileContent)
    {
        solvedConfictFileContent = fileContent;
    }

   

    void HandleSaveFileInCloud(bool success)
    {
        savingInCloudSuccess = success;
        savingFileInCloud = false;
    }

    void HandleOnInternetCheckerDone(bool hasInternet)
    {
        // Unsubscribes before publishing the result, so each started check delivers one answer.
        internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        internetChecking = false;
        internetOK = hasInternet;
    }

}
