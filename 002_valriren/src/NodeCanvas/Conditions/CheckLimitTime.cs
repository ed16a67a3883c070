/*
 * Completes once minute*60+second seconds of PvpTime have passed. The clock starts on the first
 * check made after the mission is running and the local player has a team in battle. Text shows
 * the time left, or the elapsed time when countDown is off.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Mission/Time")]
	[Name("Check Limit Time")]
	public class CheckLimitTime : CheckMissionBase
	{
	
		public int minute;
		public int second;
		public bool countDown = true;
		
		private int total;
		private int pt;
		private float mBeginTime;
		private bool _timerNeedBegin = true;
		
		override protected string info {
			get {
				// Recomputes total from the inspector fields so the label is correct before
				// OnInit; 2 minutes 5 seconds gives 125 and shows 02:05.
				total = minute * 60 + second;
				return "<color=#008080ff>Time</color>[<color=#ffa500ff><i>"+(total/60).ToString("d2")+":" + (total%60).ToString("d2")+"</i></color>]";
			}
		}
		
		override protected bool DoCheck ()
		{
			// IsMissionRunning first returns true on the call after gameState reaches Playing, so
			// timing starts at least one check later.
			if (!IsMissionRunning ()) {
				return false;
			}
			if (!PlayerManager.localPlayer || !PlayerManager.localPlayer.teamManager || !PlayerManager.localPlayer.teamManager.HasTeamPutInBattle) {
				return false;
			}
			// The first qualifying call only records the start time and leaves pt at its earlier
			// value, 0 at first, so a total of 0 passes on that call.
			if (_timerNeedBegin) {
				mBeginTime = PvpTime.time;
				_timerNeedBegin = false;
			} else {
				pt = (int)(PvpTime.time - mBeginTime);
			}
			return total <= pt;
		}

		override protected void Terminate ()
		{
		}

		override protected string OnInit ()
		{
			total = minute * 60 + second;
			return base.OnInit ();
		}
		
		public string format(int n) {
			// Negative values show as 00:00, which happens in countdown once pt exceeds total; 125
			// shows as 02:05.
			return n >= 0 ? (n/60).ToString("d2")+":"+(n % 60).ToString("d2") : "00:00";
		}
		
		public override string Text ()
		{		
			return ColorText(text, countDown?format(total - pt):format(pt));
		}
	}

}
