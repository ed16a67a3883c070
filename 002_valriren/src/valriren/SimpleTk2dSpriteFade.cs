/*
 * Fades every tk2dSprite under this object in and out by stepping alpha on a 0.02-second repeating
 * Invoke. Awake collects the sprites, inactive ones included, and hooks the pool's spawn and
 * despawn events. Spawning resets the alphas to 0 and starts addAlpha, while clearSprite switches
 * to subAlpha. Once every sprite reaches 0, subAlpha destroys the object, through the pool if it
 * was spawned from there and with Destroy otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class SimpleTk2dSpriteFade : MonoBehaviour
    {
        private List<tk2dSprite> m_SpriteList = new List<tk2dSprite>();

        private bool bSpawned = false;

        /// <summary>
        /// The alpha step per tick is 0.001 × m_speed; at 4 that is 0.004 every 0.02 s, so a fade
        /// from 0 to 1 takes about 250 ticks, roughly 5 seconds.
        /// </summary>
        public float m_speed = 4*1;
        public float m_maxAlpha = 1.0f;

        void Awake()
        {
            m_SpriteList.Clear();

            gameObject.GetComponentsInChildren<tk2dSprite>(true, m_SpriteList);

            PoolUtil.RegisterOnSpawnedEvent(gameObject, onSpawned);
            PoolUtil.RegisterOnDespawnedEvent(gameObject, onDespawned);
        }

        public void spawnedInit()
        {
            bSpawned = true;
            initSprite();
        }

        public void initSprite()
        {
            foreach (var t2d in m_SpriteList)
            {
                Color color = t2d.color;
                color.a = 0.0f;
                t2d.color = color;
            }
            
            // Cancelling the fade-out first keeps the two repeating calls from fighting over the
            // same alphas.
            CancelInvoke("subAlpha");
            InvokeRepeating("addAlpha", 0, 0.02f);
        }

        public void clearSprite()
        {
            CancelInvoke("addAlpha");
            InvokeRepeating("subAlpha", 0, 0.02f);
        }

        void onSpawned()
        {
            spawnedInit();
        }

        void onDespawned()
        {
            bSpawned = false;
        }

        void addAlpha()
        {
            var iter = m_SpriteList.GetEnumerator();
            var bLastOne = true;
            while (iter.MoveNext())
            {
                Color color = iter.Current.color;
                color.a = Mathf.Min(m_maxAlpha, color.a + 0.001f* m_speed);
                iter.Current.color = color;

                if (color.a != 1)
                {
                    bLastOne = false;
                }
            }

            // The repeating call cancels itself once the loop finds every sprite at alpha exactly
            // 1.
            if (bLastOne)
            {
                CancelInvoke("addAlpha");
            }
        }

        void subAlpha()
        {
            var iter = m_SpriteList.GetEnumerator();
            var bLastOne = true;
            while (iter.MoveNext())
            {
                Color color = iter.Current.color;
                color.a = Mathf.Max(0.0f, color.a - 0.001f * m_speed);
                iter.Current.color = color;

                if (color.a != 0)
                {
                    bLastOne = false;
                }
            }

            if (bLastOne)
            {
                CancelInvoke("subAlpha");
                // bSpawned chooses the exit path: pooled objects go back to the pool, and others
                // are destroyed outright.
                if (bSpawned)
                {
                    PoolUtil.DestroyWithPool(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

}
