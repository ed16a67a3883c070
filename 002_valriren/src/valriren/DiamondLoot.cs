/*
 * A loot pickup that, on its first Start, adds its diamond amount to the user profile and then
 * destroys its own game object.
 */
using System;
using UnityEngine;

namespace valriren
{
    public class DiamondLoot : BaseLoot
    {

        public int m_Diamond;

        #region Loot

        private void addDiamondTOUser()
        {
            GlobalManager.Instance.UserProfile.AddValue(UserProfile.DIAMOND, m_Diamond);          
        }

        void Start()
        {
            addDiamondTOUser();
            GameObject.Destroy(gameObject);
        }

        #endregion


        public override void GetValue(ref string value)
        {
            // Convert.ToInt32 gives 0 for null and throws on non-numeric text.
            m_Diamond = Convert.ToInt32(value);
        }

    }
}
