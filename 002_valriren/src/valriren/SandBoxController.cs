/*
 * Drives the sandbox level as a level singleton that the sandbox UI items call into. CreateUnit
 * spawns units at the current player's spawn point and groups them into one Team per player index
 * in playerTeamDict. BattleCommand sends each team toward the other player's spawn point. Other
 * actions clear all units, rotate the active player, toggle the engine pause, and quit to the
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class SandBoxController : LevelSingleton<SandBoxController>
    {
        public SandBoxData data = new SandBoxData();

        protected Dictionary<int, Team> playerTeamDict = new Dictionary<int, Team>();

        /// <summary>
        /// Returns null when players is missing or currentPlayerIndex is out of range.
        /// </summary>
        protected Player currentPlayer
        {
            get
            {
                if (data.players != null && (data.currentPlayerIndex >= 0 && data.currentPlayerIndex < data.players.Length))
                {
                    return data.players[data.currentPlayerIndex];
                }
                return null;
            }
        }

        protected Team currentPlayerTeam
        {
            get
            {
                if (playerTeamDict.ContainsKey(data.currentPlayerIndex))
                {
                    return playerTeamDict[data.currentPlayerIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Kills every unit of each player in PlayerManager, then gives both sandbox teams a null
        /// command.
        /// </summary>
        public void ClearAllUnits()
        {
            Player[] temp_players = PlayerManager.players;
            foreach (Player p in temp_players)
            {
                List<Unit> lst_units = p.playerUnits;
                foreach (var unit in lst_units)
                {
                    unit.Die();
                }
            }

            Team t0 = GetTeam(0);
            if (t0 != null)
                t0.Command(null);

            Team t1 = GetTeam(1);
            if (t1 != null)
                t1.Command(null);
        }

        public void QuitSandBox()
        {
            GameMgr.EnterEarthMemu(true);
        }

        public void SwitchPause()
        {
            PvpEngine.Paused = !PvpEngine.Paused;
        }

        public void SwitchPlayer()
        {
            // Wraps on the number of spawn points rather than players; with two spawn points the
            // index goes 0, 1, 0.
            data.currentPlayerIndex++;

            if (data.currentPlayerIndex >= data.playerSpawnPoint.Length)
            {
                data.currentPlayerIndex = 0;
            }
        }

        public void CreateUnit(UnitIDEnum id)
        {
            if (data != null && data.currentSpawnPoint != null)
            {
                //默认不允许朝向移动时改变，所以在 sandbox 里出兵时需要随机朝向
                GameObject go = data.currentSpawnPoint.SpawnUnitAtRandomPos(PrefabsManager.GetPrefab(id) as Unit, true);
                AddUnitToPlayerTeam(UnitManager.GetUnit(go) as Unit);
            }
        }

        public void UseSkill(SkillIDEnum skillID)
        {
            Player p = PlayerManager.localPlayer;
            if (p != null)
            {
                PlayerSkill skill = p.GetSkill(skillID);
                if (skill != null)
                {
                    skill.Cast(p);
                }
            }
        }

        /// <summary>
        /// Team 0 attacks toward spawn point 1 and team 1 toward spawn point 0. GetSpawnPosition
        /// returns Vector3.zero for a missing spawn point, and that case skips the command.
        /// </summary>
        public void BattleCommand()
        {   
            Team t0 = GetTeam(0);
            Vector3 s1 = GetSpawnPosition(1);
            if (t0 != null && s1 != Vector3.zero)
            {   
                t0.Command(new TeamCommand_MoveAttack(s1));
            }

            Team t1 = GetTeam(1);
            Vector3 s0 = GetSpawnPosition(0);
            if (t1 != null && s0 != Vector3.zero)
            {   
                t1.Command(new TeamCommand_MoveAttack(s0));
            }
        }

        protected Team GetTeam(int index)
        {
            if (playerTeamDict.ContainsKey(index))
            {
                return playerTeamDict[index];
            }

            return null;
        }

        protected Vector3 GetSpawnPosition(int index)
        {
            if (data.playerSpawnPoint != null
                && data.playerSpawnPoint.Length > index && index >= 0)
            {
                return data.playerSpawnPoint[index].transform.position;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// A player's first spawned unit creates its team through teamManager.CreateTeam, and later
        /// units join that team; currentPlayer must be non-null on that first call.
        /// </summary>
        protected void AddUnitToPlayerTeam(Unit u)
        {
            if (currentPlayerTeam != null)
            {
                currentPlayerTeam.AddUnit(u);
            }
            else
            {
                Team t = currentPlayer.teamManager.CreateTeam(u);
                // Assigning through the indexer replaces an entry that exists with a null team;
                // Add covers an index with no entry yet.
                if (playerTeamDict.ContainsKey(data.currentPlayerIndex))
                {
                    playerTeamDict[data.currentPlayerIndex] = t;
                }
                else
                {
                    playerTeamDict.Add(data.currentPlayerIndex, t);
                }
            }
        }
    }
}
