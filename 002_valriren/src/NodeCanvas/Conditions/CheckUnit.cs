/*
 * Base for mission conditions that count unit events. It listens to the global unit event feed and
 * counts events of the chosen kind from units that a subclass accepts in IsTargetUnit. It reports
 * success once the count reaches targetNumber.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Name("")]
	[Category("")]
	public class CheckUnit:CheckMissionBase
	{
		public int targetNumber;
		protected int current;
		public UnitEvent eventCheck = UnitEvent.UnitDead;

		protected override bool DoCheck()
		{
			return current >= targetNumber;
		}

		protected override string OnInit()
		{
			UnitManager.OnUnitEventCallback += OnUnitEvent;
			return base.OnInit();
		}

		protected void OnDestroy()
		{
			UnitManager.OnUnitEventCallback -= OnUnitEvent;
		}

		protected void OnUnitEvent(UnitEventInfo info)
		{
			BaseUnit unit = info.sender;
			if (null == unit)
			{
				return;
			}
			
			if (eventCheck != info.unitEvent)
			{
				return;
			}
			// Units with neither a tag nor an id are never counted.
			if (string.IsNullOrEmpty(unit.Tag) && string.IsNullOrEmpty(unit.id))
			{
				return;
			}

			if (!IsTargetUnit(unit))
			{
				return;
			}
			
			current++;
			// Once the goal is met, the handler unsubscribes and clamps current, so Text shows at
			// most, for example, 3/3.
			if (current >= targetNumber)
			{
				UnitManager.OnUnitEventCallback -= OnUnitEvent;
				current = targetNumber;
			}
		}

		protected virtual bool IsTargetUnit(BaseUnit unit)
		{
			// The default accepts no unit, so a subclass must override this to count anything.
			return false;
		}

		public override string Text()
		{
			if (NeedShowNumber)
			{
				return ColorText(text, current+"/"+targetNumber);
			}
			else
			{
				return text;
			}
		}

		protected override bool NeedShowNumber
		{
			get
			{
				// When mShowInCondition is off, numbers always show; otherwise they show only
				// while current passes the comparison with mConditionValue.
				if (!mShowInCondition)
					return true;
				else 
					return SiegeCompratison.Check<int>(mCompType, current, mConditionValue);
			}
		}
	}
}
