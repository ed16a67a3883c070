/*
 * Lets a unit heal damaged friendly units on a cooldown. Heal checks cooldown, range, validity and
 * that no heal is running, then faces the target and raises HealStart. OnActionRelease applies the
 * amount and starts the cooldown. OnActionCompleted ends the cycle, applying the heal first if
 * release never ran. StopHeal cancels without healing, and MakeHealCD starts a cooldown without
 * healing.
 */
using valriren;
using UnityEngine;

namespace valriren
{
    /// <summary>
    ///  治疗,单位就绪检查 
    /// </summary>
    [DisallowMultipleComponent]
    public class HealComponent : BaseUnitComponent, IHeal
    {
        public float healValue = 10;
        public float healRange = 200;
        public float healInterval = 1.0f;

        protected float lastHealTime = 0;
        protected GameObject currentHealTarget = null;
        HitInfo info = new HitInfo();

        protected bool _isHealing;
        protected bool _isHealRelease;

        public bool isHealing { get { return _isHealing; } }

        public bool isHealCD
        {
            get
            {
                // True means ready: the full interval has passed, or nothing has healed yet
                // (lastHealTime 0). Example: healed at 5.0 with interval 1.0, it is ready only
                // after 6.0.
                if (PvpTime.time > lastHealTime + healInterval || lastHealTime == 0)
                {
                    return true;
                }
                return false;
            }
        }
        
        public void Heal(GameObject target)
        {
            if (IsCanHeal(target))
            {
                unit.LookAt(target);
                currentHealTarget = target;
                RaiseEvent(UnitEvent.HealStart, new object[] { });
                
                _isHealing = true;
                _isHealRelease = false;
            }
        }
       
        public void Heal(GameObject target, float value)
        {
            // The new amount replaces healValue and stays in effect for later heals.
            healValue = value;
            Heal(target);
        }

        public void StopHeal()
        {
            currentHealTarget = null;
            RaiseEvent(UnitEvent.HealStop, new object[]{});
            _isHealing = false;
        }

        public bool IsValidHealTarget(GameObject target)
        {
            // 必须要有battle和要同阵营
            BaseUnit u = UnitManager.GetUnit(target);
            // Requires the target to be damaged, with hp below 100%, and friendly to this unit's
            // battle.
            if (u == null || u.battle == null || u.battle.hpPercent >= 1 || !u.battle.IsFriend(unit.battle))
            {
                return false;
            }
            return true;
        }

        public bool IsInHealRange(GameObject target)
        {
            if(unit == null)
            {
                return false;
            }
            BaseUnit u = UnitManager.GetUnit(target);
            if(u == null || u.battle == null)
            {
                return false;
            }
            // Distance is extended by both body radii, so the bodies only need to come within
            // healRange of each other; the comparison is strict.
            return Util2D.Distance2DLogic(target, gameObject) < u.bodyRadius + healRange + unit.bodyRadius;
        }

        public bool IsInSight(GameObject target)
        {
            if(unit == null || unit.battle == null)
            {
                return false;
            }
            BaseUnit u = UnitManager.GetUnit(target);
            if (u == null || u.battle == null)
            {
                return false;
            }
            // Uses the target's radius plus this unit's sight range; IsCanHeal doesn't consult it.
            return Util2D.Distance2DLogic(target, gameObject) < u.bodyRadius + unit.battle.sightRange;
        }

        public bool IsCanHeal(GameObject target)
        {
            if (isHealCD && IsInHealRange(target) && IsValidHealTarget(target) && !isHealing)
            {
                return true;
            }
            return false;
        }

        protected void OnActionRelease()
        {
            if (isHealing)
            {
                // A target that has vanished aborts the release without setting the cooldown or
                // the released flag.
                BaseUnit u = UnitManager.GetUnit(currentHealTarget);
                if(u == null || u.battle == null)
                {
                    return;
                }
                // The same HitInfo instance is refilled for every heal.
                info.InitParam(unit.battle, u.battle);
                info.hitValue = healValue;
                info.to = u.battle;
                RaiseEvent(UnitEvent.HealRelease, info);                
                u.battle.GetHeal(info);

                lastHealTime = PvpTime.time;
                // Marks the release so OnActionCompleted doesn't heal a second time.
                _isHealRelease = true;
            }
        }

        private void OnActionCompleted()
        {
            if (isHealing)
            {
                // 特殊情况，不执行action行为，但还是会触发该事件
                // 设置CD
                if(!_isHealRelease)
                {
                    // Applies the heal, and with it the cooldown, when the action completes
                    // without a release.
                    OnActionRelease();
                }
                RaiseEvent(UnitEvent.HealStop, new object[] { });
                _isHealing = false;
            }
        }

        public void MakeHealCD()
        {
            lastHealTime = PvpTime.time;
            _isHealing = false;
            RaiseEvent(UnitEvent.HealStop, new object[] { });
        }

        protected override void CleanUp()
        {
            // A zero time makes isHealCD report ready immediately after cleanup.
            lastHealTime = 0;
            currentHealTarget = null;
            _isHealing = false;
            _isHealRelease = false;
            base.CleanUp();
        }
    }
}
