/*
 * Declares a passive skill with no members of its own, inheriting all behaviour from PassiveSkill.
 */
using UnityEngine;

namespace valriren
{
	public class HaloSkill : PassiveSkill
	{
	}
}
