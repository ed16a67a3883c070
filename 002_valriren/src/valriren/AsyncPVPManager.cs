/*
 * Gathers async PvP opponents from the game server and tracks one selected opponent. Both opponent
 * requests feed a single list, which skips any player already held. Each change is broadcast
 * through static callbacks that default to no-op lambdas. Scouting stores the reply in
 * GameMgr.Data.asyncPvpData and switches to the scout system. Raiding sends the selected
 * opponent's id. AsyncPvpData holds the scouted data and answers level lookups.
 */
using System;
using System.Collections.Generic;

using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;

using UnityEngine;

using valriren.GameServer;
using valriren.GameServer.Models;
using Opponent = valriren.GameServer.Models.Opponent;

namespace valriren
{
	public class AsyncPVPManager : LevelSingleton<AsyncPVPManager>
	{
		#region -- NET WORK --

		/// <summary>
		/// These callbacks start as empty lambdas, so they can be invoked without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public static Action<RaidPlayerResponse<CachedSceneData>> RaidPlayerResponseCallback = new Action<RaidPlayerResponse<CachedSceneData>>(
			a => { } );

		public static Action<Opponent, bool> SelectOpponentCallback = new Action<Opponent, bool>( ( a, b ) => { } );

		public static Action<List<Opponent>> OpponentsChangeCallback = new Action<List<Opponent>>(
			a => { } );

		/// <summary>
		/// The list only grows here. Entries are appended when their player.playerId is new and are
		/// never removed.
		/// </summary>
		private List<Opponent> m_opponents = new List<Opponent>();

		private Opponent m_currentOpponent;

		public void UpdateAsyncOpponents()
		{
			UniLog.Log( "UpdataAsyncOpponents" );

			// Both replies go through SaveOpponent, so invasion opponents and ordinary opponents
			// end up merged in one list.
			GameServerAPI.Client.Game<GetInvasionsResponse>( new GetInvasionsRequest(),
				HandleGetInvasionsResponse );

			GameServerAPI.Client.Game<GetOpponentsResponse>( new GetOpponentsRequest(),
				HandleGetOpponentsResponse );
		}

		private void HandleGetInvasionsResponse( GetInvasionsResponse data )
		{
			if ( data == null || data.opponents == null )
			{
				UniLog.Log( "GetInvasionsResponse Response Data is NULL." );
				return;
			}
			
			UniLog.Log( "New Invasions Opponent" );
			SaveOpponent( data.opponents );
		}


		private void HandleGetOpponentsResponse( GetOpponentsResponse data )
		{
			if ( data == null || data.opponents == null )
			{
				UniLog.Log( "UpdataAsyncOpponents Response.data is NULL." );
				return;
			}

			UniLog.Log( "GetOpponentsResponse , Count = " + data.opponents.Count );
			SaveOpponent( data.opponents );
		}

		/// <summary>
		/// Null or empty input returns before any broadcast. Otherwise the callback receives the
		/// whole list, even if nothing new was added. For example, stored A, B plus incoming B, C
		/// appends only C and broadcasts A, B, C.
		/// </summary>
		private void SaveOpponent( List<Opponent> opponents )
		{
			if ( opponents == null || opponents.Count == 0 )
			{
				return;
			}

			string tmp = string.Empty;

			foreach( Opponent op in opponents )
			{
				if ( !HaveOpponent( op.player.playerId ) )
				{

					m_opponents.Add( op );
					
					tmp += GetOpponentDebugStr( op );
				}

			}
			
			UniLog.Log( tmp );

			OpponentsChangeCallback( m_opponents );
		}

