/*
 * Commander action with no members beyond ActionTask's defaults.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren {
    [Name("")]
	[Category("#Siege.Commander")]
	public class Action_Commander_TeamCommand: ActionTask {
	}
}// namespace valriren 
