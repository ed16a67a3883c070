/*
 * Drives the skill energy bar from the local player's energy, animating the number whenever the
 * value changes. OnStart registers the bar with the battle UI, takes the energy cap as the slider
 * limit, sizes the line sprites from the count of available skills and creates a ring-range
 * marker. The public ring methods then move, show, resize and tint that marker, so OnStart must
 * have run before any of them is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.UI
{
    public class UI_ProgressSkillButton : UI_ProgressUnitSkillBase
    {
        public override int CurrentValue
        {
            get
            {
                return mLastValue;
            }
            // Runs only when the value really changes, so the per-frame assignment in Update does
            // nothing while energy holds steady; mLastValue starts at -1, so the first assignment
            // animates.
            set
            {
                if (mLastValue != value)
                {
                    ShowNumberAnimation(mLastValue, value);
                    mLastValue = value;
                    UpdatePipe();
                }
            }
        }

        void Update()
        {
            CurrentValue = LocalPlayer.GetEnergy ();
        }
        protected override void OnStart()
        {
            UI_Battle.Instance.SetSkillButtonProgress(this);
            mLimitValue = LocalPlayer.maxEnergy;
            CurrentValue = LocalPlayer.GetEnergy ();
            int n = LocalPlayer.avaliableSkills.Count;
            int iSize = n * m_size + m_bottomline;
            m_buttomLineSprite.SetDimensions(iSize, m_buttomLineSprite.height);
            m_upLineSprite.SetDimensions(iSize - 33, m_upLineSprite.height);
            InitRingRange();
        }

        private List<UI_ButtonUnitSkill> mActiveItems;

        /// <summary>
        /// A button that is already registered is ignored, so it cannot be listed twice.
        /// </summary>
        public void AddItem(UI_ButtonUnitSkill btn)
        {
            if (mActiveItems == null)
            {
                mActiveItems = new List<UI_ButtonUnitSkill>();
            }
            if (!mActiveItems.Contains(btn))
            {
                mActiveItems.Add(btn);
                UpdatePipe();
            }
        }

        protected void UpdatePipe()
        {
        }

        private void EnablePipe(  bool b)
        {
            m_upLineSprite.enabled = b;
        }

        UI_RingRange mRingRange;
        private Color mBuffColor = new Color(0,1,0,0.2f);
        private Color mDebuffColor = new Color(1,0,0,0.2f);
        void InitRingRange()
        {
            // The marker is created only once, so a repeated InitRingRange reuses it.
            if (!mRingRange)
            {
                mRingRange = UI_RingRange.Create();
            }
            mRingRange.rotationSpeed = 0;// rotation disabled
        }

        public void UpdateRingRangePos(Vector3 pos)
        {
            mRingRange.transform.position = pos;
        }

        public void ShowRingRange(bool bShow)
        {
            mRingRange.gameObject.SetActive(bShow);
        }

        /// <summary>
        /// Shows the marker as well; buffs tint it green and debuffs red, both at 0.2 alpha.
        /// </summary>
        public void SetRingRange(float r, bool bBuff)
        {
            mRingRange.range = r;
            mRingRange.color = bBuff ? mBuffColor : mDebuffColor;
            mRingRange.gameObject.SetActive(true);
        }
    }
}
