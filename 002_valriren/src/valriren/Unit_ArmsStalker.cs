/*
 * Drives a burrowing unit that switches between an on-ground and an underground morph state. While
 * underground it is invisible and loses its canMove and targetable masks. A move from the ground
 * that is shorter than onGroundMoveThreshold, or any move made while already underground, goes
 * straight to the mover. A longer move runs MoveCoroutine, which morphs underground before moving,
 * while AttackCoroutine surfaces the unit before attacking. A jump animation event stores an
 * attach-point position that OnMorphCompleted uses as a teleport target once the unit is
 * underground, and two child smoke effects, one for standing and one for moving, are swapped as
 * stand and move events arrive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public class Unit_ArmsStalker : Unit
    {
        /// <summary>
        /// Prefab spawned at the jump attach point by OnAnimationEventTriggered.
        /// </summary>
        public GameObject jumpEffect;
        /// <summary>
        /// Prefabs that CreateSmokeEffect instantiates as children of the unit; m_moveEffect and
        /// m_standEffect hold the live instances.
        /// </summary>
        public GameObject moveEffect;
        public GameObject standEffect;

        /// <summary>
        /// True from the start of MoveCoroutine until it hands the target to the mover or is
        /// stopped; it makes isMoveCompleted report false and tells StopMoveCoroutine there is
        /// something to stop.
        /// </summary>
        protected bool isMoveCoroutineRunning;
        /// <summary>
        /// Logic-space distance at or above which a move from the ground goes through the burrowing
        /// coroutine: a target 300 away burrows first, one 200 away is walked to directly.
        /// </summary>
        protected float onGroundMoveThreshold = 250;
        /// <summary>
        /// Pending teleport target; Vector3.zero means none is pending, so JumpForward leaves the
        /// unit where it is.
        /// </summary>
        protected Vector3 jumpPosition = Vector3.zero;

        public EffectBase m_moveEffect;
        public EffectBase m_standEffect;

        // interface ------------------------------------------
        public override UnitIDEnum unitID
        {
            get { return UnitIDEnum.AU_Stalker; }
        }

        public bool isOnGround
        {
            get { return (currentMorphState == UnitMorphState.AU_Stalker_OnGround); }
        }

        public bool isUnderGround
        {
            get { return (currentMorphState == UnitMorphState.AU_Stalker_UnderGround); }
        }

        /// <summary>
        /// Underground, Walk and Stand use Lurk clips, so Walk gives the prefix followed by
        /// "_LurkWalk_1"; every other case, and any animation on the ground, uses the base clip.
        /// </summary>
        public override string GetAnimationClip(UnitAnimation ani)
        {
            if (ani == UnitAnimation.Walk || ani == UnitAnimation.Stand)
            {
                if (isUnderGround)
                {
                    return string.Format("{0}_Lurk{1}_1", animationClipPrefix, ani.ToString());
                }
            }
            return base.GetAnimationClip(ani);
        }

        /// <summary>
        /// Spreads damage over the targets with a 50% bonus for each extra target: finalDamage 100
        /// on 3 targets gives 100 × (1 + 2 × 0.5) / 3 ≈ 66.7 each, 200 in total. A single target
        /// gets the full 100. A null or empty list also returns the full value, and with no battle
        /// component the result is 0.
        /// </summary>
        public override float GetSkillDamage(List<GameObject> targetList)
        {
            if (battle == null)
            {
                return 0;
            }
            if (targetList == null || targetList.Count == 0)
            {
                return battle.finalDamage;
            }
            int count = targetList.Count;
            return battle.finalDamage * (1 + (count - 1) * 0.5f) / count;
        }

        /// <summary>
        /// Any morph under way is cut short, then the unit surfaces if underground and waits for
        /// that morph to finish, so the attack never begins while it is buried.
        /// </summary>
        protected override IEnumerator AttackCoroutine(GameObject go)
        {
            isAttacking = true;

            if (isMorphing)
            {
                StopMorph();
            }
            if (isUnderGround)
            {
                Morph(UnitMorphState.AU_Stalker_OnGround);
            }
            while (isMorphing)
            {
                yield return null;
            }

            battle.Attack(go);
            // Each frame the unit turns toward the current enemy and waits until it faces it, then
            // advances the attack until battle reports it complete.
            while (true)
            {
                LookAt(battle.enemyObject);
                while (!isLookAtCompleted)
                {
                    yield return null;
                }

                battle.UpdateAttack();
                if (battle.isAttackCompleted)
                {
                    break;
                }
                yield return null;
            }
            isAttacking = false;
            yield break;
        }

        /// <summary>
        /// A burrowing move spends frames morphing before the mover has a target, so the base check
        /// alone would report the move finished too early.
        /// </summary>
        public override bool isMoveCompleted
        {
            get
            {
                if (isMoveCoroutineRunning)
                {
                    return false;
                }
                return base.isMoveCompleted;
            }
        }

        public override void Move(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            // Once underground there is no morph to wait for, so every move goes straight to the
            // mover whatever the distance.
            float d = Util2D.Distance2DLogic(gameObject, go);
            if (d < onGroundMoveThreshold || isUnderGround)
            {
                move.MoveTo(go);
            }
            else
            {
                // A previous burrowing move is stopped first so two never run at once; Unity
                // cannot start a coroutine on an inactive object, so the method returns there,
                // which also skips StopAttack.
                StopMoveCoroutine();
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }
                // Started by name because Unity's StopCoroutine with a string only stops
                // coroutines that were started with that string.
                StartCoroutine("MoveCoroutine", new ObjectOrPosition(go));
            }

            // Any ongoing attack is dropped whichever movement path was taken.
            StopAttack();
        }

        /// <summary>
        /// Same choice as the GameObject overload, measured to a fixed point; a Vector3 cannot be
        /// null, so there is no null check.
        /// </summary>
        public override void Move(Vector3 pos)
        {
            float d = Util2D.Distance2DLogic(gameObject.transform.position, pos);
            if (d < onGroundMoveThreshold || isUnderGround)
            {
                move.MoveTo(pos);
            }
            else
            {
                StopMoveCoroutine();
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }
                StartCoroutine("MoveCoroutine", new ObjectOrPosition(pos));
            }

            StopAttack();
        }

        public override void StopMove()
        {
            // Clears a pending burrowing move as well as the base movement.
            StopMoveCoroutine();
            base.StopMove();
        }

        protected IEnumerator MoveCoroutine(ObjectOrPosition target)
        {
            if (target == null)
            {
                yield break;
            }
            isMoveCoroutineRunning = true;

            if (isMorphing)
            {
                StopMorph();
            }
            if (isOnGround)
            {
                Morph(UnitMorphState.AU_Stalker_UnderGround);
            }
            // yield return 0 waits one frame, just like yield return null.
            while (isMorphing)
            {
                yield return 0;
            }

            // ObjectOrPosition lets one coroutine serve both Move overloads: a GameObject target
            // is followed, while a position is moved to.
            if (target.isObject)
            {
                move.MoveTo(target.gameObject);
            }
            else
            {
                move.MoveTo(target.position);
            }
            // Cleared once the mover has the target, so isMoveCompleted falls back to the base
            // check from here on.
            isMoveCoroutineRunning = false;
            yield break;
        }

        /// <summary>
        /// Calls base.StopMove rather than the override, because the override calls back into this
        /// method and would recurse while the flag is still set.
        /// </summary>
        private void StopMoveCoroutine()
        {
            if (isMoveCoroutineRunning)
            {
                StopCoroutine("MoveCoroutine");
                base.StopMove();
                isMoveCoroutineRunning = false;
            }
        }

        /// <summary>
        /// A Stand request that arrives while one is already burrowing is ignored instead of
        /// restarting it.
        /// </summary>
        public override void Stand()
        {
            if (isStandCoroutineRunning)
            {
                return;
            }
            StartCoroutine("StandCoroutine");
        }

        /// <summary>
        /// Standing always means burrowing: the unit morphs underground, waits for the morph, then
        /// runs the base Stand, not the override, which would only start this coroutine again.
        /// </summary>
        protected override IEnumerator StandCoroutine()
        {
            isStandCoroutineRunning = true;
            Morph(UnitMorphState.AU_Stalker_UnderGround);
            while (isMorphing)
            {
                yield return null;
            }
            base.Stand();
            isStandCoroutineRunning = false;
            yield break;
        }

        protected void StopStandCoroutine()
        {
            if (isStandCoroutineRunning)
            {
                StopCoroutine("StandCoroutine");
                isStandCoroutineRunning = false;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The unit begins underground, so the UpdateVisible call below makes it invisible and
            // untargetable right away.
            currentMorphState = UnitMorphState.AU_Stalker_UnderGround;
            if (spriteAnimator)
            {
                // Unsubscribed in CleanUp; without that pairing a reused object would receive each
                // event more than once.
                spriteAnimator.AnimationEventTriggered += OnAnimationEventTriggered;
            }
            UpdateVisible();

            CreateSmokeEffect();
            // Plays whichever of the new smoke pair matches the current moving state.
            SetSmokeEffect(isMoving);
        }

        protected override void CleanUp()
        {
            // The attack and any move or stand coroutines are stopped before the base cleanup
            // runs.
            StopAttack();
            StopMoveCoroutine();
            StopStandCoroutine();

            if (spriteAnimator)
            {
                spriteAnimator.AnimationEventTriggered -= OnAnimationEventTriggered;
            }
            // The child effect objects are discarded so a pooled unit does not accumulate them.
            DiscardSmokeEffect();
            m_moveEffect = null;
            m_standEffect = null;
            base.CleanUp();
        }
        protected void OnAnimationEventTriggered(tk2dSpriteAnimator tkAnimator, tk2dSpriteAnimationClip clip, int i)
        {
            // Ignores events whose frame index falls outside the clip.
            if (clip == null || clip.frames == null || clip.frames.Length <= i)
            {
                return;
            }
            tk2dSpriteAnimationFrame frame = clip.frames[i];
            const int jumpEvent = 4;
            const string effectAttach = "Effect_1";
            // Only frames tagged with jumpEvent are handled; other event values are ignored.
            if (frame.eventInt == jumpEvent)
            {
                Transform t = null;
                if (spriteAnimator)
                {
                    t = spriteAnimator.GetAttachPoint(effectAttach);
                }
                // Without the attach point nothing is recorded, so the next underground morph does
                // no teleport.
                if (t != null)
                {
                    jumpPosition = t.position;
                    EffectManager.CreateEffect(null, jumpEffect, jumpPosition);

                    // The smoke is rebuilt at the jump: the old pair is destroyed and a new pair
                    // is made at the unit's current position.
                    DiscardSmokeEffect();
                    CreateSmokeEffect();
                }
            }
        }

        /// <summary>
        /// UpdateVisible runs after the base call so the masks follow the settled morph state, and
        /// reaching underground also performs any pending jump.
        /// </summary>
        protected override void OnMorphCompleted()
        {
            base.OnMorphCompleted();
            UpdateVisible();
            if (isUnderGround)
            {
                JumpForward();
            }
        }

        /// <summary>
        /// Applies the stored position once and then clears it, so a later morph does not repeat
        /// the same jump.
        /// </summary>
        protected void JumpForward()
        {
            if (jumpPosition != Vector3.zero)
            {
                transform.position = jumpPosition;
                jumpPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// During a morph in either direction the unit is visible and targetable; only a settled
        /// underground state hides it, and any other state leaves the flags unchanged.
        /// </summary>
        protected void UpdateVisible()
        {
            if (isMorphing)
            {
                isInvisible = false;
                SetMask(UnitMask.canMove | UnitMask.targetable);
            }
            else if (currentMorphState == UnitMorphState.AU_Stalker_UnderGround)
            {
                ClearMask(UnitMask.canMove | UnitMask.targetable);
                isInvisible = true;
            }
            else if (currentMorphState == UnitMorphState.AU_Stalker_OnGround)
            {
                isInvisible = false;
                SetMask(UnitMask.canMove | UnitMask.targetable);
            }
        }

        public override void Morph(UnitMorphState newState)
        {
            // The masks are refreshed right after the base call, so they follow whatever morph
            // state the base call leaves.
            base.Morph(newState);
            UpdateVisible();
        }

        protected override void UpdateUnitState(UnitEvent e)
        {
            base.UpdateUnitState(e);
            // Only stand and move start or stop events swap the smoke, using isMoving as left by
            // the base update.
            if (e == UnitEvent.StandStart || e == UnitEvent.StandStop
                || e == UnitEvent.MoveStart || e == UnitEvent.MoveStop)
            {
                SetSmokeEffect(isMoving);
            }
        }

        protected void SetSmokeEffect(bool moving)
        {
            // Does nothing unless both instances exist; otherwise exactly one of the pair plays at
            // a time.
            if (m_standEffect == null || m_moveEffect == null)
            {
                return;
            }
            if (moving)
            {
                m_standEffect.Stop();
                m_moveEffect.Play();
            }
            else
            {
                m_standEffect.Play();
                m_moveEffect.Stop();
            }
        }

        protected void CreateSmokeEffect()
        {
            if (standEffect == null || moveEffect == null)
            {
                return;
            }
            // Each instance is spawned at the unit's position and then parented so it follows the
            // unit. If the move instance fails, the stand instance remains but SetSmokeEffect has
            // nothing to act on.
            GameObject obj = Instantiate(standEffect, transform.position, standEffect.transform.rotation) as GameObject;
            if (obj == null)
            {
                return;
            }
            obj.SetActive(true); // avoid effect not playing
            obj.transform.parent = transform;
            m_standEffect = obj.GetComponent<EffectBase>();

            obj = Instantiate(moveEffect, transform.position, moveEffect.transform.rotation) as GameObject;
            if (obj == null)
            {
                return;
            }
            obj.SetActive(true); // avoid effect not playing
            obj.transform.parent = transform;
            m_moveEffect = obj.GetComponent<EffectBase>();
        }

        protected void DiscardSmokeEffect()
        {
            // Unity's overloaded bool check also skips instances that are already destroyed. Each
            // effect is detached from the unit before DestroyEffect, and its reference is cleared
            // so the next CreateSmokeEffect starts fresh.
            if (m_standEffect)
            {
                m_standEffect.transform.parent = null;
                m_standEffect.DestroyEffect();
                m_standEffect = null;
            }
            if (m_moveEffect)
            {
                m_moveEffect.transform.parent = null;
                m_moveEffect.DestroyEffect();
                m_moveEffect = null;
            }
        }
    }
}
