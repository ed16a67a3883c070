/*
 * Looks up and spawns visual effects for unit events. Each race has an EffectConfig that maps unit
 * events to EventEffect entries. The static helpers turn a race and an event into a prefab, then
 * take an instance from the pool at a position based on the owner or on its effect area. Scale,
 * owner and event info are then passed to the instance's EffectBase, if it has one.
 */
using UnityEngine;
using System;

namespace valriren
{
    [Serializable]
	public class EffectConfig
	{
		public EventEffect[] eventEffects;
		/// <summary>
		/// The first entry whose event matches wins; a null array or no match returns null.
		/// </summary>
		public EventEffect GetEventEffect(UnitEvent e)
		{
			if (eventEffects == null) return null;
			int count = eventEffects.Length;
			for (int i = 0; i < count; ++i) {
				EventEffect ee = eventEffects[i];
				if (ee.uEvent == e) {
					return ee;
				}
			}
			return null;
		}
	}

    public class EffectManager : LevelSingleton<EffectManager>
    {
        //temp place for effect config.
        public EffectConfig unionEffect;
        public EffectConfig alienEffect;
        public EffectConfig neutralEffect;
		
		/// <summary>
		/// Returns null when the level has no EffectManager or when the race is not one of the
		/// three configured races.
		/// </summary>
		public static EventEffect GetEventEffect(Race race, UnitEvent e)
		{
			if(LevelSingleton<EffectManager>.Instance == null) return null;
			switch (race)
			{
				case Race.Union:
					return LevelSingleton<EffectManager>.Instance.unionEffect.GetEventEffect(e);
				case Race.Alien:
					return LevelSingleton<EffectManager>.Instance.alienEffect.GetEventEffect(e);
				case Race.Neutral:
					return LevelSingleton<EffectManager>.Instance.neutralEffect.GetEventEffect(e);
				default:
					return null;
			}
		}

		public static GameObject GetEventEffectPrefab(Race race, UnitEvent e)
		{
			EventEffect ee = GetEventEffect(race, e);
			if(ee == null) return null;
			return ee.effectObject;
		}

		/// <summary>
		/// The spawn position comes from GetEffectPosition; a null owner or prefab returns null
		/// before any spawn.
		/// </summary>
		public static GameObject CreateEffect(GameObject owner, GameObject effectObject)
		{
			if (effectObject == null || owner == null) return null;
			return CreateEffect(owner, effectObject, GetEffectPosition(owner, effectObject));
		}

		/// <summary>
		/// Keeps the prefab's own rotation and scale and passes no event info.
		/// </summary>
		public static GameObject CreateEffect(GameObject owner, GameObject effectObject, Vector3 position)
		{
			if (effectObject == null) return null;
			return CreateEffect(owner, effectObject, position, effectObject.transform.rotation,
				effectObject.transform.localScale, UnitEventInfo.None);
		}

		public static GameObject CreateEffect(GameObject owner, GameObject effectObject, 
			Vector3 position, Quaternion rotation, Vector3 scale, UnitEventInfo info)
		{
			if (effectObject == null) return null;
			
			// The instance comes from the pool, so it may be a reused object that still has
			// settings from earlier use; scale, owner and event info are set again below.
			GameObject go = PoolUtil.InstantiateWithPool(effectObject, position, rotation);
			if(go) {
				go.SetActive(true); //open for some reason, had better close in anywhere push in pool
				EffectBase effect = go.GetComponent<EffectBase>();
				if(effect) {
					effect.SetScale(scale);
					effect.AttachToObject(owner);
					effect.SetEventInfo(info);
				}
			}
			return go;
		}

		//获得effect的出生地
		protected static Vector3 GetEffectPosition(GameObject owner, GameObject effectprefab)
		{
			// Uses the owner's effect-area center only when the owner has an EffectComponent and
			// the prefab's EffectBase turns on useEffectAreaOffset. Otherwise the owner's own
			// position is used, and a null input gives Vector3.zero.
			if(owner == null || effectprefab == null)
				return Vector3.zero;
			EffectComponent oc = owner.GetComponent<EffectComponent>();
			EffectBase effect = effectprefab.GetComponent<EffectBase>();
			if (oc == null || effect == null || !effect.useEffectAreaOffset)
				return owner.transform.position;
			return oc .effectAreaCenter;
		}
    }
}
