/*
 * Logs the requested state, sets the global game state through GameMgr (Paused by default), and
 * succeeds in the same frame.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Game Controll")]
	public class Action_GameControll : ActionTask
	{
		public GameState gameState = GameState.Paused;
		
		protected override string info
		{
			get
			{
				return "Set GameState=" + gameState.ToString();
			}
		}
		
		protected override void OnExecute()
		{
			UIDebug.Log("Action_GameControll", gameState.ToString());
			GameMgr.SetGameState(gameState);
			EndAction(true);
		}
	}
}
