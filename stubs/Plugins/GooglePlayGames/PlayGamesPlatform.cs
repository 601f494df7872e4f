// Stand-in for Google Play Games' PlayGamesPlatform: no Play Games service on this machine, so sign-in answers
// "not signed in" (callbacks get false) and achievements fail, as the engine stand-in's OfflineSocialPlatform that it
// extends answers; saved-game calls fail with an authentication error.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : OfflineSocialPlatform
    {
        private static PlayGamesPlatform instance;
        private static PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().Build();

        public static bool DebugLogEnabled;

        private readonly SignedOutSavedGameClient savedGameClient = new SignedOutSavedGameClient();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(configuration);
                }
                return instance;
            }
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            Configuration = config;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
            instance = new PlayGamesPlatform(config);
        }

        /// <summary>Makes this platform the one UnityEngine.Social talks to.</summary>
        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGameClient; }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        /// <summary>Every saved-game request fails: nobody is signed in.</summary>
        private class SignedOutSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void Delete(ISavedGameMetadata metadata)
            {
            }
        }
    }
}
