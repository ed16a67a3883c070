/*
 * Keeps the enemy points on the map in step with the shared opponent list. Start subscribes to
 * AsyncPVPManager's change callback and OnDestroy unsubscribes. Each notification maps every point
 * to the opponent with the matching position, or to null.
 */
using System.Collections.Generic;

using UnityEngine;

using valriren.GameServer.Models;
using timer = System.Timers;

namespace valriren
{
	public class AsyncPVPLevlSelect : MonoBehaviour
	{
        #region __Member Variables__
		
		public UI_AsEnemyPoint[] AsEps;

		public UI_AsMainLandPoint[] AsMps;

		#endregion

		private void Start()
		{
			AsyncPVPManager.OpponentsChangeCallback += OnOpponentsChange;
		}

		private void OnDestroy()
		{
			AsyncPVPManager.OpponentsChangeCallback -= OnOpponentsChange;
		}

		private void OnOpponentsChange( List<Opponent> opponents )
		{
			UpdateOpponentPoints( opponents );
		}

		private void UpdateOpponentPoints( List<Opponent> opponents )
		{
			if ( AsEps == null || AsEps.Length == 0 )
			{
				return;
			}


			// Each positionId must be unique in the list, because Dictionary.Add throws on a
			// repeated key.
			Dictionary<string, Opponent> tmpOp = new Dictionary<string, Opponent>();

			foreach( Opponent op in opponents )
			{
				tmpOp.Add( op.position.positionId, op );
			}

			// The array index is the position key. For example, AsEps[2] gets the opponent whose
			// positionId is "2", and a point with no match is cleared with null.
			for ( int i = 0; i < AsEps.Length; i++ )
			{
				var ep = AsEps[i];
				if ( tmpOp.ContainsKey( i.ToString() ) )
				{
					ep.SetOpponent( tmpOp[ i.ToString() ] );
				}
				else
				{
					ep.SetOpponent( null );
				}
			}

		}

    }
}
