/*
 * A gold pickup that pays the last attacker of its host unit's battle. A spawner calls GetHost and
 * GetValue first. Start then raises a ResourceCollected event on the host, credits the player, and
 * returns the object to the pool instead of destroying it.
 */
using System;
using UnityEngine;
using ZenneRex.GameServerSDK;
using valriren.GameServer;

namespace valriren
{
    public class GoldLoot : BaseLoot
    {

        public int m_gold;
        private Player player;
        private BaseUnit m_unit;

        #region Loot

        private void addGoldTOUser()
        {
            // The implicit bool check skips the credit when GetHost found no preAttackerPlayer.
            if (player)
            {
                player.AddGold(m_gold);
            }                  
        }

		void Start(){
			ShowEffect();
			addGoldTOUser();
            PoolUtil.DestroyWithPool(this.gameObject);
		}

        #endregion




        public void ShowEffect()
        {
            // m_unit is dereferenced without a check, so GetHost must have received a live unit
            // before Start runs.
            m_unit.RaiseUnitEvent(UnitEvent.ResourceCollected, m_unit, m_gold);
        }
            



        public override void GetTaget(Player ply)
        {
            player = ply;
        }

        public override void GetHost(BaseUnit unit)
        {
            if (unit)
            {
                GetTaget(unit.battle.preAttackerPlayer);
                m_unit = unit;
            }
        }


        public override void GetValue(ref string value)
        {
            m_gold = Convert.ToInt32(value);
        }
    }
}
