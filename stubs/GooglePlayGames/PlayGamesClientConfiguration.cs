// Stand-in for Google Play Games' PlayGamesClientConfiguration and its Builder: the sign-in options, which
// nothing here reads (sign-in refuses whatever they ask).
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequestIdToken()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
