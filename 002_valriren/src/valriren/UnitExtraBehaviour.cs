/*
 * Base component that links a unit to one condition object and lets that condition trigger an
 * action. The m_type field picks which serialized condition becomes active; a new one is created
 * if the field is empty. Start gathers the unit and battle components first, then sets up the
 * condition, runs its OnStart, and finally runs this component's own OnStart hook. When the
 * condition is met it calls Execute, and subclasses override Execute, Cancel and OnStart to act on
 * the unit. On destroy, the condition gets the chance to unhook its events before all references
 * are cleared.
 */
using UnityEngine;
namespace valriren
{
	public class UnitExtraBehaviour : ZenneRex.UGMonoBehaviour 
	{
        /// <summary>
        /// Caches the transform so that later calls to QuickTransform reuse it.
        /// </summary>
        Transform mCacheTrans;

        public Transform QuickTransform
        {
            get {
                if (mCacheTrans == null)
                {
                    mCacheTrans = transform;
                }
                return mCacheTrans;
            }
        }


        //信息配置
        public UnitExtraConditionType m_type;

        [SerializeField]
        UnitExtraCondition_NoEnemyNearby  m_NoEnemyNearBy;

        [SerializeField]
        UnitExtraCondition_ByTrigger m_ByTrigger;

        [SerializeField]
        UnitExtraCondition_FriendInRange m_FriendInRange;
        
        /// <summary>
        /// The condition chosen by m_type; it stays null until InitCondition runs.
        /// </summary>
        protected UnitExtraCondition m_condition;

		protected BaseUnit m_unitComponent;
		protected BattleComponent m_BattleComponent;

        // Use this for initialization
        void Start ()
        {
			// Components must be found before the condition starts, because the conditions read
			// Unit when they register.
			CheckComponents();
            InitCondition();
			if(m_condition != null)
				m_condition.OnStart();
            OnStart();
		}		

		protected override void OnDestroy()
		{			
			base.OnDestroy();
			if(m_condition != null)
				m_condition.OnDestroy();
            Clear();
		}

        protected void Clear()
        {
            m_FriendInRange = null;
            m_ByTrigger = null;
            m_NoEnemyNearBy = null;
            m_condition = null;
        }

        //初始化事件
		protected void InitCondition()
		{
            // A condition that is already set is kept, so repeated calls do not swap it.
            if (m_condition != null)
                return;
			switch(m_type)
			{
				case UnitExtraConditionType.NoEnemyNearby:
                    {
                        if(m_NoEnemyNearBy == null)
                            m_NoEnemyNearBy = new UnitExtraCondition_NoEnemyNearby();

                        m_condition = m_NoEnemyNearBy;
                    }

					break;
				case UnitExtraConditionType.ByTrigger:
                    {
                        if(m_ByTrigger == null)
                            m_ByTrigger = new UnitExtraCondition_ByTrigger();

                        m_condition = m_ByTrigger;
                    }

					break;
                case UnitExtraConditionType.FriendInRange:
                    {
                        if (m_FriendInRange == null)
                            m_FriendInRange = new UnitExtraCondition_FriendInRange();

                        m_condition = m_FriendInRange;
                    }

                    break;
				default:
					break;
			}
			// Setting the owner gives the condition the behaviour it will call Execute on.
			m_condition.SetOwner(this);
		}

		public BaseUnit Unit
		{
			get{
				return m_unitComponent;
			}
		}

		/// <summary>
		/// Virtual so that subclasses can fetch extra components after the base ones.
		/// </summary>
		protected virtual void CheckComponents()
		{
			if(m_unitComponent == null)
			{
				m_unitComponent = GetComponent<BaseUnit>();
			}
			if(m_BattleComponent == null)
			{
				m_BattleComponent = GetComponent<BattleComponent>();
			}
		}
        #region virtual Functions
        public virtual void OnStart()
        {
    
        }
		/// <summary>
		/// Called by the condition once it is satisfied.
		/// </summary>
		public virtual void Execute()
		{

		}
		public virtual void Cancel()
		{

		}
		#endregion
	}
}
