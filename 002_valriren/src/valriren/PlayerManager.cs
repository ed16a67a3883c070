/*
 * Keeps the per-level registry of Player components and identifies the local player. Players add
 * and remove themselves through OnPlayerCreate and OnPlayerDestroy from their Awake and OnDestroy.
 * Initialize replaces the list with every Player found in the scene and then chooses the local
 * player by game type. The static accessors return null or zero when no instance exists, the list
 * accessors hand out copies, and touch events go to the player whose id matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using valriren.GameServer.Models;

namespace valriren
{
	public class PlayerManager : LevelSingleton<PlayerManager>
    {
        #region member variables
        protected List<Player> m_players = new List<Player>();            
        protected Player m_localPlayer;
        #endregion

        #region member properties
        /// <summary>
        /// Returns a new array on each read; changing it does not alter the registry.
        /// </summary>
        static public Player[] players
        {
            get
            {
                if (Instance == null)
                {
                    return null;
                }
                return Instance.m_players.ToArray();
            }
        }

        /// <summary>
        /// Another copy, as a List, for callers that need one.
        /// </summary>
        static public List<Player> playerList
        {
            get
            {
                if (Instance == null)
                {
                    return null;
                }
                List<Player> pl = new List<Player>();
                pl.AddRange(Instance.m_players);
                return pl;
            }
        }

        /// <summary>
        /// Uses Unity's object truthiness, so a destroyed manager also yields null.
        /// </summary>
        static public Player localPlayer
        {
            get
            {
                if (!Instance)
                {
                    return null;
                }

                return Instance.m_localPlayer;
            }
        }

        static public int playerCount
        {
            get
            {
                if (Instance == null)
                {
                    return 0;
                }

                return Instance.m_players.Count;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Each lookup returns the first match in list order, or null.
        /// </summary>
        static public Player GetPlayer(PlayerTag pt)
        {
            if (Instance == null)
            {
                return null;
            }

            foreach(Player p in Instance.m_players)
            {
                if(p.playerTag == pt)
                {
                    return p;
                }
            }
            return null;
        }

        static public Player GetPlayer(int id)
        {
            if (Instance == null)
            {
                return null;
            }

            foreach (Player p in Instance.m_players)
            {
                if (p.id == id)
                {
                    return p;
                }
            }
            return null;
        }

        static public Player GetPlayer(string tagStr)
        {
            if (Instance == null)
            {
                return null;
            }

            foreach (var player in Instance.m_players)
            {
                if (player.playerTagStr.CompareTo(tagStr) == 0)
                {
                    return player;
                }
            }

            return null;
        }

        #endregion

        #region Initalize
        /// <summary>
        /// InitPlayer rescans the scene, so players whose Awake ran before the manager existed,
        /// when OnPlayerCreate had no effect, are still included. The local player is chosen only
        /// after that list is complete.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            
            InitPlayer();
            InitLocalPlayer();

            UniLog.Log("PlayerManager Initialize");
        }

        protected override void CleanUp()
        {
            m_players.Clear();
            m_localPlayer = null;

            base.CleanUp();            
        }


        /// <summary>
        /// Clears first, so entries added by OnPlayerCreate are replaced by the scan result rather
        /// than duplicated.
        /// </summary>
        protected void InitPlayer()
        {
            m_players.Clear();

            Player[] players = FindObjectsOfType<Player>();
            m_players.AddRange(players);
        }

        public void InitLocalPlayer()
        {
            m_localPlayer = null;
            // Synchronous PvP picks the player whose netId equals the network player id; replays
            // and every other mode pick the player tagged Player. If nothing matches,
            // m_localPlayer stays null.
            if (GameMgr.gameType == GameType.SyncPVP)
            {
                foreach (var p in m_players)
                {
                    if (p.netId == TNManager.playerID)
                    {
                        m_localPlayer = p;
                        break;
                    }
                }
            }
            else if (GameMgr.gameType == GameType.SyncPVP_Replay)
            {
                foreach (var p in m_players)
                {
                    if (p.playerTag == PlayerTag.Player)
                    {
                        m_localPlayer = p;
                        break;
                    }
                }
            }
            else
            {
                if (m_localPlayer == null)
                {
                    foreach (var p in m_players)
                    {
                        if (p.playerTag == PlayerTag.Player)
                        {
                            m_localPlayer = p;
                            break;
                        }
                    }
                }
            }         
        }
        #endregion

        #region Events
        /// <summary>
        /// Also clears the local player when it is the one being destroyed, so localPlayer stops
        /// returning it.
        /// </summary>
        static public void OnPlayerDestroy(Player p)
        {
            if (Instance)
            {
                if (Instance.m_players.Contains(p))
                {
                    Instance.m_players.Remove(p);
                    if (p == Instance.m_localPlayer)
                    {
                        Instance.m_localPlayer = null;
                    }
                }         
            }
        }

        /// <summary>
        /// Ignored when no manager exists yet or the player is already registered.
        /// </summary>
        static public void OnPlayerCreate(Player p)
        {
            if (Instance)
            {
                if (!Instance.m_players.Contains(p))
                {
                    Instance.m_players.Add(p);
                }
            }
        }

        /// <summary>
        /// Matches touch.playerId against Player.id, the integer value of the player tag; only the
        /// first matching player receives the touch.
        /// </summary>
        static public void OnTouch(NetEasyTouch touch)
        {
            if (Instance == null)
            {
                return;
            }

            foreach (var p in Instance.m_players)
            {
                if (p.id == touch.playerId)
                {
                    p.OnTouch(touch);
                    break;
                }
            }
        }
        #endregion
    }
}
