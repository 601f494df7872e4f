using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ElmeNex.Core.Utils;
using JsonFx.Json;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Controls the Statistical Board Data Accquisition by the SW Tester and stores it in json files
/// </summary>
public class SWBoardDataAcquisitionController : PersistentSingleton<SWBoardDataAcquisitionController>
{
    #region Control parameters

    private const string FOLDER_NAME = "StatisticsDataAcquisition";

    [SerializeField] private SWAutoMatcherTesterForDatAcquisition autoMatcherTesterForDatAcquisition;

    public bool autoplay;
    
    /// <summary>
    /// Changes the color probability of the board
    /// </summary>
    public bool changeColorProbability;

    /// <summary>
    /// The percent of color appearance assigned to each color
    /// </summary>
    public List<float> colorProbability;
    
    /// <summary>
    /// Sets the Moves of the test to High
    /// </summary>
    public bool setMovesToMax;
    
    /// <summary>
    /// Saves the data to json file
    /// </summary>
    public bool saveDataToFile;

    /// <summary>
    /// Sufix string for the saved file, wil be appended to the end of the filename
    /// </summary>
    public string fileNameSuffix;

    #endregion

    #region Log Variables

    /// <summary>
    /// When the game runs
    /// </summary>
    private DateTime runStarTime;

    /// <summary>
    /// Moves at the beggining of the level
    /// </summary>
    private int startMoves;

    /// <summary>
    /// Filename to save the data
    /// </summary>
    private string filename;

    /// <summary>
    /// Information of the last run
    /// </summary>
    private int movesToWin;

    /// <summary>
    /// List to append all movesl
    /// </summary>
    private List<int> movesToWinList = new List<int>();

    #endregion
    
    #region Public Methods

    /// <summary>
    /// On awake run the game
    /// </summary>
    private void Awake()
    {
        // Keeps the test loop running when the editor or player window loses focus.
        Application.runInBackground = true;

        // Taken once per instance; because the singleton persists across restarts, every file
        // written in a session shares this timestamp.
        runStarTime = DateTime.Now;
        
        RunInit();
    }

    #endregion
    
    #region Private Methods

    /// <summary>
    /// Initializes the tester and events
    /// </summary>
    private void RunInit()
    {
        SubscribeBoardEvents();

        if (autoplay)
        {
            autoMatcherTesterForDatAcquisition.Init();
        }
    }

    /// <summary>
    /// Subscribes to the Board and Logic Events
    /// </summary>
    private void SubscribeBoardEvents()
    {
        // The end of free fall is taken as the end of a run; it unsubscribes right away, so each
        // run is counted once.
        Match3Logic.OnFreeFallFinished += RunCompleted;
        Match3Logic.OnShowBoard += HandleOnShowBoard;
        Match3Logic.OnWinGame += OnWinGame;
    }

    /// <summary>
    /// Changes the moves to a number between 10 and 20 when winning a game
    /// </summary>
    private void OnWinGame()
    {
        ((LoseMoves) Match3Manager.Instance.LoseCondition).RemainingMoves = UnityEngine.Random.Range(10, 20);
    }

    /// <summary>
    /// When the board shows, setup the possibility of making changes to the match
    /// </summary>
    /// <param name="arg1"></param>
    /// <param name="arg2"></param>
    private void HandleOnShowBoard(float arg1, float arg2)
    {
        if (changeColorProbability)
        {
            Match3Manager.Instance.probabilisticSpawnController.SetCustomColorProbability(colorProbability);
        }
        if (setMovesToMax)
        {
            ((LoseMoves) Match3Manager.Instance.LoseCondition).RemainingMoves = Int32.MaxValue;
        }

        // Read after any override above, so CalculateData measures from the moves actually given.
        startMoves = ((LoseMoves) Match3Manager.Instance.LoseCondition).RemainingMoves;

    }

    /// <summary>
    /// Unsubscribes from the Board and Logic events
    /// </summary>
    private void UnsubscribeBoardEvents()
    {
        Match3Logic.OnFreeFallFinished -= RunCompleted;
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
        Match3Logic.OnWinGame -= OnWinGame;

        if (autoplay)
        {
            autoMatcherTesterForDatAcquisition.Terminate();
        }
    }

    /// <summary>
    /// Run is completed, start next one
    /// </summary>
    private void RunCompleted()
    {
        UnsubscribeBoardEvents();

        CalculateData();

        if (saveDataToFile)
        {
            SaveData();
        }

        // RunInit subscribes again after the reload, so runs repeat without end and each save
        // rewrites the full list.
        RestartScene();
    }

    /// <summary>
    /// Calculates the Moves of the Level from the beginning of the match, using the remaining moves
    /// </summary>
    private void CalculateData()
    {
        // Moves used, for example 20 at the start and 7 left gives 13.
        movesToWin = startMoves - ((LoseMoves)Match3Manager.Instance.LoseCondition).RemainingMoves;

        movesToWinList.Add(movesToWin);
    }

    /// <summary>
    /// Saves the Data to file
    /// </summary>
    private void SaveData()
    {
        string colorpercents = string.Empty;
        // Color percents joined with commas, for example 25,25,50, to make the file name.
        for (int i = 0; i < colorProbability.Count; i++)
        {
            float percent = colorProbability[i];
            if (i != colorProbability.Count - 1)
            {
                colorpercents += percent + ",";
            }
            else
            {
                colorpercents += percent;
            }
        }

        filename = "MovesToWin " + runStarTime.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + " " + BlackBoard.Instance.chapterName + " Level " + (BlackBoard.Instance.LevelNumber + BlackBoard.Instance.LevelNumberToStart).ToString() + " " + colorpercents + " " + fileNameSuffix;

        // Two levels above the Assets folder, outside the Unity project.
        string folderPath = Path.Combine(new DirectoryInfo(Application.dataPath).Parent.Parent.FullName, FOLDER_NAME);
        var infofile = Directory.CreateDirectory(folderPath);

        using (var writer = new JsonWriter(folderPath + "/" + filename + ".json", new JsonWriterSettings() {PrettyPrint = true}))
        {
            writer.Write(movesToWinList);
        }
    }

    /// <summary>
    /// Restarts the scene
    /// </summary>
    private void RestartScene()
    {
        BlackBoard.Instance.isRestart = true;
        LoadingScreen.Instance.LoadScene(SceneManager.GetActiveScene().name, Screen.orientation);
        // Subscribed after LoadScene starts; a single-use handler that removes itself when it
        // runs.
        SceneManager.sceneLoaded += OnSceneRestarted;
    }

    /// <summary>
    /// On scene restarted, run again
    /// </summary>
    /// <param name="arg0"></param>
    /// <param name="loadSceneMode"></param>
    private void OnSceneRestarted(Scene arg0, LoadSceneMode loadSceneMode)
    {
        SceneManager.sceneLoaded -= OnSceneRestarted;
        RunInit();
    }

    #endregion
}
