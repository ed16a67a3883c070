/*
 * Setup hooks a spawner can call on any loot item. Each default does nothing, so a subclass
 * overrides only the hooks it reads.
 */
using UnityEngine;
using ZenneRex.DataManager;

namespace valriren
{
    public class BaseLoot : PvpSyncBehaviour
    {

        public virtual void InitPosition(Vector3 pos, float range)
        {

        }

        public virtual void GetValue(ref string value)
        {

        }

        public virtual void GetPercent(float percent)
        {

        }

        public virtual void GetTaget(Player ply)
        {

        }


        public virtual void GetHost(BaseUnit unit)
        {
        }
    }
}
