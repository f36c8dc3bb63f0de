/*
 * Groups a user's movie and game line tunnels with a flag saying whether game mode is on; the
 * constructor stores the given arrays directly.
 */
namespace IPLib
{
    public class UserToken
    {
        public LineTunnleToken[] MovieLineTunnels { get; set; }
        public LineTunnleToken[] GameLineTunnels { get; set; }
        public bool IsGameModel { get; set; }
        public UserToken(LineTunnleToken[] movieLineTunnels, LineTunnleToken[] gameLineTunnels, bool isGameModel)
        {
            MovieLineTunnels = movieLineTunnels;
            GameLineTunnels = gameLineTunnels;
            IsGameModel = isGameModel;
        }
    }
}
