/*
 * Base class for mission conditions: subclasses supply DoCheck, and OnCheck latches the first true
 * result into a status mask so the task keeps reporting true. It also resolves display text from a
 * localization id, provides Text and ColorText for progress labels, and provides IsMissionRunning
 * to wait for gameplay to start.
 */
using NodeCanvas;
using UnityEngine;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("")]
	[Name("")]
	[Task.AgentType(typeof(Transform))]
	public class CheckMissionBase : ConditionTask
	{
		public string I2ID;
		public string text;
		public bool show = true;
		public int order;
		public bool mShowInCondition;
		public SiegeCompratisonTypes mCompType;
		public int mConditionValue;
		private MissionStatusMask mStatusMask;

		private bool m_start;

		public bool CheckMask (MissionStatusMask m) {
			// True when any bit of m is also set in the mask.
			return (mStatusMask & m) != MissionStatusMask.nothing;
		}

		public void SetMask(MissionStatusMask m) {
			mStatusMask |= m;
		}

		public MissionStatusMask statusMask { get { return mStatusMask; } }

		override protected string OnInit ()
		{
			if (!string.IsNullOrEmpty(I2ID)){
				text = UtilLocalization.GetContent (I2ID);
			}
			return base.OnInit ();
		}

		override protected bool OnCheck () {
			// Once isDone is set, DoCheck is no longer called, so later subclass state cannot undo
			// completion.
			if (CheckMask (MissionStatusMask.isDone)) {
				return true;
			}
			bool value = DoCheck ();
			if (value) {
				SetMask (MissionStatusMask.isDone);
				return true;
			}
			return false;
		}

		void OnDisable ()
		{
			// Gives subclasses a cleanup hook, Terminate, when the task is disabled.
			Terminate ();
		}

		virtual protected bool DoCheck() {
			return false;
		}

		virtual protected void Terminate() {

		}

		public virtual string Text () {
			return string.Empty;
		}

		protected string ColorText (string s1, string s2)
		{
			string color;
			// The single-target counters 0/1 and 1/1 are dropped and only the text is kept; other
			// counts are appended after a space, as in "Kill 2/5".
			if (s2 == "0/1" || s2 == "1/1") {
				color = s1;
			} else {
				color = s1 + " " + s2;
			}
			return color;
		}

		public bool IsMissionRunning() {
			// Returns false on the call that first sees Playing and true on every call after, even
			// if the state later changes.
			if (m_start) {
				return true;
			}
			if (GameMgr.gameState == GameState.Playing) {
				m_start = true;
			}
			return false;
		}

		virtual protected bool NeedShowNumber {
			get { return !mShowInCondition; }
		}
	}
}
