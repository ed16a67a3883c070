/*
 * A healing unit with attacking switched off that spends its turns repairing damaged friends.
 * ActionToTargets rebuilds its skill targets on each refresh. It keeps in-range friends below full
 * HP and narrows them to those standing near another damaged friend when some but not all are. It
 * then calls SkillAction, or else picks a move target among the damaged friends. GetNewSkillTarget
 * and HealChoose score friends by missing HP, role and being under attack, and fall back to the
 * unit itself when it is hurt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
  //维修站兵种
  [DisallowMultipleComponent]
  public class Unit_ArmsRepair : Unit, IHeal
  {
    public float godlikeHealProbability = 0.15f;
    /// <summary>
    /// Largest 2D distance between two damaged friends for them to count as chained in
    /// ActionToTargets.
    /// </summary>
    public float chainDistance = 100;
    /// <summary>
    /// Scratch list of full-HP targets, cleared and reused on each refresh.
    /// </summary>
    private List<BaseUnit> fullHpUnits = new List<BaseUnit>();

    /// <summary>
    /// In-range damaged targets that have another damaged friend close by; cleared on each refresh.
    /// </summary>
    private List<BaseUnit> unitedUnits = new List<BaseUnit>();
    private List<BaseUnit> nearFriend = new List<BaseUnit>();
    
    public Unit_ArmsRepair()
    {
    }

    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.UU_Repair;
      }
    }

    protected override void InitMask()
    {
      base.InitMask();
      // Heals instead of attacking; Attack and StopAttack below are empty to match.
      this.ClearMask(UnitMask.canAttack);
      this.SetMask(UnitMask.canHeal);
    }

    protected override void OnStart()
    {
      base.OnStart();
      this.m_searchTeammates = true;
    }

    public override void Attack(GameObject go)
    {
    }

    public override void StopAttack()
    {
    }

    /// <summary>
    /// Can be true only with more than 30 teammates. It is true when one of the three counts
    /// exceeds 7 while the other two are nonzero, or when unit friends exceed 10. E.g. 31
    /// teammates, 8 unit enemies, 1 friend and 1 other enemy gives true; with 0 other enemies it is
    /// false unless friends exceed 10.
    /// </summary>
    protected override bool NeedBreak()
    {
      bool result = false;
      if(this.m_teammates.Count>30)
      {
        if(m_unitEnemis.Count>7 && m_unitFriends.Count>0 && m_otherEnemies.Count>0)
        {
          result = true;
        }
        else if(m_unitEnemis.Count>0 && m_unitFriends.Count>7 && m_otherEnemies.Count>0)
        {
          result = true;
        }
        else if(m_unitEnemis.Count>0 && m_unitFriends.Count>0 && m_otherEnemies.Count>7)
        {
          result = true;
        }
        else if(m_unitFriends.Count>10)
        {
          result = true;
        }
      }
      return result;
    }
    /// <summary>
    /// Fills two candidate lists from friends within 1500: friendUnits holds the urgent cases and
    /// friendEnemies the wider set. The team role then chooses which list HealChoose scores.
    /// </summary>
    protected override List<BaseUnit> GetNewSkillTarget()
    {
      Unit nextTarget = null;
      this.GetNearFriends(1500.0f);
      List<Unit> friendUnits = new List<Unit>();
      List<Unit> friendEnemies = new List<Unit>();
      for (int i = 0; i < m_nearFriends.Count; i++)
      {
        Unit unit = m_nearFriends[i];
        // When any enemy or team target is known, every friend goes into both lists. The
        // exceptions are repair and AU_Tree units, which are included only when damaged.
        if (m_unitEnemis.Count>0 || m_otherEnemies.Count>0 || m_teamTargets.Count>0)
        {
          if (!((unit.unitID == UnitIDEnum.UU_Repair || unit.unitID == UnitIDEnum.AU_Tree) && (unit.battle == null || unit.battle.hp >= unit.battle.fullHp)))
          {
            friendUnits.Add(unit);
            friendEnemies.Add(unit);
          }
        }
        else
        {
          //大部分在防御状态,补血快一些,小心被打了
          if (unit != null && (unit.battle.finalHp / Mathf.Clamp(unit.battle.fullHp, 0.001f, float.MaxValue) < 0.7f))
          {
            friendUnits.Add(unit);
          }
          if (unit != null && unit.battle.finalHp < unit.battle.fullHp)
            friendEnemies.Add(unit);
        }
      }
      // Attacker prefers the urgent list and falls back to the wider one only when that list is
      // empty and IsAttackValid is false. Defender and Supporter always score the wider list.
      switch (m_teamRole)
      {
        case TeamRole.Attacker:
          {
            nextTarget = null;
            if (friendUnits.Count > 0)
            {
              nextTarget = HealChoose(friendUnits, this.battle.SkillRange);
            }
            else if (!IsAttackValid())
            {
              nextTarget = HealChoose(friendEnemies, this.battle.SkillRange);
            }
          }
          break;
        case TeamRole.Defender:
          nextTarget = HealChoose(friendEnemies, this.battle.SkillRange);
          break;
        case TeamRole.Supporter:
          nextTarget = HealChoose(friendEnemies, this.battle.SkillRange);
          break;
      }

      List<BaseUnit> units = new List<BaseUnit>();
      if (nextTarget != null)
      {
        units.Add(nextTarget);
      }
      else if (this.battle.hp < this.battle.fullHp)
      {
        units.Add(this);
      }
      return units;
    }

    /// <summary>
    /// Scores each friend as fullHp / current hp, times 1.25 if its DefaultRole is Defender, times
    /// 1.25 if under attack, and times 1.2 if already a current target; the highest score wins.
    /// E.g. fullHp 1000 and hp 250 gives 4, and a Defender under attack then gives 4 × 1.25 × 1.25
    /// = 6.25. The hp clamp to 0.01 avoids dividing by zero.
    /// </summary>
    protected Unit HealChoose(List<Unit> friendEnemies, float range)
    {
      float bestChoose = float.MinValue;
      Unit bestTarget = null;
      if (this.gameObject != null)
      {
        for (int i = 0; i < friendEnemies.Count; i++)
        {
          Unit unit = friendEnemies[i];
          if (unit != null)
          {
            float final_hp_factor = unit.battle.fullHp / Mathf.Clamp(unit.battle.hp, 0.01f, float.MaxValue);
            float weightRole = unit.DefaultRole == TeamRole.Defender ? 1.25f : 1.0f;
            float unit_under_attack_damageFactor = unit.battle.isUnderAttack ? 1.25f : 1.0f;
            float chooseFactor = final_hp_factor * weightRole * unit_under_attack_damageFactor;
            if (m_curTargets.Contains(unit))
            {
              chooseFactor *= 1.2f;
            }
            if (chooseFactor > bestChoose)
            {
              bestChoose = chooseFactor;
              bestTarget = unit;
            }
          }
          // Once some target exists, scanning stops after index m_maxSearchCount + 1, so later
          // entries in long lists are not scored.
          if (bestTarget != null && i > m_maxSearchCount)
            break;
        }
      }
      return bestTarget;
    }

    /// <summary>
    /// Checks only the first current target; an empty list or a null first entry gives false.
    /// </summary>
    public override bool IsSkillTargetInRange()
    {
      if(m_curTargets.Count>0 && m_curTargets[0]!=null)
      {
        if(this.battle.IsInSkillRange(m_curTargets[0]))
        {
          return true;
        }
      }
      return false;
    }
    public override bool IsSkillValid()
    {
      // The skill stays valid even when the base check fails, as long as any enemy or team target
      // is known.
      return base.IsSkillValid() || (m_unitEnemis.Count > 0 || m_otherEnemies.Count > 0 || m_teamTargets.Count > 0);
    }
    /// <summary>
    /// Heals only current targets below full HP, and makes no call when none is hurt.
    /// </summary>
    public override void SkillBehaviour()
    {
      List<GameObject> friends = new List<GameObject>();
      for (int i = 0; i < m_curTargets.Count; i++)
      {
        BaseUnit unit = m_curTargets[i];
        if (unit.battle.hp < unit.battle.fullHp)
          friends.Add(unit.gameObject);
      }
      if (friends.Count > 0)
      {
        UseDefaultSkill(friends);
      }
    }
    /// <summary>
    /// Always returns false.
    /// </summary>
    public override bool SkillActionToForceAttackTarget()
    {
      bool bForceAttack = false;
      return bForceAttack;
    }
    /// <summary>
    /// Returns at once unless CheckRefreshTarget allows a refresh. It then clears every target list
    /// and the move target, so nothing from the previous refresh carries over.
    /// </summary>
    public override void ActionToTargets()
    {
      if (!CheckRefreshTarget())
      {
        return;
      }
      this.m_validSkillTargets.Clear();
      this.m_validWeapon0Targets.Clear();
      this.m_validWeapon1Targets.Clear();
      m_inRangeTargets.Clear();
      m_finalTargets.Clear();
      fullHpUnits.Clear();
      unitedUnits.Clear();
      this.m_moveTarget = null;

      //同一批更新的目标表
      RefreshFriendSkillTargets();

      // Set when team enemies exist or some enemy has hit this unit. It decides whether the unit
      // falls back to itself as final or move target.
      bool probabilityStop = false;
      if (m_teamEnemies.Count > 0)
        probabilityStop = true;
      if(battle.enemyHitMe != null)
        probabilityStop = true;
      if (m_validSkillTargets.Count > 0)
      {
        GetInRangeTargets(m_validSkillTargets, this.battle.SkillRange);
        for (int i = 0; i < m_inRangeTargets.Count; i++)
        {
          BaseUnit target = m_inRangeTargets[i];
          if (target.battle != null && target.battle.hp >= target.battle.fullHp)
          {
            fullHpUnits.Add(target);
          }
        }
        // Removal happens in a second pass because removing from m_inRangeTargets while indexing
        // through it would skip entries.
        for (int i = 0; i < fullHpUnits.Count; i++)
        {
          var target = fullHpUnits[i];
          this.m_inRangeTargets.Remove(target);
        }

        // A damaged target counts as chained when another damaged friendly Unit in its
        // unitsInSight stands closer than chainDistance (100 by default).
        for (int i = 0; i < m_inRangeTargets.Count; i++)
        {
          nearFriend.Clear();
          bool hasChained = false;
          for (int j = 0; j < m_inRangeTargets[i].unitsInSight.Count; j++)
          {
            BaseUnit u = m_inRangeTargets[i].unitsInSight[j];
            if (u == null) continue;
            if (u != m_inRangeTargets[i] && u.IsFriend(m_inRangeTargets[i]) && u is Unit && u.battle != null && u.battle.hp < u.battle.fullHp
              //找自身周围的单位
              && Util2D.Distance2DLogic(u.transform.position, m_inRangeTargets[i].transform.position) < chainDistance
              )
            {
              hasChained = true;
              break;
            }
          }

          if (hasChained)
          {
            if (!unitedUnits.Contains(m_inRangeTargets[i]))
              unitedUnits.Add(m_inRangeTargets[i]);
          }
        }
        // Narrows to chained targets only when some but not all are chained; when none or all are,
        // the list is kept. E.g. 4 damaged in range with 2 chained leaves only those 2.
        if (0 < unitedUnits.Count && unitedUnits.Count < m_inRangeTargets.Count)
        {
          m_inRangeTargets.Clear();
          for (int j = 0; j < unitedUnits.Count; j++ )
          {
            m_inRangeTargets.Add(unitedUnits[j]);
          }
        }

        if (m_inRangeTargets.Count > 0)
        {
          GetFinalInRangeTargets(DamageFactorWeapon.Skill);
          if (m_finalTargets.Count == 0)
          {
            // When the final filter leaves nothing and the unit is under pressure, it lists
            // itself. SkillAction skips that entry, so no skill is used, and the early return also
            // leaves no move target.
            if (probabilityStop)
              m_finalTargets.Add(this.gameObject);
          }
          SkillAction();
          return;
        }
      }
      // Reached when nothing in skill range needs healing. Full-HP friends are dropped from
      // m_validSkillTargets, and the damaged ones left go to GetMoveTargets.
      fullHpUnits.Clear();
      for (int i = 0; i < m_validSkillTargets.Count; i++)
      {
        BaseUnit target = m_validSkillTargets[i];
        if (target.battle != null && target.battle.hp >= target.battle.fullHp)
        {
          fullHpUnits.Add(target);
        }
      }
      for (int i = 0; i < fullHpUnits.Count; i++)
      {
        BaseUnit target = fullHpUnits[i];
        m_validSkillTargets.Remove(target);
      }
      if (m_validSkillTargets.Count > 0)
      {
        GetMoveTargets(m_validSkillTargets);
      }

      // With no move target but under pressure, the unit makes itself the move target.
      if (m_moveTarget == null)
      {
        if (probabilityStop)
          m_moveTarget = this;
      }
    }
    public override void SkillAction()
    {
      // Uses the skill only when the first final target exists and is not this unit. It goes
      // through unitAI when one is present, and through the default skill otherwise.
      if (m_finalTargets.Count > 0 && m_finalTargets[0] != null && m_finalTargets[0] != this.gameObject)
      {
        if (unitAI != null)
        {
          unitAI.UseSkill(m_finalTargets);
        }
        else
        {
          UseDefaultSkill(m_finalTargets);
        }
      }
    }
  }
}
