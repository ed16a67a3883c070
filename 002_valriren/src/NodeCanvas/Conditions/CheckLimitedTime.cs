/*
 * Becomes true once minute*60+second seconds of PvpTime have passed since OnInit ran. Unlike
 * CheckLimitTime, it starts timing at init and does not wait for any game or team state.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Time")]
	[Name("Check Limited Time")]
	[Task.AgentType(typeof(Transform))]
	public class CheckLimitedTime: ConditionTask
	{
		public int minute;
		public int second;
		
		private int total;
		private int pt;
		private float beginTime;
		
		override protected string info {
			get {
				total = minute * 60 + second;
				return "<color=#008080ff>Time</color>[<color=#ffa500ff><i>"+(total/60).ToString("d2")+":" + (total%60).ToString("d2")+"</i></color>]";
			}
		}
		
		override protected bool OnCheck () {
			// The cast truncates elapsed time, so with a total of 90 the check first passes after
			// 90 whole seconds.
			pt = (int)(PvpTime.time - beginTime);
			
			return total <= pt;
		}

		void OnDestroy() {

		}

		override protected string OnInit ()
		{
			beginTime = PvpTime.time;
			total = minute * 60 + second;
			return base.OnInit ();
		}
	}
}
