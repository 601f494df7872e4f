// Stand-in for Google Play Games' saved-game API (GooglePlayGames.BasicApi.SavedGame): the types the game's cloud
// downloader uses; the client itself (PlayGamesPlatform.SavedGame) fails every request.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged
    }

    /// <summary>
    /// Only IsOpen and Filename exist here; the plug-in's metadata also carries description, played
    /// time and last-modified time.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    /// <summary>
    /// Unlike the plug-in's update, no flags tell which fields were set, so a field the builder
    /// never set just stays null.
    /// </summary>
    public class SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }

        public class Builder
        {
            private string description;
            private byte[] coverImage;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                coverImage = newPngCoverImage;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPngCoverImage = coverImage };
            }
        }
    }
}
