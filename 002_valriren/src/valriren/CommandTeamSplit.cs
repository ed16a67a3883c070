/*
 * Carries a split of swiped teams into a left and a right unit group, sent as unit IDs. The player
 * goes first, then the three int arrays through TNet object serialization, read back in the same
 * order; the as casts yield null for any other stored type. Execute turns the ID arrays back into
 * unit lists with CommandUtil.IDsToUnits before calling the player's team manager.
 */
using System;
using UnityEngine;

namespace valriren
{
    public class CommandTeamSplit : PvpCommand
    {
        public int player;
        public int[] swipedTeamIDs;
        public int[] leftUnitIDs;
        public int[] rightUnitIDs;

        public CommandTeamSplit() { }

        public CommandTeamSplit(int player, int[] swipedTeams, int[] leftUnits, int[] rightUnits)
        {
            this.player = player;
            this.swipedTeamIDs = swipedTeams;
            this.leftUnitIDs = leftUnits;
            this.rightUnitIDs = rightUnits;
        }

        public override void CmdSerialize(System.IO.BinaryWriter writer)
        {
            writer.Write(player);
            TNet.Serialization.WriteObject(writer, swipedTeamIDs);
            TNet.Serialization.WriteObject(writer, leftUnitIDs);
            TNet.Serialization.WriteObject(writer, rightUnitIDs);
        }

        public override void CmdDeserialize(System.IO.BinaryReader reader)
        {
            this.player = reader.ReadInt32();
            swipedTeamIDs = TNet.Serialization.ReadObject(reader) as int[];
            leftUnitIDs = TNet.Serialization.ReadObject(reader) as int[];
            rightUnitIDs = TNet.Serialization.ReadObject(reader) as int[];
        }

        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                // An empty or null ID array reaches Split as a null list.
                p.teamManager.Split(swipedTeamIDs, CommandUtil.IDsToUnits(leftUnitIDs), CommandUtil.IDsToUnits(rightUnitIDs));
            }
        }
    }

}
