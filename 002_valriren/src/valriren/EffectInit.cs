/*
 * Each time this object is enabled, spawns pooled copies of the listed effect prefabs, attaches
 * them to it and starts them, then destroys the tracked ones when it is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class EffectInit : MonoBehaviour
    {
        public GameObject[] effects;

        public List<EffectBase> instanceList = new List<EffectBase>();
        
        void OnEnable()
        {
            foreach (var iter in effects)
            {
                if(iter == null) continue ;
                
                // The spawn rotation is the prefab's rotation combined with this object's
                // rotation.
                GameObject g = PoolUtil.InstantiateWithPool(iter.gameObject, transform.position, iter.transform.rotation*transform.rotation);
                g.SendMessage("AttachToObject", this.gameObject, SendMessageOptions.DontRequireReceiver);
                g.SetActive(true);

                // Only objects with an EffectBase are played and tracked; any others are spawned
                // but not destroyed in OnDisable.
                var e = g.GetComponent<EffectBase>();
                if (e != null)
                {
                    e.Play();
                    instanceList.Add(e);
                }
            }
        }
        
        void OnDisable()
        {
            foreach (var e in instanceList)
            {
                if (e != null)
                    e.DestroyEffect();
            }
            instanceList.Clear();
        }
    }
}
