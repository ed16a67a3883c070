/*
 * Shows a radial fill over a team's leader head that goes from 0 to 1 over a set time, then runs a
 * callback and destroys itself. Create places it under the battle UI root, attaches it to the
 * team's head, and leaves it inactive until StartTimer records the start time and duration from
 * PvpTime and activates it. CancelTimer destroys it without running the callback.
 */
using System;
using valriren;
using UnityEngine;

namespace valriren.UI
{
    public class UI_TeamHoldOn : MonoBehaviour
    {
        public AttachUIToObject m_attach;
        public UISprite m_sprite;

        private float mDuration;
        private float mTimeBegin;
        private Action mCallback;

        #region 框架

        private void OnEnable()
        {
            m_sprite.fillAmount = 0;
        }

        private void Update()
        {
            float t = PvpTime.time - mTimeBegin;

            if (t < mDuration)
            {
                // For example, a duration of 3 with 1.5 elapsed gives a fill of 0.5.
                m_sprite.fillAmount = Mathf.Clamp01(t / mDuration);
            }
            else
            {
                // Deactivating first stops further Update calls, so the callback runs once before
                // the object is destroyed.
                gameObject.SetActive(false);
                mCallback();

                GameObject.Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            // Detaches on every destruction, including CancelTimer.
            m_attach.SetAttachObject(null);
        }

        #endregion

        #region 主要逻辑

        //等待t秒钟后回调
        public void StartTimer(float t, Action callback)
        {
            mTimeBegin = PvpTime.time;
            mDuration = t;
            mCallback = callback;

            gameObject.SetActive(true);
        }

        public void CancelTimer()
        {
            GameObject.Destroy(gameObject);
        }

        #endregion

        #region 工厂函数

        public static UI_TeamHoldOn Create(UI_Team uiTeam)
        {
            if (uiTeam == null)
            {
                return null;
            }

            UI_TeamHoldOn h = UtilUI.AddChild<UI_TeamHoldOn>(UI_Singleton<UI_Battle>.Instance.dynamicRoot,
                                                             SiegeConfig.UIPrefab_TeamHoldOn, false);

            if (h)
            {
                h.m_attach.SetAttachObject(uiTeam.TeamLeader);
                h.gameObject.SetActive(false);
            }

            return h;
        }

        #endregion
    }
}
