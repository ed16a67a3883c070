/*
 * Declares a debuff with no members of its own; all of its behaviour comes from Buff_CommonValue.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_ArmsTrialXmen : Buff_CommonValue
	{
	}
}
