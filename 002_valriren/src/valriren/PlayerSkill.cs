/*
 * A player-cast skill whose energy cost grows with each completed use and whose target point comes
 * from a tap. Cast stores the user and subscribes HandleOnTouch to UI_TouchOnSkill. The tap queues
 * a CommandPlayerUseSkill with the user's skill index and the tap position, then stops waiting.
 * When the skill completes without being stopped, energy is charged, the use counter rises and any
 * pending tap wait is closed. LoadConfig reads skill and level data, which SyncBlackboardData
 * writes into the behaviour tree blackboard.
 */
using NodeCanvas;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class PlayerSkill : BehaviourTreeSkill
	{
		public int skillLevel = 1;

		[SerializeField]
		protected CampRelationShip m_targetCamp = CampRelationShip.Friend;

		/// <summary>
		/// Starts at 1, so the first use costs exactly costInitFactor.
		/// </summary>
		protected int m_useTimes = 1;

		/// <summary>
		/// Set by StopSkill while the skill is in use and cleared by each UseSkill. When set,
		/// OnSkillComplete skips charging and counting.
		/// </summary>
		private bool m_canceled;

		protected int costInitFactor = 2;

		protected int costIncreaseFactor = 4;

		protected PlayerSkillData skillData;

		protected PlayerSkillLevelData skillLevelData;

		private Player mUser;

		private bool mIsWaiting;

		/// <summary>
		/// An empty default delegate, so OnSkillStart can invoke it without a null check.
		/// </summary>
		public Action<Vector3, float> OnSkillStartCallback = delegate
		{
		};

		public float scope
		{
			get
			{
				// Falls back to 400 when no skill data is loaded.
				return (skillData != null) ? skillData.Scope : 400f;
			}
		}

		public float duration
		{
			get
			{
				return (skillLevelData != null) ? skillLevelData.Duration : 3f;
			}
		}

		public CampRelationShip targetCamp
		{
			get
			{
				return m_targetCamp;
			}
		}

		public override void StopSkill()
		{
			if (isUsing)
			{
				m_canceled = true;
			}
			base.StopSkill();
		}

		public override void UseSkill(Component user, List<GameObject> targetList)
		{
			m_canceled = false;
			base.UseSkill(user, targetList);
		}

		public int energyCost
		{
			get
			{
				// With the defaults 2 and 4, the third use costs 2 + 4 * (3 - 1) = 10.
				return costInitFactor + costIncreaseFactor * (m_useTimes - 1);
			}
		}

		protected override void SyncBlackboardData()
		{
			base.SyncBlackboardData();
			if (BT != null && BT.blackboard != null)
			{
				if (skillData != null)
				{
					BT.blackboard.SetDataValue("Range", skillData.Scope);
					BT.blackboard.SetDataValue("Duration", skillData.Duration);
					BT.blackboard.SetDataValue("Damage", skillData.Damage);
					BT.blackboard.SetDataValue("GuideTime", skillData.GuideTime);
					BT.blackboard.SetDataValue("ShareDamage", skillData.DamageType == 2);
				}
				// Level data is written after skill data, so its Duration and Damage replace the
				// skill-data values under the same keys.
				if (skillLevelData != null)
				{
					BT.blackboard.SetDataValue("Duration", (float)skillLevelData.Duration);
					BT.blackboard.SetDataValue("Damage", (float)skillLevelData.Damage);
					// Percents are stored as whole numbers and written as fractions, e.g. 25
					// becomes 0.25.
					BT.blackboard.SetDataValue("Percent1", (float)skillLevelData.Percent1 / 100f);
					BT.blackboard.SetDataValue("Percent2", (float)skillLevelData.Percent2 / 100f);
				}
			}
		}

		private void UsePlayerEnergy()
		{
			if (playerUser != null)
			{
				playerUser.AddEnergy(-energyCost);
			}
		}

		protected override void OnSkillComplete()
		{
			// A canceled run only clears the in-use flag. It charges no energy, skips base
			// completion and leaves the use counter unchanged.
			if (m_canceled)
			{
				m_isUsing = false;
				return;
			}
			UsePlayerEnergy();
			base.OnSkillComplete();
			// The counter is raised after charging, so this use paid the cost of the previous
			// count.
			m_useTimes++;
			StopWaitSimpleTap();
		}

		protected override void Initialize()
		{
			base.Initialize();
			LoadConfig();
		}

		protected override void CleanUp()
		{
			skillData = null;
			base.CleanUp();
		}

		protected override void LoadConfig()
		{
			base.LoadConfig();
			skillData = PlayerSkillData.Get(this.id);
			if (skillData != null)
			{
				cd = skillData.CD;
				costInitFactor = skillData.InitialValue;
				costIncreaseFactor = skillData.Increment;
			}
			// Only the local player reads a saved level, and a saved 0 is treated as level 1;
			// other users keep the field's current value.
			if (playerUser != null && playerUser.isLocalPlayer)
			{
				skillLevel = GameMgr.Data.playerSkillData.GetSkillLevel(this.id);
				if (skillLevel == 0)
				{
					skillLevel = 1;
				}
			}
			skillLevelData = PlayerSkillLevelData.Get(this.id, skillLevel);
		}

		protected override void OnSkillStart(Vector3 pos)
		{
			base.OnSkillStart(pos);
			OnSkillStartCallback(pos, duration);
		}

		public void Cancel()
		{
			if (mIsWaiting)
			{
				StopWaitSimpleTap();
			}
		}

		public void Cast(Player user)
		{
			mUser = user;
			WaitSimpleTap();
		}

		private void HandleOnTouch(Vector3 pos)
		{
			if (mUser != null)
			{
				int skillIndex = mUser.GetSkillIndex(this);
				PvpEngine.CollectCommand(new CommandPlayerUseSkill(mUser.id, skillIndex, pos));
			}
			StopWaitSimpleTap();
		}

		private void StopWaitSimpleTap()
		{
			mUser = null;
			mIsWaiting = false;
			// Removing a handler that is not subscribed leaves the event unchanged, so this can
			// run again after a tap without harm.
			UI_TouchOnSkill.TouchEnabled = false;
			UI_TouchOnSkill.OnSimpleTapCallback -= HandleOnTouch;
		}

		private void WaitSimpleTap()
		{
			mIsWaiting = true;
			UI_TouchOnSkill.TouchEnabled = true;
			UI_TouchOnSkill.OnSimpleTapCallback += HandleOnTouch;
		}

		public bool IsFriend(Player tar)
		{
			// mUser is set by Cast and cleared by StopWaitSimpleTap, so outside a pending cast
			// these checks return false.
			return mUser && mUser.IsFriend(tar);
		}

		public bool IsEnemy(Player tar)
		{
			return mUser && mUser.IsEnemy(tar);
		}

		public bool IsSelf(Player tar)
		{
			return mUser && mUser == tar;
		}

		public bool IsTarget(Player tar)
		{
			// Any matches every player. Friend, Enemy and Self compare the player against the
			// stored user.
			return m_targetCamp == CampRelationShip.Any
				|| (m_targetCamp == CampRelationShip.Friend && IsFriend(tar))
				|| (m_targetCamp == CampRelationShip.Enemy && IsEnemy(tar))
				|| (m_targetCamp == CampRelationShip.Self && IsSelf(tar));
		}
	}
}
