/*
 * Shows the team leader energy bar and the pipe sprites that join it to unit buttons. Buttons
 * register through AddItem, and each new button or value change recomputes the pipe from the
 * lowest index among the ready buttons. OnStart takes the limit from the local player and widens
 * the bottom line to the in-battle team leader count. GetLocalPosition maps a cost to an x offset
 * along the foreground sprite.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.UI
{
    public class UI_ProgressUnitButton : UI_ProgressUnitSkillBase
    {
        public UISprite m_pipeOutSprite;

        public override int CurrentValue
        {
            get
            {
                return mLastValue;
            }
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

        /// <summary>
        /// Routes a reported value through CurrentValue, so the animation and the pipe refresh run
        /// as they do for any other change.
        /// </summary>
        void HandleOnDebrisValueChanged(int v)
        {
            CurrentValue = v;
        }

        protected override void OnStart()
        {
            if (LocalPlayer)
            {
			    mLimitValue = LocalPlayer.GetMaxEnergy ();
                Adapter(LocalPlayer.TeamLeaderInBattleCount);
            }
            else
            {
                UniLog.LogError("LocalPlayer is NULL.");
            }
        }
        protected override void Terminate()
        {
            base.Terminate();
        }
        public void Adapter(int n)
        {
            // For 2 team leaders and the defaults, the bottom line becomes 2 * 205 + 50 = 460
            // wide.
            m_buttomLineSprite.SetDimensions(n * m_size + m_bottomline, m_buttomLineSprite.height);
            Vector3 lp = m_hitPointTrans.localPosition;

            lp.x = m_buttomLineSprite.transform.localPosition.x + m_buttomLineSprite.width - 50; // 50 is the half of point sprite
            m_hitPointTrans.localPosition = lp;
        }

        public Transform ThumbRoot { get { return mFgSprite.transform; } }

        public Vector3 GetLocalPosition(int cost)
        {
            // mLimitValue is a float, so the division is not truncated: cost 5 against limit 10
            // gives -0.5 * width, cost 0 gives -width, and a cost equal to the limit gives 0.
            return new Vector3(-mFgSprite.width * (1 - cost / mLimitValue), 0, 0);
        }
        private List<UI_UnitBtn> mActiveItems;
        /// <summary>
        /// A button already in the list is skipped; a new one triggers a pipe recompute.
        /// </summary>
        public void AddItem(UI_UnitBtn btn)
        {
            if (mActiveItems == null)
            {
                mActiveItems = new List<UI_UnitBtn>();
            }
            if (!mActiveItems.Contains(btn))
            {
                mActiveItems.Add(btn);
                UpdatePipe();
            }
        }

        protected void UpdatePipe()
        {
            // With no registered buttons both pipe sprites are hidden.
            if (mActiveItems == null )
            {
                EnablePipe(false);
                return;
            }
            // The count serves as a "none ready" sentinel; the loop lowers it to the smallest
            // index among ready buttons.
            int index = mActiveItems.Count;
            for (int i = 0, imax = mActiveItems.Count; i < imax; ++i)
            {
                if (mActiveItems[i].index < index && mActiveItems[i].IsReady)
                {
                    index = mActiveItems[i].index;
                }
            }

            // With 4 buttons whose ready ones have indices 1 and 3, index is 1 and the up line is
            // (4 - 1) * 205 + 50 - 33 = 632 wide.
            if (index < mActiveItems.Count)
            {
                m_upLineSprite.SetDimensions((mActiveItems.Count - index) * m_size + m_bottomline - 33, m_upLineSprite.height);
                EnablePipe(true);
            }
            else
            {
                EnablePipe(false);
            }
        }

        private void EnablePipe(  bool b)
        {
            m_upLineSprite.enabled = b;
            m_pipeOutSprite.enabled = b;
        }
    }

}
