// Stand-in for Google Play Games' GooglePlayGames.BasicApi.PlayGamesClientConfiguration and its Builder: keeps the options the game sets.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        private PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.savedGames;
        }

        /// <summary>
        /// Only the saved-games flag can be set on this builder; the plug-in's builder also offers
        /// sign-in options.
        /// </summary>
        public class Builder
        {
            internal bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
