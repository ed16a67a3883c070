/*
 * Commander action with no members beyond ActionTask's defaults.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren {
    [Name("")]
	[Category("#Siege.Commander")]
	public class Action_Commander_TeamAddUnit: ActionTask {
	}
}// namespace valriren 
