/*
 * Shared base for the energy progress bars. On wake it finds the slider and its foreground and
 * background sprites, and it hides itself when team leader mode is off. Subclasses override
 * CurrentValue and call ShowNumberAnimation on each change, which steps the label and slider from
 * the old value to the new. mLimitValue is the value that fills the slider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren.UI
{
    public class UI_ProgressUnitSkillBase : UI_ResourceGainEffect
    {
        public UISprite m_upLineSprite;
        public UISprite m_buttomLineSprite;
        public UILabel m_valueLabel;
        public int m_size = 205;
        public int m_bottomline = 50;

        protected UISlider mSlider;
        protected UISprite mFgSprite;
        protected UISprite mBgSprite;

        /// <summary>
        /// The value at which the slider is full; intermediate values are divided by it and clamped
        /// to 0..1.
        /// </summary>
        protected float mLimitValue = 10;
        protected int mLastValue = -1;

        protected override void OnAwake()
        {
            mSlider = GetComponent<UISlider>();
            if (mSlider)
            {
                mFgSprite = mSlider.foregroundWidget as UISprite;
                mBgSprite = mSlider.backgroundWidget as UISprite;
            }
            if (!UI_Mode.TeamLeaderMode)
            {
                this.gameObject.SetActive(false);
            }
        }

        protected override void Terminate()
        {
            StopAllCoroutines();
            base.Terminate();
        }

        protected void ShowNumberAnimation(int ov, int nv)
        {
            // Stopping by name first keeps a single animation running; StartCoroutine cannot run
            // on an inactive object, so the label then waits for OnEnable to write CurrentValue.
            StopCoroutine("PlayNumberAnimation");
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("PlayNumberAnimation", new Vector2i() { x = ov, y = nv });
            }
        }

        public virtual int CurrentValue
        {
            get { return 0; }
            set { }
        }

        void OnEnable()
        {
            m_valueLabel.text = CurrentValue.ToString();
        }
        void OnDisable()
        {
            m_valueLabel.text = CurrentValue.ToString();
        }
        IEnumerator PlayNumberAnimation(Vector2i v)
        {
            // At most about ten steps: 0 to 25 gives step ceil(2.5) = 3 and n = 8, so the label
            // shows 3, 6, ..., 24 and then 25; 25 to 0 gives 22 down to 1 and then 0.
            int abs = Mathf.Abs(v.y - v.x);
            int step = Mathf.Max(Mathf.CeilToInt(abs / 10f), 1);
            int n = abs / step;
            // Equal values give abs 0, step 1 and n 0, so only the final label write runs.
            step *= v.y <= v.x ? -1 : 1;
            for (int i = 1; i <= n; ++i)
            {
                int nv = v.x + step * i;
                m_valueLabel.text = nv.ToString();
                if (mSlider)
                {
                    mSlider.value = Mathf.Clamp01(nv / mLimitValue);
                }
                // The tiny wait makes each step last about one frame.
                yield return new WaitForSeconds(0.001f);
            }
            m_valueLabel.text = v.y.ToString();

        }
    }
}
