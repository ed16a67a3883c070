/*
 * Empty task with a blank name and category; it adds no behaviour to ActionTask.
 */
using UnityEngine;
using NodeCanvas;
namespace valriren
{
	[Name("")]
	[Category("")]
	public class UnitAction_Corruption : ActionTask
	{
	}
}
