/*
 * Spawns visual effects for a unit in three ways: one-shot effects per unit event, looping effects
 * that follow a unit state, and effects parented to the unit when it wakes. Events arrive through
 * the unit's UnitEventCallback, which is subscribed in RealAwake and removed in OnDestroy.
 * OnUnitEvent picks the matching EventEffect from the local list, or else the race-wide one from
 * EffectManager. It applies an optional cooldown and passes position, rotation and scale to
 * EffectManager.CreateEffect. StateEffect entries are polled every frame and play or stop their
 * effect when their state flips.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

namespace valriren
{
	/// <summary>
	/// Pairs a unit event with the prefab to spawn. cd is the minimum PvpTime gap between spawns; a
	/// value of 0 or less means no limit.
	/// </summary>
	[System.Serializable]
	public class EventEffect
	{
		public UnitEvent uEvent;
		public GameObject effectObject;
        public float cd = 0;
	}

	[System.Serializable]
	public class StateEffect
    {
        public UnitState state;
        public GameObject effectPrefab;
        protected EffectBase effect;
        protected GameObject effectGo;
        /// <summary>
        /// The last observed state. Starting false means the first active frame triggers Play,
        /// while an initially inactive state triggers nothing.
        /// </summary>
        protected bool preCheck = false;

        public void Update(BaseUnit u)
        {
            // The effect object is created on the first Update that has a unit and a prefab, and
            // creation is retried on later calls until it succeeds.
            if (effectGo == null && effectPrefab != null)
            {
                effectGo = InstantiateEffect(effectPrefab, u);
                if (effectGo)
                {
                    effect = effectGo.GetComponent<EffectBase>();
                }
            }

            // Without an EffectBase on the spawned object, the state is not tracked at all.
            if (effect == null || u == null) { return; }

            bool curCheck = u.CheckState(state);
            if (curCheck != preCheck)
            {
                if (curCheck)
                {
                    effect.Play();
                }
                else
                {
                    effect.Stop();
                }
                preCheck = curCheck;
            }
        }

        /// <summary>
        /// Position comes from the unit and rotation from the prefab. The spawned EffectBase, if
        /// any, is attached to the unit's game object.
        /// </summary>
        protected GameObject InstantiateEffect(GameObject prefab, BaseUnit u)
        {
            if (u == null || effectPrefab == null) { return null; }
			GameObject newEffect = PoolUtil.InstantiateWithPool(effectPrefab, u.transform.position, prefab.transform.rotation);
			if (newEffect == null)
			{
				return null;
			}
			newEffect.SetActive(true);
			EffectBase behaviour = newEffect.GetComponent<EffectBase>();
			if (behaviour)
			{
				behaviour.AttachToObject(u.gameObject);
			}
			return newEffect;
        }
    }

	[DisallowMultipleComponent]
	public class EffectComponent : BaseUnitComponent
	{
		public EventEffect[] effects;
        public StateEffect[] stateEffects;
        public EffectBase[] initialEffects;

		/// <summary>
		/// Last spawn time per event, consulted only for effects whose cd is above 0.
		/// </summary>
		protected Dictionary<UnitEvent, float> effectsCreateTime = new Dictionary<UnitEvent, float>();
        /// <summary>
        /// Last accepted time per prefab instance ID, used by CheckCustomEffectCD.
        /// </summary>
        protected Dictionary<int, float> customEffectCd = new Dictionary<int, float>();

		/// <summary>
		/// Full width and height of the box used for random positions; each axis spans half of it
		/// on either side of effectAreaCenter.
		/// </summary>
		public Vector2 effectArea = new Vector2(40f, 50f);
        public Vector2 effectAreaOffset = new Vector2(0f, 25f);
        [Range(0.1f, 10f)]
        public float effectScale = 1f;

        private UnitEvent currentEvent;
        private tk2dSpriteAttachPoint attachPointCom;
		private tk2dSprite sprite;

        private Quaternion rotateOffset = Quaternion.Euler(0, 0, 90);
        private Quaternion rotateFlipx = Quaternion.Euler(0, 0, 180);

		/// <summary>
		/// Initial effects are created here once, after the event subscription.
		/// </summary>
		protected override void RealAwake()
		{
			attachPointCom = GetComponent<tk2dSpriteAttachPoint>();
			sprite = GetComponent<tk2dSprite>();

			if(unit)
			{
				unit.UnitEventCallback += OnUnitEvent;
			}

            CreateInitialEffects(initialEffects);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (unit)
			{
				unit.UnitEventCallback -= OnUnitEvent;
			}
		}

        /// <summary>
        /// Clearing both timers means the next spawns are not throttled by times recorded before
        /// cleanup.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();

            effectsCreateTime.Clear();
            customEffectCd.Clear();
        }

		protected void Update()
        {
            if (PvpEngine.SkipUnityFrame) { return; }

            if (stateEffects != null)
            {
                for (int i = 0; i < stateEffects.Length; ++i)
                {
                    if (stateEffects[i] != null)
                    {
                        stateEffects[i].Update(unit);
                    }
                }
            }
        }

        /// <summary>
        /// On success this returns true and records the current time; while fewer than cd seconds
        /// have passed since the last accepted call, it returns false and records nothing. A
        /// missing entry or a stored 0 counts as never spawned. Example: accepted at 10.0 with cd
        /// 2, a call at 11.5 returns false and a call at 12.0 returns true.
        /// </summary>
        public bool CheckCustomEffectCD(GameObject effectPrefab, float cd)
        {
            if (effectPrefab == null) { return false; }

            int instanceID = effectPrefab.GetInstanceID();
            float time = 0f;
            customEffectCd.TryGetValue(instanceID, out time);
            if (time > 0 && PvpTime.time - time < cd) { return false; }
            customEffectCd[instanceID] = PvpTime.time;
            return true;
        }

		private void OnUnitEvent(UnitEventInfo info)
		{
            if (isApplicationQuiting) { return; }
            if (!gameObject.activeInHierarchy) { return; }

            // Stored first because isUseAttachPoint and effectRotation read currentEvent.
            currentEvent = info.unitEvent;
            EventEffect effect = GetEventEffect(info.unitEvent);
            if(effect == null || effect.effectObject == null) { return; }

            if (effect.cd > 0)
            {
                float time = 0f;
                effectsCreateTime.TryGetValue(currentEvent, out time);
                // A rejected spawn leaves the stored time unchanged, so the cooldown runs from the
                // last accepted spawn.
                if (time > 0 && PvpTime.time - time < effect.cd) { return; }
                effectsCreateTime[currentEvent] = PvpTime.time;
            }

            bool useAreaOffset = false;
            bool useRandom = false;
            GameObject effectObject = effect.effectObject;
            // The placement flags come from the prefab's EffectBase. Without one, the effect
            // spawns at the attach point or the unit origin.
            EffectBase effectCompo = effectObject.GetComponent<EffectBase>();
            if(effectCompo)
            {
                useAreaOffset = effectCompo.useEffectAreaOffset;
                useRandom = effectCompo.useEffectAreaRandom;
            }
            Vector3 scale = new Vector3(effectScale, effectScale, effectScale);
            Vector3 position = GetEffectPosition(isUseAttachPoint, useAreaOffset, useRandom);
            // effectRotation is identity only when no attach point is used, and in that case the
            // prefab's own rotation is passed.
            EffectManager.CreateEffect(gameObject, 
                    effectObject, 
                    position,
                    effectRotation != Quaternion.identity ? effectRotation : effectObject.transform.rotation, 
                    scale, 
                    info
                );
		}

		/// <summary>
		/// Local entries take precedence over EffectManager's race-wide entry, and the first match
		/// in array order wins; GetEventEffectPrefab follows the same order.
		/// </summary>
		private EventEffect GetEventEffect(UnitEvent e)
		{
			for (int i = 0; i < effects.Length; ++i)
			{
				if (effects[i].uEvent == e)
				{
					return effects[i];
				}
			}
			return EffectManager.GetEventEffect(unit.race, e);
        }

        public GameObject GetEventEffectPrefab(UnitEvent e)
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                if (effects[i].uEvent == e)
                {
                    return effects[i].effectObject;
                }
            }
            EventEffect eventEffect = EffectManager.GetEventEffect(unit.race, e);
            return eventEffect == null ? null : eventEffect.effectObject;
        }

        /// <summary>
        /// 获取特效生成位置
        /// </summary>
        public Vector3 GetEffectPosition(bool useAttachPoint, bool useAreaOffset, bool useAreaRandom)
        {
			// Precedence is: attach point, then random spot in the area, then area center, then
			// unit origin.
			if (useAttachPoint)
			{
				return attachPositionPosition;
			}
			else if (useAreaRandom)
			{
				return randomEffectPosition;
			}
            else if (useAreaOffset)
            {
                return effectAreaCenter;
            }
            else
            {
                return transform.position;
            }
        }

        /// <summary>
        /// 带有偏移的单位中心点
        /// </summary>
        public Vector3 effectAreaCenter { get { return transform.position + new Vector3(effectAreaOffset.x, effectAreaOffset.y); } }

        /// <summary>
        /// 获取挂载点的位置
        /// </summary>
		public Vector3 attachPositionPosition
		{
			get
			{
				return attachPoint != null ? attachPoint.position : effectAreaCenter;
			}
		}

        /// <summary>
        /// 获取随机生成位置
        /// </summary>
		public Vector3 randomEffectPosition
		{
			get
			{
				// Each axis draws from PseudoRandom between the negative and positive area size
				// and halves the result. With the default 40 by 50 area, x stays within ±20 and y
				// within ±25 around the center, which by default sits 25 above the origin.
				float x = PseudoRandom.Range(-effectArea.x, effectArea.x) * 0.5f;
				float y = PseudoRandom.Range(-effectArea.y, effectArea.y) * 0.5f;
				return new Vector3(x, y, 0) + effectAreaCenter;
			}
		}

		private Quaternion effectRotation
		{
			get
			{
                // With an attach point, the result is its rotation turned 90° about Z, with a
                // further 180° when the sprite is not flipped on X.
                if (isUseAttachPoint)
                {
                    if(sprite.FlipX)
                    {
                        return attachPoint.transform.rotation * rotateOffset;
                    }
                    else
                    {
                        return attachPoint.transform.rotation * rotateOffset * rotateFlipx;
                    }
				}
                else
                {
                    return Quaternion.identity;
                }
			}
		}

        private Transform attachPoint
        {
            get
            {
                // Only the first attach point is ever used.
                if (attachPointCom != null && attachPointCom.attachPoints.Count > 0) 
                {
                    return attachPointCom.attachPoints[0];
                }
                else
                {
                    return null;
                }
            }
        }

		private bool IsEventEffectRandomPos(UnitEvent e)
		{
            if (e == UnitEvent.GetHit) { return true; }

            return false;
		}

        private bool isUseAttachPoint
        {
            get
            {                
                // The attach point applies only to AttackActionRelease, and only when the sprite
                // has at least one attach point.
                if(currentEvent == UnitEvent.AttackActionRelease && attachPoint != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Each non-null entry is taken from the pool at the unit's position, parented to the unit
        /// and activated; failed instantiations are skipped.
        /// </summary>
        protected void CreateInitialEffects(EffectBase[] effects)
		{
            foreach (var effect in effects)
            {
                if(effect == null) { continue; }

                GameObject newEffect = PoolUtil.InstantiateWithPool(effect.gameObject, transform.position, effect.transform.rotation);
                if (newEffect)
                {
                    newEffect.transform.parent = transform;
                    newEffect.SetActive(true);
                }
			}
		}
	}
}
