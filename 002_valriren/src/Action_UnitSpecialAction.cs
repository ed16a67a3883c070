/*
 * Performs one special unit ability chosen by unitSpecialAction, entirely inside OnExecute.
 * OnUpdate and OnStop are empty, and every branch calls EndAction, so the action always finishes
 * in the tick it starts. Each case casts the agent's BaseUnit to the matching unit type.
 * ReturnToHive succeeds whether or not that cast works. Corruption and Devour pass actionTarget to
 * the unit and succeed, but fail when the unit is another kind, letting the tree branch elsewhere.
 * None and any other value succeed without effect.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using NodeCanvas.BehaviourTrees;
using valriren;

[Category("#Siege.Unit")]
[Name("Unit Special Action")]
public class Action_UnitSpecialAction : ActionTask
{
    /// <summary>
    /// 单位的动作类型
    /// </summary>
    public enum UnitSpecialAction
    {
        /// <summary>
        /// The default value, handled by the default branch, so an unconfigured action just
        /// succeeds.
        /// </summary>
        None = -1,

        ArmsHiveFighter_ReturnToHive = 0,

        ArmsCorruptor_Corruption = 1,

        ArmsDevourer_Devour = 2,
    }

    private BaseUnit unit;
    public UnitSpecialAction unitSpecialAction = UnitSpecialAction.None;
    public BBGameObject actionTarget = new BBGameObject();


    protected override string info
    {
        get { return string.Format("Action[{0}]", unitSpecialAction); }
    }


    protected override string OnInit()
    {
        if (agent)
        {
            // Without an agent unit stays null, every cast below yields null, and only the failing
            // or no-op paths run.
            unit = UnitManager.GetUnit(agent.gameObject);
        }
        return null;
    }

    protected override void OnExecute()
    {
        switch (unitSpecialAction)
        {
            case UnitSpecialAction.ArmsHiveFighter_ReturnToHive:
                Unit_ArmsHiveFighter arms_hivefighter = unit as Unit_ArmsHiveFighter;
                if (arms_hivefighter)
                {
                    arms_hivefighter.DisActive();
                }
                // Succeeds even when the unit is not a hive fighter and nothing was deactivated.
                EndAction(true);   //单位死亡
                break;

            case UnitSpecialAction.ArmsCorruptor_Corruption:
                Unit_ArmsCorruptor corruptor = unit as Unit_ArmsCorruptor;
                if (corruptor)
                {
                    // The target is read from the blackboard at execution time and may be null if
                    // nothing was assigned.
                    corruptor.Corruption(actionTarget.value);
                    EndAction(true);   
                }
                else
                {
                    EndAction(false); // 异常效果，分支到异常动作
                }
                break;

            case UnitSpecialAction.ArmsDevourer_Devour:
                Unit_ArmsDevourer devourer = unit as Unit_ArmsDevourer;
                if (devourer)
                {
                    devourer.Devour(actionTarget.value);
                    EndAction(true);    //结束动作
                }
                else
                {
                    EndAction(false); // 异常效果，分支到异常动作
                }
                break;
            // Reached for None and any value without a case.
            default:
                EndAction(true);
                break;
        }
    }
    protected override void OnUpdate()
    {

    }

    protected override void OnStop()
    {

    }
}
