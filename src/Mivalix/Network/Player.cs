namespace Mivalix.Network
{
    /// <summary>
    /// A player of the room as the game sees it, taken from the network layer's PhotonPlayer.
    /// </summary>
    public class Player
    {
        public int ID { get; private set; }

        public string Name { get; private set; }

        public static explicit operator Player(PhotonPlayer player)
        {
            return player == null ? null : new Player { ID = player.ID, Name = player.name };
        }

        /// <summary>
        /// The room's PhotonPlayer with that ID, or null when none has it.
        /// </summary>
        public static PhotonPlayer Find(int id)
        {
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                if (player.ID == id)
                {
                    return player;
                }
            }
            return null;
        }
    }
}
