/*
 * Holds a unit's combat state: hit points, armor, a list of weapons with one selected, the current
 * enemy, buff factors and attack timing. An attack starts in UpdateAttack once the enemy is
 * attackable and the cooldown has run out. The animation callbacks subscribed in OnEnable then
 * call ReleaseAttack, which either fires projectiles or hits the enemy directly through the
 * enemy's GetHit. Incoming damage goes through GetHit, which applies the damage factor table,
 * armor and the receive factor, and then HpChange. Update calls Die once finalHp reaches zero, and
 * Die either schedules a reborn or removes the unit. CleanUp resets the per-life state on pool
 * spawn and on pool despawn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren
{
    public class BattleComponent : BaseUnitComponent, IAttacker
    {
        /// <summary>
        /// Starts with two default weapons, and m_weaponIdx picks the active one. The forwarding
        /// properties below index this list without a bounds check.
        /// </summary>
        public List<Weapon> equipments	= new List<Weapon>(){new Weapon(), new Weapon()};
        
        [SerializeField]
        protected int m_weaponIdx = 0;
        
        public bool isInvulnerable = false;
        
        /// <summary>
        /// Base hit points. finalHp and isDead add hpFactor on top of this value.
        /// </summary>
        public float hp	= 100;
        public float armor = 1f;
        public float sightRange = 300f;
        
        [HideInInspector]
        public float lastHpChangeTime = -10f;
        
        public bool destroyOnDead = true;
        
        [HideInInspector]
        public BattleComponent enemy;
        
        [HideInInspector]
        public ArmorType armorType;
        
        [HideInInspector]
        public DamageType damageType;

		[HideInInspector]
		public bool canTactics = true;
        
        /// <summary>
        /// Each of these properties forwards to the currently selected Weapon, so a setter changes
        /// that Weapon object inside the list.
        /// </summary>
        public float damage
        {
            get
            {
                return equipments[m_weaponIdx].damage;
            }
            set
            {
                equipments[m_weaponIdx].damage = value;
            }
        }
        public float attackInterval
        {
            get
            {
                return equipments[m_weaponIdx].attackInterval;
            }
            set
            {
                equipments[m_weaponIdx].attackInterval = value;
            }
        }
        public float attackRange
        {
            get
            {
                return equipments[m_weaponIdx].attackRange;
            }
            set
            {
                equipments[m_weaponIdx].attackRange = value;
            }
        }
        /// <summary>
        /// The fixed-slot getters return 0 when the list is null or too short for the slot, while
        /// the index-based properties have no such guard.
        /// </summary>
        public float attackRange0
        {
            get
            {
                if(equipments == null || equipments.Count < 1)
                {
                    return 0;
                }
                return equipments[0].attackRange;
            }
        }
        public float attackRange1
        {
            get
            {
                if(equipments == null || equipments.Count < 2)
                {
                    return 0;
                }
                return equipments[1].attackRange;
            }
        }

        public float damage0
        {
            get
            {
                if(equipments == null || equipments.Count < 1)
                {
                    return 0;
                }
                return equipments[0].damage;
            }
        }

        public float damage1
        {
            get
            {
                if(equipments == null || equipments.Count < 2)
                {
                    return 0;
                }
                return equipments[1].damage;
            }
        }

        public GameObject projectilePrefab
        {
            get
            {
                return equipments[m_weaponIdx].projectilePrefab;
            }
            set
            {
                equipments[m_weaponIdx].projectilePrefab = value;
            }
        }
        public WeaponType weaponType
        {
            get
            {
                return equipments[m_weaponIdx].weaponType;
            }
            set
            {
                equipments[m_weaponIdx].weaponType = value;
            }
        }
        public Buff hitBuff
        {
            get
            {
                return equipments[m_weaponIdx].hitBuff;
            }
        }
        public float hitBuffProbability
        {
            get
            {
                return equipments[m_weaponIdx].hitBuffProbability;
            }
        }

        [HideInInspector]
        public float m_rebornAfterTime;

        [SerializeField]
        protected float m_fullHp = 0.0f;

        protected float m_bodySize;

        protected bool m_dying = false;

        /// <summary>
        /// The getter adds hpFactor, but the setter writes only the base. For example, m_fullHp 100
        /// with hpFactor 20 reads as 120.
        /// </summary>
        public float fullHp
        { 
            get
            {
                return m_fullHp + hpFactor.value;
            }
            set
            {
                m_fullHp = value;
            }
        }

        /// <summary>
        /// The setter clamps to 0..1 and scales the base m_fullHp only. The getter divides finalHp
        /// by fullHp and returns 1 when fullHp is 0. For example, hp 50, hpFactor 20 and m_fullHp
        /// 100 give 70/120, about 0.58.
        /// </summary>
        public float hpPercent
        {
            set
            {
                float p = Mathf.Clamp01(value);
                hp = m_fullHp * p;
            }
            get
            {
                return fullHp != 0f ? finalHp / fullHp : 1f;
            }
        }

        /// <summary>
        /// Uses finalHp, so a positive hpFactor keeps a unit alive at hp of 0 or below. For
        /// example, hp -10 with hpFactor 20 gives 10, which is alive.
        /// </summary>
        public bool isDead
        {
            get
            {
                return finalHp <= 0.0f;
            }
        }

        public float finalHp
        {
            get
            {
                return hp + hpFactor.value;
            }
        }

        #region Attack
        public float finalDamage
        {
            get
            {
                // For example, weapon damage 10, damageFactor 5 and damagePercentFactor 1.2 give
                // (10+5)*1.2 = 18.
                return (damage + damageFactor.value) * damagePercentFactor.value;
            }
        }

		public bool isRangeWeapon
		{
			get
			{
				return weaponType == WeaponType.Range_All 
					|| weaponType == WeaponType.Range_Air 
					|| weaponType == WeaponType.Range_Ground;
			}
		}

		public float finalArmor
		{
			get
			{
				return armor + armorFactor.value;
			}
		}

		/// <summary>
		/// Scans every equipped weapon, not only the selected one, so a unit counts as air-capable
		/// if any slot is Range_All or Range_Air.
		/// </summary>
		public bool canAttackAirTarget
		{
			get
			{
				bool ret = false;
				for (int i = 0; i < equipments.Count; i++)
				{
					if (equipments[i].weaponType == WeaponType.Range_All || equipments[i].weaponType == WeaponType.Range_Air) {
						ret = true;
						break;
					}
				}
				return ret;

			}
		}
		/// <summary>
		/// The ground check also accepts Melee_Ground, which the air check does not.
		/// </summary>
		public bool canAttackGroundTarget
		{
			get
			{
				bool ret = false;
				for (int i = 0; i < equipments.Count; i++)
				{
                    if (equipments[i].weaponType == WeaponType.Range_All || equipments[i].weaponType == WeaponType.Range_Ground || equipments[i].weaponType == WeaponType.Melee_Ground)
                    {
						ret = true;
						break;
					}
				}
				return ret;
			}
		}

        /// <summary>
        /// Takes the larger of the default active skill's cast range and the selected weapon's
        /// attack range. Without a unit or a skill, this is just attackRange.
        /// </summary>
        public float SkillRange
        {
            get
            {
                float skillRange = attackRange;
                if (unit != null && unit.skillAgent.defaultActiveSkill != null)
                {
                    skillRange = unit.skillAgent.defaultActiveSkill.castRange;
                }
                return Mathf.Max(skillRange, attackRange);
            }
        }

		//attackable parameters
		#region Enemy
		public GameObject enemyObject
		{
			// Resolves the object through UnitManager. An object that is not a registered unit
			// clears the enemy.
			set {
				var u = UnitManager.GetUnit (value);
				if (u) {
					enemy = u.battle;
				} else {
					enemy = null;
				}
			}
			get {
				return enemy ? enemy.gameObject : null;
			}
		}

		public BaseUnit enemyUnit
		{
			get
			{
				return enemy ? UnitManager.GetUnit (enemy.gameObject) : null;
			}
			set
			{
				if (value) {
					enemy = value.battle;
				} else {
					enemy = null;
				}
			}
		}

		/// <summary>
		/// IsAttackable checks liveness, activity, range and friendship only. Targetability and
		/// invisibility are checked in IsValidEnemy, not here.
		/// </summary>
		public bool isCurrentEnemeyAttackable
		{
			get{
				return IsAttackable(enemy);
            }
		}

		public float finalAttackInterval
		{
			// A positive factor divides the interval, and zero or a negative factor stretches it.
			// Interval 2 with factor 2 gives 1, with factor 0 gives 2, and with factor -0.5 gives
			// 2*1.5 = 3.
			get
			{
				return attackSpeedFactor.value > 0 ? attackInterval / attackSpeedFactor.value : attackInterval * (1 - attackSpeedFactor.value);
			}
		}

		public bool isAttackCompleted
		{
			// True only when no enemy is assigned. StopAttack and CleanUp both clear the enemy.
			get
			{
				return enemy == null;
			}
		}

		protected bool isCurrentEnemyValid
		{
			get
			{
				if(enemy == null)
				{
					return false;
				}
				return IsValidEnemy(enemy.gameObject);
			}
		}

		public int weaponIdx 
		{
			// The getter writes the clamped value back, so later direct reads of m_weaponIdx see
			// the corrected index.
			get {
				m_weaponIdx = Mathf.Clamp(m_weaponIdx, 0, equipments.Count - 1);
				return m_weaponIdx;
			}
			set {
				m_weaponIdx = Mathf.Clamp(value, 0, equipments.Count - 1);
			}
		}

		public bool IsValidEnemy(GameObject go)
		{
			var u = UnitManager.GetUnit(go);
			return IsValidEnemy(u);
		}

		/// <summary>
		/// Conditions short-circuit from left to right, so a null unit stops before any member
		/// access. The check reads this unit's playerOwner, so it needs this component's unit to be
		/// set.
		/// </summary>
		public bool IsValidEnemy(BaseUnit u)
		{
			var check = u != null 
						&& PlayerSetting.IsEnemy(unit.playerOwner, u.playerOwner) 
						&& u.battle != null
						&& !u.battle.isDead
						&& u.canBeTargeted 
						&& u.gameObject.activeInHierarchy
						&& !u.isInvisible
						&& CheckWeapon(u);
			return check;
		}

		public bool IsValidFriend(GameObject go)
		{
			var u = UnitManager.GetUnit(go);
			return IsValidFriend(u);
		}

		/// <summary>
		/// Same gate as IsValidEnemy but with a friend relation, and without the invisibility and
		/// weapon-capability checks.
		/// </summary>
		public bool IsValidFriend(BaseUnit u)
		{
			var check = u != null 
						&& PlayerSetting.IsFriend(unit.playerOwner, u.playerOwner) 
						&& u.battle != null
						&& !u.battle.isDead
						&& u.canBeTargeted 
						&& u.gameObject.activeInHierarchy;
			return check;
		}

		private bool CheckWeapon(BaseUnit target)
		{
			if(target == null)
			{
				return false;
			}
			// A flying target needs an air-capable weapon in some slot, and a non-flying target
			// needs a ground-capable one.
			return (canAttackAirTarget && target.isFlyUnit) || (canAttackGroundTarget && !target.isFlyUnit);
		}

		#endregion

		public bool isEnemeyOutOfAttackRange
		{
			get
			{
				// Reports false for an invalid enemy, so an invalid enemy is reported by
				// isEnemeyDeadOrNull rather than here.
				if(isCurrentEnemyValid && !IsInAttackRange(enemy)) 
				{
					return true;
				}
				return false;
			}
		}

		public bool isEnemeyDeadOrNull
		{
			get
			{
				return !isCurrentEnemyValid;
			}
		}

		public bool haveEnemyInAttackRange
		{
			get
			{
				// The cheap sight flag is checked first. After that, each call allocates a new
				// list and scans every unit in sight, checking range before validity.
				if(!unit.hasEnemyUnitInSight)
				{
					return false;
				}

                List<BaseUnit> units = new List<BaseUnit>();
				unit.GetUnitsInSight(ref units);
				for (int i = 0; i < units.Count; i++)
				{
                    BaseUnit u = units[i];
					if(IsInAttackRange(u.battle) && IsValidEnemy(u))
					{
						return true;
					}
				}
				return false;
			}
		}

		public string currentEnemyID
		{
			get
			{
				// Returns null when there is no enemy or the enemy has no unit.
				if(enemy != null && enemy.unit != null)
				{
					return enemy.unit.id;
				}
				return null;
			}
		}

		public bool isAttackState
		{
			get
			{
				return IsAttackable(enemy);
			}
		}

		public bool isUnderAttack
		{
			get
			{
				// A preGetHitedTime of 0, as set by CleanUp, means never hit. For example, after a
				// hit at 10.0, the unit is under attack at 12.0 but not at 12.6.
				float countDown = 2.5f;
				return preGetHitedTime > 0 && (PvpTime.time - preGetHitedTime < countDown);
			}
		}

		public bool isBattleState
		{
			get
			{
				return isAttackState || isUnderAttack;
			}
		}

		public BaseUnit enemyHitMe
		{
			get
			{
				// Returns the last unit that hit this one, but only within 3 seconds of that hit.
				// Both values are recorded by GetHit.
				var counterAttackTime = 3f;
				if(preEnemeyHitMe != null && (PvpTime.time - preGetHitedTime < counterAttackTime))
				{
					return preEnemeyHitMe;
				}
				return null;
			}
		}

        public bool isAttacking { get {return m_isAttacking;} }
        /// <summary>
        /// One HitInfo is reused for every melee hit. HitEnemy refills it through InitParam each
        /// time.
        /// </summary>
        HitInfo hitInfo = new HitInfo();

        float preGetHitedTime	= 0;
        float preAttackTime		= 0;

        BaseUnit preEnemeyHitMe = null;

        bool m_isAttacking 		= false;
        
		bool attackRelease 		= false;
        
        Player m_preAttackerPlayer = null;

        /// <summary>
        /// True means the unit is ready to attack. A dead unit is never ready, and preAttackTime of
        /// 0 or less counts as never attacked. For example, a release at 5 with a final interval of
        /// 1.5 is ready again from 6.5.
        /// </summary>
        public bool isAttackCD
        {
            get
            {
                if (isDead)
                    return false;

                return (PvpTime.time >= preAttackTime + finalAttackInterval || preAttackTime <= 0);
            }
        }
        #endregion

		#region war buffs
		/// <summary>
		/// damageReceiveFactor multiplies damage after armor in GetHit. attackSpeedFactor feeds
		/// finalAttackInterval. The damage and hp factors feed finalDamage and finalHp.
		/// </summary>
		public BuffFactor damageReceiveFactor = new BuffFactor(BuffFactorType.Add, 1f);
		public BuffFactor attackSpeedFactor = new BuffFactor(BuffFactorType.Add, 1f);
		public BuffFactor hpFactor = new BuffFactor(BuffFactorType.Add, 0f);
		public BuffFactor damagePercentFactor = new BuffFactor(BuffFactorType.Add, 1f);
		public BuffFactor damageFactor = new BuffFactor(BuffFactorType.Add, 0f);
        public BuffFactor armorFactor = new BuffFactor(BuffFactorType.Add, 0f);
        public BuffFactor buffTimeFactor = new BuffFactor(BuffFactorType.Max, 0f);

        protected List<DamageFactorArmor> damageFactorArmorList = new List<DamageFactorArmor>();       

		/// <summary>
		/// Returns the default factor when the hit has no source unit. Otherwise it looks up the
		/// table by weapon index, the attacker's unitID and this unit's unitID.
		/// </summary>
		DamageFactorValue GetDamageFactor(HitInfo hitInfo)
        {
            if (hitInfo == null || (hitInfo.from == null || hitInfo.from.unit == null))
            {
                return DamageFactorValue.defaultFactor;
            }

            return GetDamageFactor((DamageFactorWeapon) (hitInfo.weaponIndex), hitInfo.from.unit.unitID);
        }


		DamageFactorValue GetDamageFactor(DamageFactorWeapon weapon, UnitIDEnum attacker)
        {
            return DamageFactor.GetFactor(attacker, unit.unitID, weapon);
        }
		
		#endregion


		/// <summary>
		/// Filled lazily on the first shot by InitbulletPoint and kept afterwards.
		/// </summary>
		protected List<Transform> m_bulletPointTrans = new List<Transform>();

		protected bool isBulletPointInited
		{
			get
			{
				return m_bulletPointTrans.Count > 0;
			}
		}

		/// <summary>
		/// Collects animator attach points whose name contains "Bullet", but only when the unit has
		/// an animation component. Without any match it falls back to this transform, so the list
		/// is never empty after a call.
		/// </summary>
		protected void InitbulletPoint()
		{
			if (unit != null && unit.aniCom != null) {
				foreach (var x in unit.spriteAnimator.attachPoints) {
					if (x == null)
						continue;

					if (x.name.Contains ("Bullet")) {
						m_bulletPointTrans.Add (x);
					}
				}
			}


			if (!isBulletPointInited) {
				m_bulletPointTrans.Add(this.transform);
			}
		}

		protected bool isExpectedHpExpired
		{
			// Expired when it was never set (time -1) or was set more than 3 seconds ago.
			get
			{
				return m_expectedHpChangeTime < 0 || PvpTime.time - m_expectedHpChangeTime > expectedHpExpireTime;
			}
		}
		protected float m_expectedHp = 0;

        protected float m_expectedHpChangeTime = -1;

        protected readonly float expectedHpExpireTime = 3f;

		/// <summary>
		/// The setter stamps the current time. A read after expiry resets the stored value to the
		/// current base hp and returns it.
		/// </summary>
		public float expectedHp
		{
            set{
                m_expectedHp = value;
                m_expectedHpChangeTime = PvpTime.time;
            }
            get
            {
                return isExpectedHpExpired ? m_expectedHp = hp : m_expectedHp;   
            }
        }

		/// <summary>
		/// Starts as a no-op delegate so that HpChange can invoke it without a null check. It
		/// receives the unit and the new base hp.
		/// </summary>
		public Action<BaseUnit, float> OnHpChanged = (a, b) => {};

		/// <summary>
		/// Hooks OnSpawned and OnDespawned into the pool so that CleanUp runs on every reuse of the
		/// object.
		/// </summary>
		protected override void RealAwake()
		{
			if(m_fullHp <= hp)
			{
				m_fullHp = hp;
			}
			
			if(corpsePrefab == null)
			{
				corpsePrefab = defaultCorpse;
			}

            PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
            PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
        }

		void Start()
		{
			InitBodySize();
		}

		/// <summary>
		/// Die is guarded by m_dying, so calling it on every frame while dead runs the death
		/// handling only once.
		/// </summary>
		void Update()
		{
			if(PvpEngine.SkipUnityFrame)
			{
				return;
			}
			
			if (isDead) {
				Die ();
			}
			UpdateTaunt();
		}

		/// <summary>
		/// On spawn the base runs first and CleanUp second. On despawn the order is reversed.
		/// </summary>
		protected override void OnSpawned()
		{
			base.OnSpawned ();
			CleanUp();
		}

        protected override void OnDespawned()
        {
            CleanUp();
            base.OnDespawned();
        }

		/// <summary>
		/// Subscribes on each enable and unsubscribes on each disable, so reactivating the object,
		/// for example after a reborn, does not add duplicate handlers.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			if (unit && unit.aniCom)
            {
				unit.aniCom.ActionAnimationCompletedCallback += OnActionCompleted;
				unit.aniCom.ActionAnimationReleaseCallback += OnActionRelease;
			}
		}

		protected override void OnDisable()
		{
			if (unit && unit.aniCom)
            {
				unit.aniCom.ActionAnimationCompletedCallback -= OnActionCompleted;
				unit.aniCom.ActionAnimationReleaseCallback -= OnActionRelease;
			}
			base.OnDisable();
		}

		/// <summary>
		/// Restores base hp to m_fullHp and zeroes the timers. That makes isAttackCD ready,
		/// isUnderAttack false, and resets the expected hp to its unset state.
		/// </summary>
		protected override void CleanUp()
		{
			m_dying = false;
			hp 		= m_fullHp;

			m_isAttacking = false;
			enemy = null;
			
			attackRelease = false;

			preGetHitedTime = 0f;
			preAttackTime 	= 0f;

			preEnemeyHitMe = null;

			m_preAttackerPlayer = null;

			m_expectedHpChangeTime = -1;
			m_expectedHp = 0;

			base.CleanUp();
		}

        /// <summary>
        /// Meant to be called repeatedly. It starts a new attack only when none is in progress, and
        /// the damage comes later from the animation release or completion callbacks.
        /// </summary>
        public void UpdateAttack()
		{

			if (!isCurrentEnemeyAttackable) {
				StopAttack ();
			} else if(isAttackCD && !m_isAttacking)
			{
				m_isAttacking = true;
				attackRelease = false;
				RaiseEvent(UnitEvent.AttackActionStart, weaponIdx);
			}
		}
	
		public void Attack(GameObject target)
		{
			var u = UnitManager.GetUnit (target);
			if (u && u.battle) {
				Attack (u.battle);
			}
		}

		/// <summary>
		/// A new target is only stored. The attack begins on a later call that passes the same
		/// target.
		/// </summary>
		public void Attack(BattleComponent target)
		{
            if (enemy == target)
            {
                UpdateAttack();
            }
            else
            {
                enemy = target;
            }
		}

		public void StopAttack()
		{
			enemy = null;
			m_isAttacking = false;
			RaiseEvent(UnitEvent.AttackActionStop);
		}

		/// <summary>
		/// Order of steps: ignore positive hits from friends, stop if invulnerable, record the
		/// source, raise the event, apply any hit buff, then compute damage. For example, hitValue
		/// 20, factor 1.5, const 2 and armor 5 give 30+2-5 = 27, which is multiplied by the receive
		/// factor and then subtracted.
		/// </summary>
		public void GetHit(HitInfo info)
		{
            if(info.from != null && IsFriend(info.from) && info.hitValue > 0f)
            {
                return;
            }

            if(isInvulnerable)
                return;

			if (info.from != null) {
				preGetHitedTime = PvpTime.time;
				preEnemeyHitMe = info.from.unit;
				m_preAttackerPlayer = info.from.playerOwner;
			}

			RaiseEvent(UnitEvent.GetHit, info);
			
			ApplyHitBuff(info);
			
			float realDamage 		= 0f;
			
			// Pure damage ignores armor.
			float calArmor 			= info.damageType == DamageType.Pure ? 0 : finalArmor;
			
			DamageFactorValue factorToUse   = GetDamageFactor(info);
			
			realDamage = info.hitValue * factorToUse.factorValue + factorToUse.constValue - calArmor;
			
			// Negative damage is floored at 0 before the receive factor, so heavy armor cannot
			// turn a hit into a heal.
			if (realDamage < 0)
				realDamage = 0;

            realDamage *= damageReceiveFactor.value;
            
			HpChange (-realDamage);
		}

        /// <summary>
        /// IsFriend returns false for null, so a heal with no source is ignored. The heal amount
        /// skips the factor table and armor.
        /// </summary>
        public void GetHeal(HitInfo info)
        {
            if(!IsFriend(info.from))
            {
                return;
            }

            RaiseEvent(UnitEvent.GetHeal, info);

            HpChange (info.hitValue);
        }

		/// <summary>
		/// Backdates the last attack by one full interval, so isAttackCD reports ready right away.
		/// </summary>
		public void ResetAttackCD()
		{
			preAttackTime = PvpTime.time - finalAttackInterval;
		}

        /// <summary>
        /// Applies the buff only when the hit carries one, its probability check passed, and this
        /// unit is a Unit.
        /// </summary>
        protected virtual void ApplyHitBuff(HitInfo info)
        {
            var checkHitBuff = info != null && info.hitBuff != null && info.checkBuffProbability;
            if (checkHitBuff)
            {
                Unit u = unit as Unit;
                if (u != null)
                {
                    u.AddBuff(info.hitBuff, info.from == null ? null : info.from.gameObject);
                }
                
            }
        }

		/// <summary>
		/// m_dying makes this run once per life. A scheduled reborn takes precedence over
		/// destroyOnDead.
		/// </summary>
		public void Die () {
			if (!m_dying) {
				hp = 0;
				m_dying = true;
				RaiseEvent(UnitEvent.UnitDead, preEnemeyHitMe);
                valriren.UnitManager.OnUnitDead(unit);
                if (CheckReborn())
                {
                    return;
                }
                if (destroyOnDead) {
					DestroySelf();
				}
			}
		}

		/// <summary>
		/// The object is returned to the pool only when no corpse is created. Otherwise this method
		/// leaves it in place.
		/// </summary>
		public void DestroySelf()
		{
			var c = CreateCorpse(unit);
			if(c == null)
			{
				PoolUtil.DestroyWithPool(gameObject);
			}
		}
        
        /// <summary>
        /// Hps the change.
        /// </summary>
        /// <param name="changeValue"> positve is inc the hp</param>
        public void HpChange (float changeValue, Player attacker = null)
		{
			// The attacker is recorded even when invulnerability then blocks the change.
			if(attacker != null && changeValue < 0){
				m_preAttackerPlayer = attacker;
			}

			if (isInvulnerable)
				return;

			hp += changeValue;
			// The range runs from minus the buffed fullHp up to the base m_fullHp. With m_fullHp
			// 100 and hpFactor 20, hp 90 plus 50 stops at 100, and the lowest value is -120.
			hp = Mathf.Clamp (hp, -this.fullHp, m_fullHp);
			this.lastHpChangeTime = PvpTime.time;
			OnHpChanged (unit, hp);

		}

		public void HpChangePercent(int changeValue)
		{
			// changeValue is a whole percent of the buffed fullHp. For example, -10 with fullHp
			// 120 changes hp by -12.
			float c = changeValue * 0.01f * this.fullHp;
			HpChange (c);
		}

        public void HpChange(int changeValue, HpType t)
        {
            switch (t)
            {
                case HpType.Percent:
                    HpChangePercent(changeValue);
                   break;
                case HpType.Absolute:
                    HpChange(changeValue);
                    break;
                // Unknown HpType values change nothing.
                default:
                    break;
            }
        }
		
		void HitEnemy()
		{
			// Melee path: the shared hitInfo is initialised from this unit and the enemy, then
			// passed to the enemy's GetHit.
			if (enemy != null) {
				enemy.GetHit (hitInfo.InitParam (this, enemy));
            }
		}

        /// <summary>
        /// With more than one projectile per point, the coroutine takes over. Otherwise one
        /// projectile is fired per bullet point, and only the first carries the attacker unit in
        /// its hit info. The loop stops as soon as the enemy becomes invalid.
        /// </summary>
        protected virtual void FireProjectile()
		{
			if (enemy == null || projectilePrefab == null || !isRangeWeapon)
				return;

			if (!isBulletPointInited) {
				InitbulletPoint();
			}
            if(projectileNumber > 1)
            {
                StartCoroutine(FireProjectileCoroutine());
                return;
            }
			for (int i = 0; i < m_bulletPointTrans.Count; i++) {
                if (!isCurrentEnemyValid)
                {
                    break;
                }
				var pos = m_bulletPointTrans[i].position;
				var projectile = PoolUtil.InstantiateWithPool(projectilePrefab, pos);
                
                if (projectile == null)
                {
                    continue;
                }

                projectile.SetActive(true);
				projectile.tag = unit.Tag;
				
				var pc = projectile.GetComponent<ProjectileComponent>();
				if (pc) {
					pc.SetTarget (enemy.gameObject);
					pc.SetSender (transform);
					pc.InitHitInfo(i == 0 ? unit : null, enemyUnit);
				}
			} 
		}
	
        /// <summary>
        /// Fires projectileNumber projectiles from each bullet point, waiting two frames between
        /// shots. Only the first spawned projectile gets real hit info. The enemy's validity is
        /// checked before every shot.
        /// </summary>
        protected System.Collections.IEnumerator FireProjectileCoroutine()
        {
            if (enemy == null || projectilePrefab == null || !isRangeWeapon)
                yield break;

            if (!isBulletPointInited)
            {
                InitbulletPoint();
            }
            bool damageFlag = true;
            for (int i = 0; i < m_bulletPointTrans.Count; i++)
            {
                for (int n = 0; n < projectileNumber; ++n)
                {
                    if (!isCurrentEnemyValid)
                    {
                        yield break;
                    }
                    var pos = m_bulletPointTrans[i].position;
                    var go = PoolUtil.InstantiateWithPool(projectilePrefab, pos, Quaternion.identity);

                    if (go == null)
                    {
                        continue;
                    }

                    go.SetActive(true);

					go.tag = this.tag;

                    var pc = go.GetComponent<ProjectileComponent>();
                    if (pc == null)
                    {
                        continue;
                    }
                    pc.SetTarget(enemyObject);
                    
                    if (damageFlag)
                    {
                        pc.InitHitInfo(unit, enemyUnit);
                        damageFlag = false;
                    }
                    else
                    {
                        pc.InitHitInfo(null, null);
                    }

                    yield return null;

                    yield return null;
                }

            }
        }
        
        public bool IsFriend(BattleComponent battle)
        {
            if(battle == null)
            {
                return false;
            }

			return PlayerSetting.IsFriend(battle.playerOwner, playerOwner);
		}
		
		/// <summary>
		/// Adds the weapon range to both body radii and compares squared 2D distances. For example,
		/// range 50 with radii 10 and 15 gives 75, so the target is in range when the distance is
		/// under 75. The target must have a unit.
		/// </summary>
		public bool IsInAttackRange(BattleComponent target)
		{
			if (target == null) {
				return false;
			}
			
			float range = attackRange + target.unit.bodyRadius + unit.bodyRadius;
			return Util2D.SqrDistance2DLogic(transform.position, target.transform.position, false) < range * range;
        }
        
        public bool IsInAttackRange(BaseUnit target)
        {
            if(target == null)
            {
                return false;
            }
            return IsInAttackRange(target.battle);
        }

        /// <summary>
        /// Uses the attack range, not SkillRange.
        /// </summary>
        public bool IsInSkillRange(BaseUnit target)
        {
            return IsInAttackRange(target);
        }

        public bool IsInAttackRange(GameObject target)
        {
            return IsInAttackRange(UnitManager.GetUnit(target));
        }

		public bool freeForAction
		{
			get
			{
				if (isDead || !gameObject.activeInHierarchy || isTaunted) {
					return false;
				}
				return true;
			}
		}

		public bool IsInSight(GameObject target)
		{
			if(unit && unit.IsObjectInSight(target))
			{
				return true;
			}
			return false;
		}

        public bool IsAttackable(GameObject go)
        {
            if(go == null)
            {
                return false;
            }
            BattleComponent bc = go.GetComponent<BattleComponent>();
            return IsAttackable(bc);
        }

        /// <summary>
        /// Requires a target that is alive, active in the hierarchy, within attack range and not
        /// friendly.
        /// </summary>
        public bool IsAttackable(BattleComponent target)
        {
            if (target == null)
                return false;
            if (target == null || target.isDead || !target.gameObject.activeInHierarchy || !IsInAttackRange(target) || IsFriend(target))
                return false;

            return true;
        }

        /// <summary>
        /// The attackRelease flag lets only one release happen per attack, whichever callback
        /// arrives first.
        /// </summary>
        void OnActionRelease()
        {
            if (m_isAttacking && !attackRelease)
            {
                ReleaseAttack();
            }
        }

        /// <summary>
        /// The cooldown is measured from this release moment, not from when the attack started.
        /// </summary>
        protected void ReleaseAttack()
        {
            if (isRangeWeapon)
            {
                FireProjectile();
            }
            else
            {
                HitEnemy();
            }

            attackRelease = true;
            preAttackTime = PvpTime.time;
            RaiseEvent(UnitEvent.AttackActionRelease);
        }

        /// <summary>
        /// If the release callback never fired, the attack releases here. The attack then ends so
        /// that UpdateAttack can start the next one.
        /// </summary>
        void OnActionCompleted()
        {
			if (m_isAttacking) {
				if(!attackRelease)
				{
					ReleaseAttack();
				}
				m_isAttacking = false;
				RaiseEvent(UnitEvent.AttackActionStop);
			}
        }

        void OnDrawGizmosSelected()
		{
			Matrix4x4 mat = new Matrix4x4();
			// Squashes the vertical axis to half, so the range circles are drawn flattened.
			mat.SetTRS(transform.position, Quaternion.identity, new Vector3(1f, .5f, 1f));
			
			Gizmos.matrix = mat;
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(Vector3.zero, attackRange + unit.bodyRadius);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(Vector3.zero, sightRange);
			Gizmos.matrix = Matrix4x4.identity;
			
			if (enemy != null) {
				if(isEnemeyOutOfAttackRange)
				{
					Gizmos.color = Color.red;
				}
				else
				{
					Gizmos.color = Color.green;
				}
				Gizmos.DrawLine(transform.position, enemy.transform.position);
			}
			
			
			
		}

		public Player preAttackerPlayer
		{
			get
			{
				return m_preAttackerPlayer;
			}
		}

		/// <summary>
		/// A box uses the mean of its half-width and half-height. For example, size 2 by 4 gives
		/// (1+2)/2 = 1.5. Other collider types leave the value unchanged.
		/// </summary>
		private void InitBodySize()
		{
			if (GetComponent<Collider>() == null)
			{
				m_bodySize = 0;
				return;
			}

			var box = GetComponent<Collider>() as BoxCollider;
			if ( box ) {
                m_bodySize = (box.size.x * 0.5f + box.size.y * 0.5f) * 0.5f;
                return;
			}
			
			var sphere = GetComponent<Collider>() as SphereCollider;
			if ( sphere ) {
                m_bodySize = sphere.radius;
                return;
            }

		}

        /// <summary>
        /// Restores base hp to m_fullHp times p and re-enables the component. The object itself is
        /// reactivated by the caller.
        /// </summary>
        public void Resurrection(float p = 1)
        {
			this.hp = m_fullHp * p;
			m_dying = false;
			this.enabled = true;
        }

        /// <summary>
        /// Returning true makes Die skip destruction.
        /// </summary>
        public bool CheckReborn()
        {
            if(m_rebornAfterTime > 0)
            {
                StartCoroutine(Reborn());
                gameObject.SetActive(false);
                return true;
            }
            return false;
        }

		/// <summary>
		/// Waits the configured delay, revives at full base hp, reactivates the object, raises the
		/// reborn and create events, then registers the unit again with UnitManager.
		/// </summary>
		protected System.Collections.IEnumerator Reborn()
		{
            UniLog.Log("Reborn[" + m_rebornAfterTime + "]:" + PvpTime.time);
			yield return new WaitForSeconds(this.m_rebornAfterTime);
			Resurrection();
            gameObject.SetActive(true);
            RaiseEvent(UnitEvent.UnitReborn);
            RaiseEvent(UnitEvent.UnitCreate);
            valriren.UnitManager.OnUnitCreate(unit);
        }

        /// <summary>
        /// Only AI-tagged units get a default corpse. The others get none unless a prefab is
        /// assigned.
        /// </summary>
        ElementCorpse defaultCorpse
        {
            get
            {
                if(unit && unit.Tag == SiegeConfig.tagOfAI)
                {
                   return PrefabsManager.GetPrefab(UnitIDEnum.LE_AlienCorpse) as ElementCorpse;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null, so DestroySelf pools the unit instead, when there is no prefab, the unit
        /// is not a Unit, or it flies. SetUnit is sent without requiring a receiver.
        /// </summary>
        protected GameObject CreateCorpse(BaseUnit bu)
        {
            if(corpsePrefab == null)
            {
                return null;
            }

			var u = bu as Unit;
            if(u == null || u.isFlyUnit )
            {
                return null;
            }
            var corpse = PoolUtil.InstantiateWithPool(corpsePrefab.gameObject, bu.transform.position, corpsePrefab.transform.rotation);
            if(corpse)
            {
                corpse.SetActive(true);
                corpse.SendMessage("SetUnit", u, SendMessageOptions.DontRequireReceiver);
            }
            return corpse;
        }

        /// <summary>
        /// Values above 1 switch FireProjectile to the coroutine path.
        /// </summary>
        public int projectileNumber = 1;
        public ElementCorpse corpsePrefab;

        #region Taunt

        public bool isTaunted
        {
            get
            {
                return unit.isTaunted;
            }
        }

        protected BattleComponent m_taunter;
        public GameObject taunter
        {
            get
            {
                if(isTaunted && m_taunter != null)
                {
                    return m_taunter.gameObject;
                }
                return null;
            }
        }
        protected float tauntStartTime;
        protected float tauntDuration;

        /// <summary>
        /// Ignores null or friendly taunters and units that cannot attack. A new taunt replaces the
        /// previous taunter and restarts the timer.
        /// </summary>
        public void Taunt(BattleComponent taunter, float time)
        {
            if(taunter == null || IsFriend(taunter))
            {
                return;
            }

            if(!unit.canAttack)
            {
                return;
            }

            m_taunter = taunter;
            tauntStartTime = PvpTime.time;
            tauntDuration = time;

            unit.SetState(UnitState.isTaunted);
            unit.RaiseUnitEvent(UnitEvent.BeTaunted, this);
        }

        public void TauntOver()
        {
            m_taunter = null;
            unit.ClearState(UnitState.isTaunted);
        }

        /// <summary>
        /// Ends the taunt once its duration has passed, or when the taunter is gone or dead. Update
        /// runs this on every frame that is not skipped.
        /// </summary>
        void UpdateTaunt()
        {
            if(isTaunted)
            {
                if(PvpTime.time - tauntStartTime > tauntDuration || m_taunter == null || m_taunter.isDead)
                {
                    TauntOver();
                }
            }
        }

        #endregion
	}
}
