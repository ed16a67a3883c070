/*
 * Defines the player and team commands passed between peers in a PvP match. Each command writes
 * its fields in CmdSerialize and reads them back in the same order in CmdDeserialize. Execute then
 * looks up the player by number and acts through that player's team manager or skills. Commands
 * aimed at existing teams share CommandTeamBase, which serializes the player and team ids first
 * and, once its checks pass, hands off to a TeamWork hook that each subclass overrides.
 */
using System.IO;
using TNet;
using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren {
#region Player Command


    public class CommandInitScene : PvpCommand
    {
        public CachedSceneData m_sceneData;
        
        public CommandInitScene()
        {
        }

        public CommandInitScene(CachedSceneData sceneData)
        {
            m_sceneData = sceneData;
        }

        /// <summary>
        /// Finds the first active AsyncPvpSceneManager in the loaded scenes and passes it the scene
        /// data.
        /// </summary>
        public override void Execute()
        {
            
            AsyncPvpSceneManager sceneManager = UnityEngine.Object.FindObjectOfType<AsyncPvpSceneManager>();
            
            sceneManager.InitScene(m_sceneData);
        }

        /// <summary>
        /// The scene data travels as one JSON string; CmdDeserialize reads that string and parses
        /// it back into CachedSceneData.
        /// </summary>
        public override void CmdSerialize(BinaryWriter writer)
        {
            Serialization.WriteObject(writer, m_sceneData.ToJson());
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            string data = Serialization.ReadObject<string>(reader);
            m_sceneData=data.ToObject<CachedSceneData>(); 
        }
    }


    public class CommandPlayerCreateUnit : PvpCommand
    {
        public int player;
        public UnitIDEnum unitID;

        public CommandPlayerCreateUnit()
        {
        }

        public CommandPlayerCreateUnit(int player, UnitIDEnum unitID)
        {
            this.player = player;
            this.unitID = unitID;
        }

        /// <summary>
        /// Wire layout is the player, then the unit id cast to int, each a 4-byte integer, for 8
        /// bytes in all. The enum is cast back on reading, so its numeric values must agree on both
        /// peers.
        /// </summary>
        public override void CmdSerialize(BinaryWriter writer)
        {
            writer.Write(player);
            writer.Write((int)unitID);
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            player = reader.ReadInt32();
            unitID = (UnitIDEnum)reader.ReadInt32();
        }

        /// <summary>
        /// A player number that does not resolve makes the command do nothing.
        /// </summary>
        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                p.teamManager.CreateUnit(unitID);
            }
        }
    }

    public class CommandPlayerUseSkill : PvpCommand
    {
        public int player;
        public int skillIndex;
        public Vector3 targetPosition;

        public CommandPlayerUseSkill()
        {
        }

        public CommandPlayerUseSkill(int player, int skillIndex, Vector3 targetPosition)
        {
            this.player = player;
            this.skillIndex = skillIndex;
            this.targetPosition = targetPosition;
        }

        /// <summary>
        /// Two ints are followed by the position written through Serialization.Write, and
        /// CmdDeserialize reads them back in that same order.
        /// </summary>
        public override void CmdSerialize(BinaryWriter writer)
        {
            writer.Write(player);
            writer.Write(skillIndex);
            Serialization.Write(writer, targetPosition);
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            player = reader.ReadInt32();
            skillIndex = reader.ReadInt32();
            targetPosition = Serialization.ReadVector3(reader);
        }

        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                // The skill is tested through its implicit bool conversion. currentSkill is set
                // before UseSkill runs, so anything UseSkill reaches already sees the skill as
                // current.
                PlayerSkill skill = p.GetSkill(skillIndex);
                if (skill)
                {
                    p.currentSkill = skill;
                    skill.UseSkill(p, targetPosition);
                }
            }
        }

        public override string ToString()
        {
            string str = base.ToString() + " player:" + player + " skillIndex:" + skillIndex + " targetPosition:" + targetPosition;
            return str;
        }
    }

    #endregion

    #region Team Command

    /// <summary>
    /// Execute runs TeamWork only when the player exists, teamIDs is non-empty and the player has a
    /// team manager.
    /// </summary>
    public class CommandTeamBase : PvpCommand
    {
        public int player;
        public int[] teamIDs;

        public CommandTeamBase()
        {
        }

        public override void CmdSerialize(BinaryWriter writer)
        {
            writer.Write(player);
            Serialization.WriteObject(writer, teamIDs);
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            player = reader.ReadInt32();
            // Because of the as-cast, a value that is not an int[] reads back as null, and Execute
            // then does nothing.
            teamIDs = Serialization.ReadObject(reader) as int[];
        }

        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                if (teamIDs == null || teamIDs.Length <= 0)
                {
                    return;
                }
                var teamManager = p.teamManager;
                if (teamManager != null)
                {
                    TeamWork(teamManager, teamIDs);
                }
            }
        }

        /// <summary>
        /// Example: player 2 with teams 3 and 5 appends " player:2 teamIDs:[ 3 5]", since each id
        /// gets a leading space.
        /// </summary>
        public override string ToString()
        {
            string str = base.ToString() + " player:" + player;
            if (teamIDs != null)
            {
                str += " teamIDs:[";
                foreach (var tid in teamIDs)
                {
                    str += " " + tid;
                }
                str += "]";
            }
            return str;
        }

        /// <summary>
        /// Subclass hook, called only from Execute after its checks and given this command's
        /// teamIDs; the base version does nothing.
        /// </summary>
        protected virtual void TeamWork(TeamManager tm, int[] teamId)
        {
        }
    }

    /// <summary>
    /// Derives from PvpCommand rather than CommandTeamBase, so it skips the team-id checks and
    /// passes unitIDs straight to CommandUtil.IDsToUnits.
    /// </summary>
    public class CommandTeamCreate : PvpCommand
    {
        public int player;
        public int[] unitIDs;

        public CommandTeamCreate()
        {
        }

        public CommandTeamCreate(int player, int[] units)
        {
            this.player = player;
            unitIDs = units;
        }

        public override void CmdSerialize(BinaryWriter writer)
        {
            writer.Write(player);
            Serialization.WriteObject(writer, unitIDs);
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            player = reader.ReadInt32();
            unitIDs = Serialization.ReadObject(reader) as int[];
        }

        public override void Execute()
        {
            Player p = PlayerManager.GetPlayer(player);
            if (p != null)
            {
                p.teamManager.CreateTeam(CommandUtil.IDsToUnits(unitIDs));
            }
        }
    }

    /// <summary>
    /// Stores the target as its MonoID, which each peer resolves through UnitManager.GetUnit when
    /// the command executes.
    /// </summary>
    public class CommandTeamForceAttack : CommandTeamBase
    {
        public int targetID;
        public CommandTeamForceAttack()
        {
        }

        public CommandTeamForceAttack(int player, int[] teamIDs, BaseUnit tar)
        {
            this.player = player;
            this.teamIDs = teamIDs;
            targetID = tar.MonoID;
        }

        /// <summary>
        /// The base fields come first and targetID last, matching CmdDeserialize.
        /// </summary>
        public override void CmdSerialize(BinaryWriter writer)
        {
            base.CmdSerialize(writer);
            writer.Write(targetID);
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            base.CmdDeserialize(reader);
            targetID = reader.ReadInt32();
        }

        protected override void TeamWork(TeamManager tm, int[] teamId)
        {
            // If the target id no longer resolves, the command does nothing.
            if (tm)
            {
                var target = UnitManager.GetUnit(targetID);
                if (target != null)
                {
                    tm.FocusFire(teamId, target);
                }
            }
        }

        public override string ToString()
        {
            string str = base.ToString();
            str += " targetID:" + targetID;
            return str;
        }


    }

    public class CommandTeamForceMove : CommandTeamBase
    {
        public Vector3 targetPosition;
        public CommandTeamForceMove()
        {
        }

        public CommandTeamForceMove(int player, int[] teamIDs, Vector3 targetPosition)
        {
            this.player = player;
            this.teamIDs = teamIDs;
            this.targetPosition = targetPosition;
        }

        /// <summary>
        /// The position is appended after the base fields, and CmdDeserialize reads it back in the
        /// same place.
        /// </summary>
        public override void CmdSerialize(BinaryWriter writer)
        {
            base.CmdSerialize(writer);
            Serialization.Write(writer, targetPosition);
        }

        public override void CmdDeserialize(BinaryReader reader)
        {
            base.CmdDeserialize(reader);
            targetPosition = Serialization.ReadVector3(reader);
        }

        protected override void TeamWork(TeamManager tm, int[] teamId)
        {
            // tm is tested through its implicit bool conversion before ForceMove.
            if (tm)
            {
                tm.ForceMove(teamId, targetPosition);
            }
        }

        public override string ToString()
        {
            string str = base.ToString();
            str += " targetPosition:" + targetPosition;
            return str;
        }
    }


    #endregion
}
