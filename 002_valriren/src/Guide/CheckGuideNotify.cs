/*
 * Turns true once a named guide notification is posted. OnInit registers OnReceived with the
 * notification center under the notify value's name. The flag it sets is only ever set to true
 * here, so the check stays true after that.
 */
using UnityEngine;
using NodeCanvas;
using valriren;
using Notify;

namespace Guide
{
	[Category("#Siege.Guide")]
	[Name("Check Guide Notify")]
	[Task.AgentType(typeof(Transform))]
	public class CheckGuideNotify : ConditionTask 
	{
		public GuideNotifyID notify;
		private bool m_received;
		
		override protected string OnInit () {
			NotificationCenter.AddObserver(this, notify.ToString(), "OnReceived");
			return base.OnInit();
		}
		
		protected override string info  {
			get {
				return "Check Guide Notify " + notify.ToString();
			}
		}
		
		private void OnReceived(Notification note) 
		{	
			m_received = true;
		}
		
		/// <summary>
		/// Unregisters under the same name used in OnInit, so the center stops calling into this
		/// task.
		/// </summary>
		void OnDisable()
		{
			NotificationCenter.RemoveObserver(this, notify.ToString());
		}
		
		override protected bool OnCheck () {
			return m_received;
		}
	}
}
