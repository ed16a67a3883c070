/*
 * Condition that compares the time since level load against a fixed time using the chosen
 * comparison operator, and checks this on every evaluation. Its label shows the operator, the
 * configured time and, while playing, the current time.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren
{
    [Category("#Siege.Commander")]
    [Name("CheckGameTime")]
    public class CheckGameTime : ConditionTask
    {
        public SiegeCompratisonTypes compareOperation;
        public float time = 10;

        protected override string info
        {
            get
            {
                // Outside play mode there is no running level time, so the current-time part of
                // the label is left blank.
                string timeStr = Application.isPlaying ? UtilConvert.ToTimeString(PvpTime.timeSinceLevelLoad) : string.Empty;
                return string.Format("GameTime {0} \n {1} {2}", timeStr, SiegeCompratison.ToFriendlyString(compareOperation), UtilConvert.ToTimeString(time));
            }
        }

        //Called once.
        protected override string OnInit()
        {
            return base.OnInit();
        }


        //Called once per frame while the condition is active.
        //Return whether the condition is success or failure.
        protected override bool OnCheck()
        {
            return SiegeCompratison.Check(compareOperation, PvpTime.timeSinceLevelLoad, time);
        }
    }
}
