/*
 * Team command that adds a target position to the base team fields. The position is written after
 * base serialization and read after base deserialization, so both sides must keep that order.
 * TeamWork passes the IDs and position to TeamManager.MoveAttack when a manager exists, and
 * ToString appends the position.
 */
#region

using System.IO;
using TNet;
using UnityEngine;

#endregion

namespace valriren {
    public class CommandTeamMoveAttack : CommandTeamBase {
        public Vector3 targetPosition = Vector3.zero;

        public CommandTeamMoveAttack() {
        }

        public CommandTeamMoveAttack(int player, int[] teamIDs, Vector3 targetPosition) {
            this.player = player;
            this.teamIDs = teamIDs;
            this.targetPosition = targetPosition;
        }

        public override void CmdSerialize(BinaryWriter writer) {
            base.CmdSerialize(writer);
            Serialization.Write(writer, targetPosition);
        }

        public override void CmdDeserialize(BinaryReader reader) {
            base.CmdDeserialize(reader);
            targetPosition = Serialization.ReadVector3(reader);
        }

        protected override void TeamWork(TeamManager tm, int[] teamId) {
            if (tm) {
                tm.MoveAttack(teamId, targetPosition);
            }
        }

        public override string ToString() {
            var str = base.ToString() + " targetPosition:" + targetPosition;
            return str;
        }
    }
}
