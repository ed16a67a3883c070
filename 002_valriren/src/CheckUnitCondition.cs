/*
 * Condition that answers one chosen yes/no question about a unit, such as whether it is in battle,
 * stunned, or able to reach checkObject. OnInit resolves the unit once, taking it from checkObject
 * for IsTacticsSelected and from the agent otherwise, and caches its battle component. OnCheck
 * switches on the condition and reads a flag from the unit, its battle or healer component, or a
 * subclass it is cast to. Where the needed component is missing the listed cases return false, and
 * conditions not listed return true.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using valriren;
using UnityEngine;

[Name("Check Unit Condition")]
[Category("#Siege.Unit")]
public class CheckUnitCondition : ConditionTask
{
    /// <summary>
    /// The other object for checks that compare against a second object (range, sight, validity,
    /// front), and the unit itself for IsTacticsSelected.
    /// </summary>
    public BBGameObject checkObject = new BBGameObject();

    public UnitCondition condition;

    /// <summary>
    /// Cached once in OnInit and not refreshed afterwards.
    /// </summary>
    private BaseUnit baseUnit;
    private BattleComponent battle;

    protected override string info
    {
        get
        {
            return string.Format("<color=#b3ff7f>{0}</color>", condition.ToString());
        }
    }

    //Called once.
    protected override string OnInit()
    {

        // For IsTacticsSelected, the unit examined is the one held in checkObject rather than the
        // agent.
        if (condition == UnitCondition.IsTacticsSelected)
        {
            if (checkObject != null && checkObject.value != null)
                baseUnit = checkObject.value.GetComponent<BaseUnit>();
        }
        else
        {
            if (agent != null)
                baseUnit = UnitManager.GetUnit(agent.gameObject);
        }


        if (baseUnit != null)
            battle = baseUnit.battle;

        return base.OnInit();

    }

    protected override bool OnCheck()
    {
        // Null when the unit does not implement IAttacker, which makes the range and
        // enemy-validity checks return false.
        IAttacker attacker = baseUnit as IAttacker;

        switch (condition)
        {
            case UnitCondition.CurrentEnemyAttackable:
                // A missing battle component gives false here and in the other battle-based cases.
                return battle && battle.isCurrentEnemeyAttackable;
            case UnitCondition.AnyEnemyInAttackRange:
                return battle && battle.haveEnemyInAttackRange;
            case UnitCondition.AnyEnemyInSight:
                return baseUnit && baseUnit.hasEnemyUnitInSight;
            case UnitCondition.EnemyDeadOrNull:
                return battle && battle.isEnemeyDeadOrNull;
            case UnitCondition.CurrentEnemyOutOfAttackRange:
                return battle && battle.isEnemeyOutOfAttackRange;
            case UnitCondition.IsInBattle:
                return battle && battle.isBattleState;
            case UnitCondition.IsInAttackRange:
                return attacker != null && attacker.IsInAttackRange(checkObject.value);
            case UnitCondition.IsInSight:
                return battle && battle.IsInSight(checkObject.value);
            case UnitCondition.FreeForAction:
                return battle && battle.freeForAction;
            case UnitCondition.IsValidEnemy:
                return attacker != null && attacker.IsValidEnemy(checkObject.value);
            case UnitCondition.IsValidFriend:
                return battle && battle.IsValidFriend(checkObject.value);
            case UnitCondition.IsTacticsSelected:
                // Reads checkObject again instead of using the cached unit, so a change to the
                // blackboard object after init is seen here.
                BaseUnit selectedUnit = (checkObject != null && checkObject.value != null) ? checkObject.value.GetComponent<BaseUnit>() : null;
                return selectedUnit && selectedUnit.battle && selectedUnit.isSelected;
            case UnitCondition.IsValidHealTarget:
                return baseUnit != null && baseUnit.healer != null && baseUnit.healer.IsValidHealTarget(checkObject.value);
            case UnitCondition.IsInHealRange:
                return baseUnit != null && baseUnit.healer != null && baseUnit.healer.IsInHealRange(checkObject.value);
            case UnitCondition.IsNeedReturnToHive:
                // Any unit that is not this subtype yields false; the aircraft and hive cases
                // below work the same way.
                Unit_ArmsHiveFighter fighter = baseUnit as Unit_ArmsHiveFighter;
                return fighter && fighter.needReturnToHive;
            case UnitCondition.CanAttack:
                return baseUnit != null && baseUnit.canAttack;
            case UnitCondition.CanHeal:
                return baseUnit != null && baseUnit.canHeal;
            case UnitCondition.IsTaunted:
                return baseUnit != null && baseUnit.isTaunted;
            case UnitCondition.IsStunned:
                return baseUnit != null && baseUnit.isStunned;
            case UnitCondition.IsSilent:
                return baseUnit && baseUnit.isSilent;
            case UnitCondition.ArmsChiefAircraft_CheckProtectTarget:
                Unit_ArmsChiefAircraft aircraft = baseUnit as Unit_ArmsChiefAircraft;
                return aircraft && aircraft.CheckProtectTarget(null);
            case UnitCondition.IsAttackCD:
                return battle && battle.isAttackCD;
            case UnitCondition.IsInFront:
                return baseUnit && baseUnit.IsInFront(checkObject.value);
            case UnitCondition.ArmsHive_ReleaseFighterCompleted:
                Unit_ArmsHive hive = baseUnit as Unit_ArmsHive;
                return hive && hive.isReleaseFighterCompleted;
            case UnitCondition.ArmsHive_RecallFighterCompleted:
                Unit_ArmsHive fighterHive = baseUnit as Unit_ArmsHive;
                return fighterHive && fighterHive.isRecallFighterCompleted;
            // Conditions without a case pass by default.
            default:
                return true;
        }


    }
}
