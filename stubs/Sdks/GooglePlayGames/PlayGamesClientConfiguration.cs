// Stand-in for Google Play Games' client configuration and its builder: only the saved-games switch is used.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        internal bool savedGames;

        public class Builder
        {
            private bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGames = savedGames };
            }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
