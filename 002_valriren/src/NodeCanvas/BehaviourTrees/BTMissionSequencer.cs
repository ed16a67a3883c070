/*
 * Turns the result of the child sequence into a mission outcome. While mCachedStatus is Resting,
 * children run; a Success, Failure or Error result goes to MissionOver, which saves the result
 * (through the MissionController instance for default missions, or the static SaveMission
 * otherwise) and plays DonePlot or FailPlot. OnEndPlotFinish then marks the node Success. The node
 * reports Running until that point, and Success from then on. Default missions also listen on the
 * static OnConsole hook, which can force victory or failure.
 */
using System;
using NodeCanvas;
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Variables;

namespace NodeCanvas.BehaviourTrees
{
    /// 任务控制器
	[Category("Siege")]
	[Name("Mission Sequencer")]
	[Description("任务控制器")]
	[AddComponentMenu("")]
	[Icon("Sequencer")]
	public class BTMissionSequencer : BTSequencer 
    {
        /// <summary>
        /// Played once the mission is decided: DonePlot after success, FailPlot after failure. If
        /// the chosen tree is unset, the result is finalised at once.
        /// </summary>
        public BehaviourTree DonePlot;
        public BehaviourTree FailPlot;

        /// <summary>
        /// Resting while children decide; Running while the end plot plays; Success after
        /// OnEndPlotFinish, after which every execute returns Success at once.
        /// </summary>
        Status mCachedStatus = Status.Resting;
        valriren.MissionType mMissionType = valriren.MissionType.MT_DEFAULT;
        bool bGameWin = false;
        public enum ConsoleMissionStatus
        {
            Default = 0,
            Victory = 1,
            Fail = 2,
            End = 3
        }
        ConsoleMissionStatus mConsoleMissionStatus = ConsoleMissionStatus.Default;

        /// <summary>
        /// Static hook shared by all instances. true forces victory and false forces failure. It
        /// starts with an empty handler, so invoking it with no subscribers does nothing.
        /// </summary>
        public static Action<bool> OnConsole = (bool a) => { };

        public override void OnGraphStarted()
        {
            base.OnGraphStarted();
            valriren.UIMission uiMission = this.graphAgent.GetComponent<valriren.UIMission>();
            if (uiMission)
            {
                mMissionType = uiMission.m_missionType;
            }

            if(mMissionType == valriren.MissionType.MT_DEFAULT)
            {
                OnConsole += HandleOnConsole;
            }
        }

        /// <summary>
        /// The handler is removed because OnConsole is static and would otherwise keep a reference
        /// to this node.
        /// </summary>
        void OnDestroy()
        {
            if (mMissionType == valriren.MissionType.MT_DEFAULT)
            {
                OnConsole -= HandleOnConsole;
            }
            OnGraphStoped();
        }

		protected override Status OnExecute(Component agent, Blackboard blackboard)
        {
            if(mCachedStatus == Status.Success)
            {
                return Status.Success;
            }

            // A console result is consumed on the next execute: MissionOver decides the mission,
            // and the status is then set to End so the result is acted on once.
            if (mMissionType == valriren.MissionType.MT_DEFAULT)
            {
                if (mConsoleMissionStatus == ConsoleMissionStatus.Victory)
                {
                    MissionOver(true);
                    mConsoleMissionStatus = ConsoleMissionStatus.End;
                }
                else if (mConsoleMissionStatus == ConsoleMissionStatus.Fail)
                {
                    MissionOver(false);
                }
                mConsoleMissionStatus = ConsoleMissionStatus.End;
            }

            if(mCachedStatus == Status.Running)
            {
                return Status.Running;
            }

            // Only reached while Resting. A Running result from the children falls through, and
            // the node still reports Running.
            Status status = base.OnExecute(agent, blackboard);
            if(status == Status.Success)
            {
                MissionOver(true);
            }
            else if(status == Status.Failure || status == Status.Error)
            {
                MissionOver(false);
            }
            
            return Status.Running;
		}


        private void MissionOver(bool bDone)
        {
            // Set first, so that later executes stop running children while the end plot plays.
            mCachedStatus = Status.Running;
            if (mMissionType == valriren.MissionType.MT_DEFAULT)
            {
                valriren.MissionController controller = valriren.MissionController.Instance;
                if(controller)
                    controller.SetLevelAI(false);

                this.bGameWin = bDone;
                if(controller)
                {
                    controller.MainMissionStatus = this.bGameWin ? valriren.MissionStatus.MS_COMPLETED : valriren.MissionStatus.MS_FAILED;
                    controller.SaveMM(this.bGameWin);
                }
            }
            else
            {
                // Non-default missions only save their result. The level AI, the main mission
                // status and the game state are left alone.
                valriren.MissionController.SaveMission(mMissionType, bDone);
            }
            BehaviourTree tree = bDone ? DonePlot : FailPlot;
            if (tree)
            {
                // runForever is cleared so the plot tree ends and calls OnEndPlotFinish instead of
                // looping.
                tree.runForever = false;
                tree.StartGraph(OnEndPlotFinish);
            }
            else
            {
                OnEndPlotFinish();
            }
        }

        private void OnEndPlotFinish()
        {
            if (mMissionType == valriren.MissionType.MT_DEFAULT)
            {
                valriren.GameMgr.SetGameState(bGameWin ? valriren.GameState.STATE_VICTORY : valriren.GameState.STATE_DEFEATED);
                // The level time is cast to int, which truncates it, so 93.7 is stored as 93.
                valriren.LevelManager.Instance.SummaryStat.GameTime = (int)valriren.GameMgr.levelTime;
                if (valriren.MissionController.Instance)
                    valriren.MissionController.Instance.SaveLevel();
            }
            mCachedStatus = Status.Success;
        }

        private void HandleOnConsole(bool bVictory)
        {
            if(bVictory)
            {
                mConsoleMissionStatus = ConsoleMissionStatus.Victory;
            }
            else
            {
                mConsoleMissionStatus = ConsoleMissionStatus.Fail;
            }
            // The handler removes itself, so only the first console result after subscribing
            // counts.
            OnConsole -= HandleOnConsole;
        }
	}
}
