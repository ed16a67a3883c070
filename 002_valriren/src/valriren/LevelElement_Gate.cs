/*
 * Switches a gate between its closed and open visuals. Closing turns the obstacles on at once.
 * Opening leaves them in place for 2 seconds of PvpTime and then removes them. The component
 * enables itself only while an opening delay is pending, so RealUpdate does work only then.
 */
using UnityEngine;
using valriren.GameServer.Models;



namespace valriren
{
    public class LevelElement_Gate : PvpBehaviour
    {
        public bool m_isOpen;
        public GameObject m_closed;
        public GameObject m_open;
        public GameObject m_obsacles;

        /// <summary>
        /// A negative value means no opening is pending.
        /// </summary>
        private float mWaitOpening = -1f; 

        public bool IsOpen
        {
            get { return m_isOpen; }
        }

        protected override void RealAwake()
        {
            Open(m_isOpen);
            // Applying the start state sets the visuals but cancels any delay, so the obstacles
            // keep their scene state until Open is next called.
            mWaitOpening = -1f;
            enabled = false;
        }

        public void Open(bool bOpen)
        {
            m_closed.SetActive(!bOpen);
            m_open.SetActive(bOpen);
            m_isOpen = bOpen;

            if (bOpen)
            {
                // Example: opening at time 30 clears the obstacles on the first update at time 32
                // or later.
                mWaitOpening = PvpTime.time + 2f;
                enabled = true;
            }
            else
            {
                // Closing blocks at once and cancels any pending opening timer.
                m_obsacles.SetActive(true);
                mWaitOpening = -1f;
            }
        }

        protected override void RealUpdate()
        {
            if (mWaitOpening < 0f)
                return;
            if (PvpTime.time >= mWaitOpening)
            {
                m_obsacles.SetActive(false);
                // Once the obstacles are cleared, the component disables itself again to stop
                // further updates.
                enabled = false;
                mWaitOpening = -1f;
            }
        }
    }
}
