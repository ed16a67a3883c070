/*
 * Keeps an object pinned at a fixed offset from an arms fighter unit. Init places it and attaches
 * an optional pooled effect, and each update moves it back to the fighter's position plus the
 * offset.
 */
using UnityEngine;

namespace valriren
{
    public class Projectile_ArmsFighter : PvpBehaviour
    {
        public GameObject effectPrefab;
        protected Unit_ArmsFighter fighter;
        /// <summary>
        /// The default places it 50 units below the fighter on Y.
        /// </summary>
        public Vector3 offsetToFighter = new Vector3(0, -50, 0);

        public void Init(Unit_ArmsFighter f)
        {
            if(f == null){
                return;
            }
            fighter = f;
            transform.position = fighter.transform.position + offsetToFighter;

            if(effectPrefab)
            {
                GameObject effect = PoolUtil.InstantiateWithPool(effectPrefab, transform.position);
                EffectBase effectScript = effect.GetComponent<EffectBase>();
                if(effectScript)
                {
                    effectScript.AttachToObject(gameObject);
                }
                effect.SetActive(true);
            }
        }

        protected override void RealUpdate()
        {
            // Before a successful Init, or once the fighter is destroyed, the object stays where
            // it is.
            if(fighter){
                transform.position = fighter.transform.position + offsetToFighter;
            }
        }
    }
}
