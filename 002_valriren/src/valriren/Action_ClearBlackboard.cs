/*
 * Ends immediately with no blackboard read or write; OnInit only defers to the base class.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren
{
	[Category("#Siege.AI")]
	[Name("Clear Blackboard")]
	public class Action_ClearBlackboard : UnitActionTask 
	{
		protected override string info{
			get { return "ClearBlackboard"; }
		}
		
		protected override string OnInit ()
		{
			return base.OnInit ();
		}
		
		protected override void OnExecute ()
		{
			EndAction();
		}
	}
}
