/*
 * Declares an empty Siege audio condition task named "Check Dub".
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;


	[Category("#Siege.Audio")]
	[Name("Check Dub")]
	public class CheckDub : ConditionTask
	{	
	}
