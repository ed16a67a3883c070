/*
 * A passive skill that carries one extra field, techPointRequire, and has no behaviour of its own.
 */
namespace valriren
{
	public class UnitTechUpgrade : PassiveSkill
	{
		public int techPointRequire;
	}
}
