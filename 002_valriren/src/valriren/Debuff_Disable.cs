/*
 * Switches off the owning unit's AI and stops its behaviour tree while the debuff lasts, then
 * turns both back on when it is removed; each step is skipped when the owner or that component is
 * missing.
 */
using NodeCanvas;

namespace valriren
{
	public class Debuff_Disable : Buff
	{
		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			if ((bool)ownerUnit && (bool)ownerUnit.aiOwner)
			{
				ownerUnit.aiOwner.EnableAI(false);
			}
			if ((bool)ownerUnit && (bool)ownerUnit.btOwner)
			{
				ownerUnit.btOwner.StopBehaviour();
			}
		}

		public override void OnBuffRemove()
		{
			if ((bool)ownerUnit && (bool)ownerUnit.aiOwner)
			{
				ownerUnit.aiOwner.EnableAI(true);
			}
			if ((bool)ownerUnit && (bool)ownerUnit.btOwner)
			{
				ownerUnit.btOwner.StartBehaviour();
			}
			base.OnBuffRemove();
		}
	}
}
