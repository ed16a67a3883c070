/*
 * Carries a player's request to merge teams. CmdSerialize writes player, teamToID, the teamFromIDs
 * array through TNet object serialization, and targetPosition, and CmdDeserialize must read them
 * back in that exact order. Execute looks up the player and hands both team IDs to its team
 * manager; an unknown player does nothing.
 */
using UnityEngine;

namespace valriren
{
    public class CommandTeamMerge : PvpCommand
    {
        public int player;
        public int teamToID;
        public int[] teamFromIDs;
        public Vector3 targetPosition;

        public CommandTeamMerge() { }

        public CommandTeamMerge(int player, int teamToID, int[] teamFromIDs, Vector3 targetPosition)
        {
            this.player = player;
            this.teamToID = teamToID;
            this.teamFromIDs = teamFromIDs;
            this.targetPosition = targetPosition;
        }

        public override void CmdSerialize(System.IO.BinaryWriter writer)
        {
            writer.Write(player);
            writer.Write(teamToID);
            TNet.Serialization.WriteObject(writer, teamFromIDs);
            TNet.Serialization.Write(writer, targetPosition);
        }

        public override void CmdDeserialize(System.IO.BinaryReader reader)
        {
            this.player = reader.ReadInt32();
            this.teamToID = reader.ReadInt32();
            // The as cast leaves null when the stored object is not an int array.
            this.teamFromIDs = TNet.Serialization.ReadObject(reader) as int[];
            this.targetPosition = TNet.Serialization.ReadVector3(reader);
        }

        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                p.teamManager.Merge(teamToID, teamFromIDs);
            }
        }
    }

}
