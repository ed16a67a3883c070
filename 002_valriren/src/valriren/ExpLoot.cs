/*
 * A loot pickup that, on its first Start, adds its experience amount to the user profile and then
 * destroys its own game object.
 */
using System;
using UnityEngine;

namespace valriren
{
    public class ExpLoot :BaseLoot
    {

        public int m_exp;

        #region Loot

        private void addExpTOUser()
        {
            GlobalManager.Instance.UserProfile.AddValue(UserProfile.EXP, m_exp);     
        }

        void Start()
        {
            addExpTOUser();
            GameObject.Destroy(gameObject);
        }

        #endregion

        public override void GetValue(ref string value)
        {
            // Convert.ToInt32 gives 0 for null and throws on non-numeric text.
            m_exp = Convert.ToInt32(value);
        }

    }
}
