/*
 * Builds, once and lazily, a list of the names of every SkillIDEnum member that starts with
 * "Skill_", in enum declaration order. Access goes through Instance, which is the only caller of
 * Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace valriren
{
    public class PlayerSkills
    {
        private List<string> mItems;
        private static PlayerSkills mInstance;
        public PlayerSkills()
        {
        }

        public string[] Items
        {
            // Returns a copy, so callers cannot change the cached list.
            get { return mItems.ToArray(); }
        }

        private void Init()
        {
            if (mItems == null)
            {
                mItems = new List<string>();

                string[] temArr = Enum.GetNames(typeof(SkillIDEnum));
                foreach (string temStr in temArr)
                {
                    if (temStr.StartsWith("Skill_"))
                        mItems.Add(temStr);
                }
            }
        }

        public static PlayerSkills Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new PlayerSkills();
                    mInstance.Init();
                }
                return mInstance;
            }
        }
    }
}
