/*
 * Flying unit that cannot attack: flight is set before base setup and attack is cleared after it.
 */
namespace valriren
{
	public class Unit_ArmsButterflyDemon : Unit
	{
		public override UnitIDEnum unitID { get { return UnitIDEnum.AU_ButterflyDemon;} }

		protected override void InitMask ()
		{
			SetMask(UnitMask.canFly);
			base.InitMask ();

			ClearMask(UnitMask.canAttack);
		}
	}
}
