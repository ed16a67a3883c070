/*
 * Commander build action node that adds nothing beyond its base.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren {
	[Name("Build")]
	[Category("#Siege.Commander")]
	public class Action_Commander_Build : CommanderActionTask {
	}
}
