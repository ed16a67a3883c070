/*
 * Posts a guide notification named after the chosen GuideNotifyID, with the owner's agent as
 * sender, then succeeds. Once the game is over it succeeds without posting and disables itself.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using NodeCanvas.Actions;
using Guide;

namespace Guide {
[Category("#Siege.DeprecatedActions")]
[Name("Guide Notify")]
public class Action_GuideNotify : ActionTask {
	public GuideNotifyID notify;
	protected override void OnExecute() {
		if( valriren.GameMgr.isGameOver ){
			this.EndAction(true);
			enabled = false;
			return;
		}

		UniLog.Log("NotificationSend OnExecute : " +  ownerSystem.agent);
		Notify.NotificationCenter.PostNotification(ownerSystem.agent, notify.ToString() );
		EndAction(true);
	}
	protected override string info{
		get{ return "<color=#008080ff>Guide Notify</color>[<color=#ffa500ff><i>" + notify.ToString() + "</i></color>]"; }
	}
}
}
