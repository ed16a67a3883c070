/*
 * Carries a player's put-in-team request as player, index and target position, serialized in that
 * order with the position via TNet and read back in the same order. Execute resolves the player
 * through PlayerManager and calls PutInTeam on its team manager with the index and position; an
 * unknown player is ignored.
 */
using UnityEngine;

namespace valriren
{
    public class CommandTeamPutIn : PvpCommand
    {
        public int player;
        public int index;
        public Vector3 targetPosition;

        public CommandTeamPutIn() { }

        public CommandTeamPutIn(int player, int index, Vector3 targetPosition)
        {
            this.player = player;
            this.index = index;
            this.targetPosition = targetPosition;
        }

        public override void CmdSerialize(System.IO.BinaryWriter writer)
        {
            writer.Write(player);
            writer.Write(index);
            TNet.Serialization.Write(writer, targetPosition);
        }

        public override void CmdDeserialize(System.IO.BinaryReader reader)
        {
            this.player = reader.ReadInt32();
            this.index = reader.ReadInt32();
            this.targetPosition = TNet.Serialization.ReadVector3(reader);
        }

        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                p.teamManager.PutInTeam(index, targetPosition);
            }
        }

        public override string ToString()
        {
            // Appends player, index and position to the base command text.
            string str = base.ToString() + " player:" + (int)player + " index:" + (int)index + " targetPosition:" + targetPosition;
            return str;
        }
    }

}
