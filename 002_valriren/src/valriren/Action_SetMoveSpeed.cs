/*
 * Sets the agent unit's move speed to either a fixed value or the mover's originSpeed, then
 * succeeds even when the unit has no mover.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;

namespace valriren{
	[Name("Set Move Speed")]
	[Category("#Siege.Action")]
	public class Action_SetMoveSpeed : UnitActionTask{
		public bool restoreInitialSpeed;
		[HideInInspector]
		public float speed=100;
		protected override string info{
			get{ return string.Format("Set Speed = {0}", restoreInitialSpeed ? "InitialSpeed" : speed.ToString()); }
		}
		
		protected override void OnExecute(){
			if( agentUnit &&  agentUnit.move ){
				agentUnit.move.speed = restoreInitialSpeed ? agentUnit.move.originSpeed : speed;
			}
			EndAction(true);
		}
	}
}
