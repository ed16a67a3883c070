/*
 * Declares an action task with an empty name and no behaviour.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
namespace valriren
{
	[Name("")]
	[Category("#Siege.Action")]
	public class Action_SetParams : ActionTask{
	}

}
