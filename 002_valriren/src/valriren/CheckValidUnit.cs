/*
 * Unit condition that succeeds when the target is gone: the object is null or inactive in the
 * hierarchy, or it carries a Unit whose battle data marks it dead.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Unit")]
	[NodeCanvas.Name("Check Unit Unvalid")]
	public class CheckValidUnit : UnitConditionTask
	{
		
		public NodeCanvas.Variables.BBGameObject target = new NodeCanvas.Variables.BBGameObject();

		protected override string info
		{
			get
			{
				return string.Format("Check [{0}] (Dead|Disable|Null)", target.dataName);
			}
		} 

		protected override string OnInit()
		{
			return base.OnInit ();
		}
		

		protected override bool OnCheck()
		{
			if (target.value == null || !target.value.activeInHierarchy)
			{
				return true;
			}
			
			// An active object with no Unit or no battle data counts as valid, so the check fails.
			Unit u = UnitManager.GetUnit(target.value) as Unit;
			if(u!=null && u.battle != null && u.battle.isDead)
				return true;
			return false;
		}

	}
}
