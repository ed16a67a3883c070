/*
 * Base component for a skill: it holds cooldown, level, user and target state, and leaves starting
 * and stopping to subclasses through the abstract UseSkill and StopSkill. Awake runs Initialize,
 * which loads config, and OnDestroy runs CleanUp. The convenience UseSkill overloads all funnel
 * into the three-argument form, filling missing targets with null and Vector3.zero. A subclass
 * marks the skill in use when it starts it, and calls OnSkillComplete when it ends; that records
 * the use time driving cdPercent, fires SkillCompleteCallback and raises SkillComplete on the user
 * unit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public abstract class BaseSkill : MonoBehaviour
	{
		public string skillName 				= "default skill name";
		/// <summary>
		/// Starts as an empty delegate so it can be invoked with no listener attached.
		/// </summary>
		public System.Action SkillCompleteCallback = delegate() 	{};

		[SerializeField]
		protected SkillIDEnum m_id 				= SkillIDEnum.Default;
		public SkillIDEnum id
		{
			set { m_id = value; }
			get { return m_id; }
		}

		[SerializeField]
		protected float m_cd 					= 5;
		public bool isCD 						{ get { return cdPercent >= 1; } }
		public bool isUsable					{ get { return CheckUsable(); } }
		public bool isUsing						{ get { return m_isUsing; } }

		public float cd							{ get { return m_cd; } set { m_cd = value; } }

		public float castRange 					= 500;

		[SerializeField]
		protected int m_level 					= 1;
		public int level
		{
			get { 
				return m_level; 
			}
			// Config reloads only when the level really changes; assigning the same level does
			// nothing.
			set { 
				if (m_level != value)
				{
					m_level = value;
					LoadConfig();
				}
			}
		}

		protected List<GameObject> m_targetObjList = null;
		protected Vector3 m_targetPos 			= Vector3.zero;

		protected Component m_user;
		protected float m_lastUseTime 			= -1;
		/// <summary>
		/// Ready fraction of the cooldown from 0 to 1; it is 1 with cd 0 or before any use, and
		/// e.g. cd 5 used 2 seconds ago gives 0.4.
		/// </summary>
		public float cdPercent
		{
			get {
				if (cd == 0 || m_lastUseTime < 0)
					return 1;
				return Mathf.Clamp01 ((PvpTime.time - m_lastUseTime) / cd);
			}
		}

		protected bool m_isUsing 				= false;
		protected bool m_inited 				= false;

		/// <summary>
		/// Resolved through UnitManager from the user's GameObject on each read; null when no user
		/// is set.
		/// </summary>
		protected BaseUnit unitUser
		{
			get {
				if (m_user == null)
					return null;
				return UnitManager.GetUnit(m_user.gameObject);
			}
		}
		protected Player playerUser
		{
			get { 
				if (m_user == null)
					return null;
				return m_user as Player;
			}
		}

		protected void Awake ()
		{
			Initialize ();
		}

		protected void OnDestroy()
		{
			CleanUp();
		}
		

		protected virtual void Initialize ()
		{
			LoadConfig ();
			m_inited = true;
		}

		protected virtual void CleanUp()
		{
			// Skips the reset when Initialize never ran or CleanUp already ran.
			if (!m_inited)
				return;

			m_user = null;
			if (m_targetObjList != null)
			{
				m_targetObjList.Clear();
				m_targetObjList = null;
			}
			m_targetPos = Vector3.zero;

			m_lastUseTime  = -1;

			m_isUsing = false;

			m_inited = false;
		}

		#region skill interface
		public virtual void UseSkill (Component user)
		{
			UseSkill (user, null, Vector3.zero);
		}

		public virtual void UseSkill(Component user, Vector3 targetPos)
		{
			UseSkill(user, null, targetPos);
		}

		public virtual void UseSkill (Component user, List<GameObject> targetList)
		{
			UseSkill (user, targetList, Vector3.zero);
		}
		
		/// <summary>
		/// Uses the skill with no user, no targets and a zero position.
		/// </summary>
		public virtual void UseSkill ()
		{
			UseSkill (null);
		}

		public abstract void UseSkill (Component user, List<GameObject> targetList, Vector3 targetPos);
		public abstract void StopSkill ();

		public List<GameObject> GetSkillTargetObjList ()
		{
			return m_targetObjList;
		}

		public Vector3 GetSkillTargetPos ()
		{
			return m_targetPos;
		}

		protected virtual bool CheckUsable ()
		{
			if (cdPercent < 1)
				return false;
			else
				return true;
		}

		protected virtual void OnSkillStart (Vector3 pos)
		{
			if (unitUser)
				unitUser.RaiseUnitEvent(UnitEvent.SkillStart);
		}

		protected virtual void OnSkillComplete ()
		{
			m_isUsing = false;
			// The cooldown is counted from completion, not from the cast.
			m_lastUseTime = PvpTime.time;
			
			if (SkillCompleteCallback != null)
				SkillCompleteCallback ();

			if (unitUser)
				unitUser.RaiseUnitEvent(UnitEvent.SkillComplete);
		}
		#endregion

		protected virtual void LoadConfig ()
		{
		}
	}	
}
