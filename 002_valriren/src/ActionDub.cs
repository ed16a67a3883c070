/*
 * Declares an empty Siege audio action task named "Action Dub", with no behavior of its own.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;


	[Name("Action Dub")]
	[Category("#Siege.Audio")]
	public class ActionDub : ActionTask
	{
	}
