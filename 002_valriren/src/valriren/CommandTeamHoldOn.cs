/*
 * Team command with no fields of its own: serialization and ToString defer to CommandTeamBase, and
 * TeamWork passes the team IDs to TeamManager.HoldOn, skipping a missing manager. The empty
 * constructor leaves fields for CmdDeserialize to fill.
 */
namespace valriren
{
    public class CommandTeamHoldOn : CommandTeamBase
    {
        public CommandTeamHoldOn()
        {

        }

        public CommandTeamHoldOn(int player, int[] teamIDs)
        {
            this.player = player;
            this.teamIDs = teamIDs;
        }

        public override void CmdSerialize(System.IO.BinaryWriter writer)
        {
            base.CmdSerialize(writer);
        }

        public override void CmdDeserialize(System.IO.BinaryReader reader)
        {
            base.CmdDeserialize(reader);
        }

        protected override void TeamWork(TeamManager tm, int[] teamId)
        {
            if (tm)
                tm.HoldOn(teamId);
        }

        public override string ToString()
        {
            string str = base.ToString();
            return str;
        }
    }
}
