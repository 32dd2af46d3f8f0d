namespace Mivalix.Network
{
    /// <summary>
    /// A map to play, as random matching asks for it: its name in the rooms' "map,redEra,blueEra"
    /// form and the number of players a new room for it takes.
    /// </summary>
    public class Scene
    {
        public string SceneName { get; private set; }

        public byte MaxPlayers { get; private set; }

        public Scene(string sceneName, byte maxPlayers)
        {
            SceneName = sceneName;
            MaxPlayers = maxPlayers;
        }
    }
}
