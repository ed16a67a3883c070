/*
 * Plays a unit animation from a behaviour-tree node and decides when the node ends. OnInit caches
 * the unit's animation component, and OnExecute takes one of three paths. Stun stops animation and
 * succeeds. DynamicWalkOrStand switches between walk and stand on every update, following the
 * unit's moving flag. Any other value plays a clip and subscribes to its completion event. The
 * node then ends at once, when that event fires, or when a Once clip stops being reported as Once,
 * and OnStop undoes whichever path ran.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

[Category("#Siege.Unit")]
[Name("Play Unit Animation")]
public class Action_PlayAnimation : UnitActionTask
{
    public UnitAnimation unitAnimation;
    public WrapMode wrapMode;
    public bool returnImmediately = true;

    [HideInInspector]
    public string customAniClip = string.Empty;
    [HideInInspector]
    public tk2dSpriteAnimation customAnimatinLibrary = null;

    /// <summary>
    /// Holds the animation this node last started, so the walk/stand path replays a clip only when
    /// the state really changes; OnStop resets it to None.
    /// </summary>
    private UnitAnimation currentAnimation = valriren.UnitAnimation.None;
    private AnimationComponent aniCom;
    /// <summary>
    /// True when the started clip ended up with Once wrap mode; OnUpdate uses it to end the node as
    /// soon as the component reports a different mode.
    /// </summary>
    private bool playOnce;

    /// <summary>
    /// Custom takes the clip name from customAniClip; every other value asks the agent unit for its
    /// clip, and gives an empty string when there is no unit.
    /// </summary>
    protected virtual string aniString
    {
        get
        {
            switch (unitAnimation)
            {
                case UnitAnimation.Custom:
                    return customAniClip;
                default:
                    return agentUnit != null ? agentUnit.GetAnimationClip(unitAnimation) : string.Empty;
            }
        }
    }

    protected virtual tk2dSpriteAnimation animatinoLibray
    {
        get
        {
            if (agentUnit == null)
            {
                return null;
            }

            switch (unitAnimation)
            {
                case UnitAnimation.Custom:
                    return customAnimatinLibrary;
                default:
                    return agentUnit.defaultAnimationLibrary;
            }
        }
    }

    protected override string info
    {
        get { return string.Format("Animation [{0}]", unitAnimation.ToString()); }
    }

    private bool isDynamicWalkOrStand
    {
        get { return unitAnimation == UnitAnimation.DynamicWalkOrStand; }
    }

    protected override string OnInit()
    {
        base.OnInit();
        currentAnimation = unitAnimation;
        if (agentUnit!=null)
            aniCom = agentUnit.aniCom;
        return null;
    }

    protected override void OnExecute()
    {

        currentAnimation = unitAnimation;
        if (agentUnit.aniCom == null)
        {
            EndAction(false);
            return;
        }

        switch (unitAnimation)
        {
            case UnitAnimation.Stun:
                agentUnit.aniCom.StopAnimation();
                EndAction(true);
                break;
            case UnitAnimation.DynamicWalkOrStand:
                UpdateWalkOrStandDynamicAnimation();
                break;
            default:

                // OnStop removes this handler again; the handler itself ends the node only when
                // returnImmediately is false.
                aniCom.AnimationCompleted += OnAnimationCompleted;

                if (currentAnimation == UnitAnimation.Custom)
                {
                    aniCom.PlayAnimation(aniString, animatinoLibray);
                }
                else
                {
                    aniCom.PlayAnimation(currentAnimation);
                }

                // Only Once and Loop override the clip's wrap mode; any other WrapMode keeps the
                // mode the played clip already has, and playOnce reads the result either way.
                if (wrapMode == WrapMode.Once)
                {
                    aniCom.currentClipWrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
                }
                else if (wrapMode == WrapMode.Loop)
                {
                    aniCom.currentClipWrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
                }
                playOnce = (aniCom.currentClipWrapMode == tk2dSpriteAnimationClip.WrapMode.Once);

                // With returnImmediately the node succeeds right after starting the clip and
                // leaves it playing; otherwise it waits for OnAnimationCompleted or OnUpdate.
                if (returnImmediately)
                {
                    EndAction(true);
                }
                break;
        }

    }

    /// <summary>
    /// On each tick this either re-evaluates walk versus stand or ends the node once a Once clip is
    /// no longer reported as Once.
    /// </summary>
    protected override void OnUpdate()
    {
        if (isDynamicWalkOrStand)
        {
            UpdateWalkOrStandDynamicAnimation();
        }
        else if (playOnce && aniCom.currentClipWrapMode != tk2dSpriteAnimationClip.WrapMode.Once)
        {
            EndAction(true);
        }
    }

    protected override void OnStop()
    {
        if (isDynamicWalkOrStand)
        {
            aniCom.endMoveSpeed();
        }
        else
        {
            aniCom.AnimationCompleted -= OnAnimationCompleted;
        }
        currentAnimation = UnitAnimation.None;
    }

    /// <summary>
    /// Ends the node only while it is running and waiting on completion, that is, when
    /// returnImmediately is false.
    /// </summary>
    private void OnAnimationCompleted(string aniName)
    {
        if (isRunning && (!returnImmediately))
            EndAction(true);
    }

    /// <summary>
    /// Switches clips only on a change. A moving unit without Walk starts Walk and matches the
    /// animation speed to its movement; a stopped unit without Stand ends speed matching and plays
    /// Stand. Example: a unit that starts moving while Stand is current gets Walk once, and later
    /// ticks do nothing until it stops.
    /// </summary>
    private void UpdateWalkOrStandDynamicAnimation()
    {
        if (!isDynamicWalkOrStand)
        {
            return;
        }

        // playing walk animation
        if (agentUnit.isMoving && currentAnimation != UnitAnimation.Walk)
        {
            currentAnimation = UnitAnimation.Walk;
            aniCom.PlayAnimation(currentAnimation);
            aniCom.beginMatchingMoveSpeed();
        }
        else if (!agentUnit.isMoving && currentAnimation != UnitAnimation.Stand)
        {
            currentAnimation = UnitAnimation.Stand;
            aniCom.endMoveSpeed();
            aniCom.PlayAnimation(currentAnimation);
        }
    }
}//Action_PlayAnimation
