/*
 * Three behaviour-tree actions drive a unit through attacking, healing and morphing. Attack and
 * heal cast the agent unit to a capability interface in OnInit, and they fail when the cast gives
 * null. Each starts its work in OnExecute, repeats or checks it in OnUpdate, and stops it in
 * OnStop. Morph asks the unit to change state and finishes when the unit is no longer morphing.
 */
using UnityEngine;
using valriren;
using NodeCanvas;
using NodeCanvas.Variables;

[Category("#Siege.Unit")]
[Name("Unit Attack")]
public class Action_UnitAttack : UnitActionTask
{
    public BBGameObject target = new BBGameObject();

    protected IAttacker attacker = null;
    protected override string info
    {
        // Shows the target's name when the blackboard holds one, otherwise the variable name
        // prefixed with $.
        get { return string.Format("Attack [{0}]", target.value != null ? target.value.name : "$" + target.dataName); }
    }

    protected override string OnInit()
    {
        base.OnInit();
        // Null when the unit does not implement IAttacker, which makes every run end in failure in
        // OnExecute.
        attacker = agentUnit as IAttacker;
        return null;
    }

    protected override void OnExecute()
    {
        if (attacker == null)
        {
            EndAction(false);
            return;
        }
        GameObject attackTarget = target.value;
        if (attacker.IsValidEnemy(attackTarget))
        {
            attacker.Attack(attackTarget);
        }
        else
        {
            EndAction(false);
        }
    }

    /// <summary>
    /// Re-issues the attack each time the previous one completes while the target stays a valid
    /// enemy; the node ends here only when the attacker or the target wrapper is missing.
    /// </summary>
    protected override void OnUpdate()
    {
        if (attacker == null || target == null)
        {
            EndAction(true);
            return;
        }

        GameObject attackTarget = target.value;
        if (attacker != null && attacker.isAttackCompleted && attacker.IsValidEnemy(attackTarget))
        {
            attacker.Attack(attackTarget);
        }
    }

    protected override void OnStop()
    {
        if (attacker != null)
        {
            attacker.StopAttack();
        }
    }
}//Action_UnitAttack

[Category("#Siege.Unit")]
[Name("Unit Heal")]
public class Action_UnitHeal : UnitActionTask
{
    public BBGameObject target = new BBGameObject();
    protected IHeal healer = null;
    protected override string info
    {
        get { return string.Format("Heal[${0}]", target.dataName); }
    }

    protected override string OnInit()
    {
        base.OnInit();
        healer = agentUnit as IHeal;
        return null;
    }

    protected override void OnExecute()
    {
        // Start-up only validates; the first Heal call happens in OnUpdate.
        if (!agentUnit.canHeal || healer == null || !healer.IsValidHealTarget(target.value) || !healer.IsInHealRange(target.value))
        {
            EndAction(false);
            return;
        }
    }

    protected override void OnUpdate()
    {
        // A target that becomes invalid or leaves range ends the node with success; otherwise Heal
        // is called on every tick.
        if (!healer.IsValidHealTarget(target.value) || !healer.IsInHealRange(target.value))
        {
            EndAction(true);
            return;
        }
        healer.Heal(target.value);
    }

    protected override void OnStop()
    {
        if (healer != null)
        {
            healer.StopHeal();
        }
    }
}//Action_UnitHeal

[Category("#Siege.Unit")]
[Name("Unit Morph")]
public class Action_UnitMorph : UnitActionTask
{
    public UnitMorphState morphTo;

    protected override string info
    {
        get { return string.Format("Morph [{0}]", morphTo.ToString()); }
    }

    protected override void OnExecute()
    {
        if (agentUnit == null)
        {
            EndAction(false);
            return;
        }
        // Already in the requested state, so the node succeeds without morphing.
        if (agentUnit.currentMorphState == morphTo)
        {
            EndAction(true);
            return;
        }
        if (agentUnit.IsCanMorph(morphTo))
        {
            agentUnit.Morph(morphTo);
        }
        else
        {
            EndAction(false);
        }
    }

    protected override void OnUpdate()
    {
        if (!agentUnit.isMorphing)
        {
            EndAction(true);
            return;
        }
    }

    protected override void OnStop()
    {
        if (agentUnit)
        {
            agentUnit.StopMorph();
        }
    }
}//Action_UnitMorph
