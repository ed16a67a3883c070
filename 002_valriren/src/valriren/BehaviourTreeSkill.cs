/*
 * Runs a skill by driving a NodeCanvas behaviour tree. UseSkill refuses while cooling down or
 * already in use, then stores user and targets, marks the skill in use, pushes the targets into
 * the blackboard, raises SkillStart and starts the graph with the user as agent. When the graph
 * finishes, OnBehaviorTreeFinished completes the skill, which starts the cooldown.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using System.Collections.Generic;


namespace valriren
{
	public class BehaviourTreeSkill : BaseSkill
	{
		[SerializeField]
		protected BehaviourTree m_behaviorTree 	= null;
		public BehaviourTree BT
		{
			get { return m_behaviorTree; }
			set { m_behaviorTree = value; }
		}


		public override void UseSkill (Component user, List<GameObject> targetList, Vector3 targetPos)
		{
			if (!isUsable || isUsing)
				return;

			m_user = user;
			m_targetObjList = targetList;
			m_targetPos = targetPos;
			m_isUsing = true;

			// The blackboard is filled before the graph starts so the tree reads this use's
			// targets.
			SyncBlackboardData ();
			
			OnSkillStart (targetPos);
			
			StartGraph (user, OnBehaviorTreeFinished);
		}

		public override void StopSkill ()
		{
			if (!isUsing)
				return;

			StopGraph ();
		}

		protected override bool CheckUsable ()
		{
			if (cdPercent < 1 || isUsing)
				return false;
			return true;
		}

		protected override void Initialize ()
		{
			base.Initialize ();

			if (m_behaviorTree)
			{
				// The tree runs once per start and updates every frame, and gets a blackboard of
				// its own below.
				m_behaviorTree.runForever = false;
				m_behaviorTree.updateInterval = 0;
				m_behaviorTree.blackboard = CreateBBInstance(m_behaviorTree.blackboard);
			}
		}
		
		protected void OnBehaviorTreeFinished ()
		{
			OnSkillComplete ();
		}

		#region BehaviourTree interface
		private void StartGraph (Component agent, System.Action callback)
		{
			if (m_behaviorTree == null)
				return;

			m_behaviorTree.StartGraph (agent, callback);
		}

		private void StopGraph ()
		{
			if (m_behaviorTree == null || !m_behaviorTree.isRunning)
				return;

			m_behaviorTree.StopGraph ();
		}
		
		private Blackboard CreateBBInstance (Blackboard originalBB)
		{
			// Outside play mode the original is returned, so no copies are made in the editor.
			if (!UnityEngine.Application.isPlaying)
				return originalBB;
			
			if (originalBB == null)
				return null;
			
			Blackboard bbInstance;
			// A blackboard in the same root hierarchy is used as it is; any other is instantiated
			// and parented under this skill so its values are written only here.
			if (originalBB.transform.root == this.transform.root)
			{
				bbInstance = originalBB;
			}
			else
			{
				bbInstance = (Blackboard)Instantiate(originalBB, this.transform.position, this.transform.rotation);
				bbInstance.transform.parent = this.transform;
			}
			
			return bbInstance;
		}
		#endregion

		protected virtual void SyncBlackboardData ()
		{
			if (BT != null && BT.blackboard != null) 
			{
				// Target is the first list entry, or null for a null or empty list.
				BT.blackboard.SetDataValue("Target", (m_targetObjList == null || m_targetObjList.Count <= 0) ? null : m_targetObjList[0]);
				BT.blackboard.SetDataValue("TargetList", m_targetObjList);
				BT.blackboard.SetDataValue("TargetPosition", m_targetPos);
			}
		}
	}
}
