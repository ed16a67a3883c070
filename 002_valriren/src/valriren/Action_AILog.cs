/*
 * Behaviour-tree action that writes its configured text to the debug console under the commander's
 * name and ends within the same call.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren {
	/// <summary>
	/// Print log info to Debug Console
	/// </summary>
	[Category("#Siege.Commander")]
	[Name("AI Log")]
	public class Action_AILog : CommanderActionTask {

		public string logStr = string.Empty;

		protected override string commandName {
			get {
				return "Log";
			}
		}
		
		protected override string commandInfo {
			get {
				return logStr;
			}
		}

		protected override void OnExecute() {
			UIDebug.Log(aiCommander.commanderName, logStr);
			EndAction();
		}
	}
}
