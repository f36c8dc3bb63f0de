/*
 * Binds two IPLib.MultipleLostRange values to the "movies" and "game" keys; Movies is the only
 * property whose name differs from its backing field.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class LossConfigModel
    {
        IPLib.MultipleLostRange movie;
        IPLib.MultipleLostRange game;

        [DataMember(Name = "movies")]
        public IPLib.MultipleLostRange Movies
        {
            get { return movie; }
            set { movie = value; }
        }

        [DataMember(Name = "game")]
        public IPLib.MultipleLostRange Game
        {
            get { return game; }
            set { game = value; }
        }
    }
}
