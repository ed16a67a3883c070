/*
 * Unit condition that succeeds while a unit has the buff with the selected id. The unit is either
 * the task's agent or the unit on the target object.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Unit")]
	[NodeCanvas.Name("Check Unit Buff")]
	public class CheckUnitBuff : UnitConditionTask
	{
		public enum CheckTarget
		{
			Agent,
			SpecificObject,
		}

		public CheckTarget checkTarget;
		public BuffIdEnum buffID;

		[HideInInspector]
		public NodeCanvas.Variables.BBGameObject target = new NodeCanvas.Variables.BBGameObject();


		protected override string info
		{
			get
			{
				return string.Format("Check Buff [{0}]", buffID);
			}
		} 

		protected override string OnInit()
		{
			return base.OnInit ();
		}

        /// <summary>
        /// Re-resolved on each access, so a changed target value takes effect on the next check.
        /// Objects without a Unit give null.
        /// </summary>
        protected Unit targetUnit
        {
            get
            {
                switch (checkTarget)
                {
                    case CheckTarget.Agent:
                        return agentUnit;
                    case CheckTarget.SpecificObject:
                        return UnitManager.GetUnit(target.value) as Unit;
                }
                return null;
            }
        }

        protected override bool OnCheck()
        {
            // A missing unit makes the check fail.
            if (targetUnit == null)
            {
                return false;
            }

            Buff buff = targetUnit.GetBuff(buffID);
            return buff != null;
        }

	}
}