		/// <summary>
		/// Linear scan by playerId, so SaveOpponent costs list size times incoming count.
		/// </summary>
		private bool HaveOpponent( string id )
		{
			if ( m_opponents == null || m_opponents.Count == 0 )
			{
				return false;
			}

			foreach( Opponent op in m_opponents )
			{
				if ( op.player.playerId == id )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds "name,playerId,pos[positionId];". SaveOpponent joins these strings into a single
		/// log line for the newly added opponents.
		/// </summary>
		private string GetOpponentDebugStr( Opponent opponent )
		{
			if ( opponent == null )
			{
				return string.Empty;
			}

			return string.Format( "{0},{1},pos[{2}];", opponent.player.name, opponent.player.playerId,
				opponent.position.positionId );
		}


		public void SelectOpponent( Opponent opponent )
		{
			// The test is reference equality, so selecting the same object again fires no events.
			if ( m_currentOpponent == opponent )
			{
				return;
			}

			// Order matters to listeners: the old opponent receives false before the new one
			// receives true.
			if ( m_currentOpponent != null )
			{
				SelectOpponentCallback( m_currentOpponent, false );
			}

			// Passing null sends a deselect for the old opponent and clears m_currentOpponent.
			m_currentOpponent = opponent;
			if ( opponent != null )
			{
				SelectOpponentCallback( opponent, true );
			}
		}

		/// <summary>
		/// The land id goes into both the request and asyncPvpData before the request is sent. The
		/// reply then marks that land as scouted and stores the scouted data. It sets playerInfo
		/// and switches to the scout system on the main base defense map.
		/// </summary>
		public void ScoutPlayer( PlayerInfo playerInfo , int landID )
		{
			ScoutPlayerRequest requset = new ScoutPlayerRequest();
			GameMgr.Data.asyncPvpData.opponentLandId = requset.landId = landID;
			
			GameServerAPI.Client.Game<ScoutPlayerResponse>( requset ,
				response =>
				{
					GameMgr.Data.userLevels.SetLandScout(landID);
					UniLog.LogWarningFormat( "ScoutPlayer:\n{0}", response.ToJson() );
					
					// SaveData runs before SwitchSys, so the scout system gets asyncPvpData
					// already filled from this reply.
					GameMgr.Data.asyncPvpData.SaveData(response);
					
					GameMgr.Data.asyncPvpData.playerInfo = playerInfo;
					GameMgr.SwitchSys( new ScoutSysPara( SiegeConfig.MainBaseDefenseMap , GameMgr.Data.playerBattleData ,
						GameMgr.Data.asyncPvpData ) );
				});
		}

		/// <summary>
		/// Does nothing without a selection. The reply goes to the static
		/// RaidPlayerResponseCallback, so the raid result reaches only its subscribers.
		/// </summary>
		public void RaidSelectedOpponent()
		{
			if ( m_currentOpponent == null )
			{
				return;
			}
			
			RaidPlayer<CachedSceneData> request = new RaidPlayer<CachedSceneData>();
			GameMgr.Data.asyncPvpData.playerInfo = m_currentOpponent.player;
			request.playerId = m_currentOpponent.player.playerId;
			GameServerAPI.Client.Game<RaidPlayerResponse<CachedSceneData>>( request, RaidPlayerResponseCallback );
		}

		public Opponent GetCurrentOpponent()
		{
			return m_currentOpponent;
		}

		#endregion
	}

	/// <summary>
	/// SaveData overwrites the base, rewards, leaders, units and traps from a scout reply.
	/// opponentLandId and playerInfo are set by AsyncPVPManager.
	/// </summary>
	public class AsyncPvpData
	{
		public int opponentLandId;

		public PlayerInfo playerInfo;
		
		public GameServer.Models.Base playerBase;
		
		public Rewards rewards;
		
		public List<GameServer.Models.TeamLeader> opponentLeaders;
		
		public List<UnitInfo> opponentUnits;

		public List<TrapInfo> opponentTraps;

		public void SaveData( ScoutPlayerResponse response )
		{
			if ( response == null )
			{
				return;
			}

			playerBase = response.playerBase;
			this.rewards = response.rewards;
			this.opponentLeaders = response.teamLeaders;
			this.opponentUnits = response.units;
			this.opponentTraps = response.traps;
		}
		
		
		/// <summary>
		/// Ids that are neither a unit nor a trap report level 1. So do ids missing from the
		/// scouted lists.
		/// </summary>
		public int GetLevel( UnitIDEnum id )
		{
			if ( UnitStaticData.IsUnit( id ) )
			{
				return GetUnitLevel( id );
			}
			else if ( TrapStaticData.IsTrap( id ) )
			{
				return GetTrapLevel( id );
			}

			return 1;
		}
		
		/// <summary>
		/// Compares the enum's numeric value with each entry's id, and the first match wins. For
		/// example, an id of value 5 with an entry {id 5, level 3} returns 3.
		/// </summary>
		private int GetUnitLevel( UnitIDEnum id )
		{
			int l;
			if ( opponentUnits != null )
			{
				int i = (int)id;
				int c = opponentUnits.Count;
				for ( l = 0; l < c; l++ )
				{
					if ( i == opponentUnits[l].id )
					{
						return opponentUnits[l].level;
					}
				}
			}

			return 1;
		}

		private int GetTrapLevel( UnitIDEnum id )
		{
			int l;
			if ( opponentTraps != null )
			{
				int i = (int)id;
				int c = opponentTraps.Count;
				for ( l = 0; l < c; l++ )
				{
					if ( i == opponentTraps[l].id )
					{
						return opponentTraps[l].level;
					}
				}
			}

			return 1;
		}

	}
}
