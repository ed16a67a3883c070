/*
 * Posts a notification named by triggerID, with the owning system's agent as sender, logs the send
 * and succeeds at once. Once the game is over, the task instead succeeds and disables itself
 * without posting.
 */
using UnityEngine;
using NodeCanvas;
namespace Notify
{
	using valriren;

	[Category("#Siege.Action")]
	[Name("Trigger Post Notify")]
	public class Action_TriggerPostNotify : ActionTask
	{
		public NodeCanvas.Variables.BBGameObject	obj = null;
		public string triggerID = string.Empty;
		protected override void OnExecute()
		{
			if (GameMgr.isGameOver)
			{
				EndAction(true);
				enabled = false;
				return;
			}

			UniLog.Log("NotificationSend OnExecute : " + ownerSystem.agent);
			NotificationCenter.PostNotification(ownerSystem.agent, triggerID);
			EndAction(true);
		}

		protected override string info
		{
			get
			{
				return "<color=#008080ff>Trigger Notify</color>[<color=#ffa500ff><i>" + triggerID + "</i></color>]";
			}
		}
	}
}
