/*
 * A level element whose unit id is set per instance. Only when it belongs to a battle does it
 * build grid triggers, become targetable and take focus on touch. It never accepts or removes
 * buffs.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class LevelElement : BaseUnit
	{
		public UnitIDEnum elementID = UnitIDEnum.LE_Common;

		public override UnitIDEnum unitID
		{
			get
			{
				return this.elementID;
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			if (battle != null)
			{
				InitGridTrigger();
			}
		}

		protected override void InitMask()
		{
			if (battle != null)
			{
				SetMask(UnitMask.canBeTargeted);
			}
		}

		public override void OnTouchMe(Vector2 touchPos, Player p)
		{
			if (battle != null)
			{
				FocusOnMe(touchPos, p);
			}
			base.OnTouchMe(touchPos, p);
		}

		public override Buff AddBuff(Buff buffPrefab, GameObject sender)
		{
			// Buffs are refused: nothing is attached, and null is returned.
			return null;
		}

		public override void RemoveBuff(Buff buff)
		{
		}
	}
}
