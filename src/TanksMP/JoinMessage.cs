using UnityEngine.Networking;

namespace TanksMP
{
    /// <summary>
    ///     Extra network message that is sent from client to server upon connection.
    /// </summary>
    [System.Serializable]
    public class JoinMessage : MessageBase
    {
        /// <summary>
        ///     The prefab index of the selected tank prefab.
        /// </summary>
        public short prefabId;

        /// <summary>
        ///     The player name of the client.
        /// </summary>
        public string playerName;

        public int tank_texture_id;
        /// <summary>
        ///     The player's Rank
        /// </summary>
        public int player_rank;

        /// <summary>
        /// The field order must match Deserialize exactly. Negative ints travel as large packed
        /// uints and cast back unchanged; for example, -1 is sent as 4294967295 and read back as
        /// -1.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)prefabId);
            writer.Write(playerName);
            writer.WritePackedUInt32((uint)tank_texture_id);
            writer.WritePackedUInt32((uint)player_rank);
        }

        public override void Deserialize(NetworkReader reader)
        {
            prefabId = (short)reader.ReadPackedUInt32();
            playerName = reader.ReadString();
            tank_texture_id = (int)reader.ReadPackedUInt32();
            player_rank = (int)reader.ReadPackedUInt32();
        }
    }
}
