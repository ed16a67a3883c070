/*
 * Tracks which player-tagged and AI-tagged units stand inside a grid trigger area, and reports
 * which side holds it uncontested. Units that enter are added to a set and subscribed to their
 * unit events. Units that leave or die are removed from it, and each change adjusts a count for
 * their side. After every count change, Check first clears any earlier report and then reports a
 * capture for the side that alone has units present. Pause and Resume also hide and show the range
 * display.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren;

namespace valriren {
    public class StriveTrigger_ByNear : StriveTrigger {

        int m_nPlayer = 0;
        int m_nAI = 0;

        bool m_strived = false;

        /// <summary>
        /// Only a successful removal from this set lowers a count, so a unit that dies and later
        /// exits is subtracted once.
        /// </summary>
        HashSet<BaseUnit> m_inside = new HashSet<BaseUnit>();

        protected override void RealAwake() {
            InitCollider();
        }

        public override void Pause() {
            base.Pause();
            OnShowRangeRenderCallback(false);
        }

        public override void Resume() {
            base.Resume();
            OnShowRangeRenderCallback(true);
        }

        public override void SetActive(bool toActive) {
            gameObject.SetActive(toActive);
        }

        void OnTriggerEnterGT(GridsTrigger other) {
            if (other == null) { return; }
            OnTriggerEnterGTCallback(other);
            var u = other.GetComponent<BaseUnit>();
            if (u == null) { return; }
            u.UnitEventCallback += OnUnitEventCallback;
            m_inside.Add(u);
            Mark(u.Tag, 1);
        }

        void OnTriggerStayGT(GridsTrigger other) {

        }

        void OnTriggerExitGT(GridsTrigger other) {
            if (other == null) { return; }
            OnTriggerExitGTCallback(other);
            var u = other.GetComponent<BaseUnit>();
            if (u == null) { return; }
            u.UnitEventCallback -= OnUnitEventCallback;
            if (m_inside.Remove(u)) {
                Mark(u.Tag, -1);
            }
        }

        public override bool ShouldPlayerCapture {
            get {
                // With two player units and no AI units this is true; with one of each it is
                // false.
                return m_nPlayer > 0 && !(m_nAI > 0);
            }
        }

        void OnUnitEventCallback(UnitEventInfo info) {
            if (info.unitEvent == UnitEvent.UnitDead && m_inside.Remove(info.sender)) {
                Mark(info.sender.Tag, -1);
            }
        }

        /// <summary>
        /// A tag matching neither side leaves both counts unchanged but still re-runs Check, which
        /// clears and re-sends the current report.
        /// </summary>
        void Mark(string t, int n) {
            if (t == SiegeConfig.tagOfPlayer) {
                m_nPlayer += n;
                // Counts are clamped at zero.
                if (m_nPlayer < 0) { m_nPlayer = 0; }
            } else if (t == SiegeConfig.tagOfAI) {
                m_nAI += n;
                if (m_nAI < 0) { m_nAI = 0; }
            }

            Check();
        }

        void Check() {
            if (m_strived) {
                // The clear always uses the player tag, even when the earlier report was for the
                // AI side.
                OnStrivedCallback(PlayerTag.Player.ToString(), false);
                m_strived = false;
            }

            // An empty or contested area reports nothing, so after the clear above it is left
            // without a holder.
            if (m_nPlayer <= 0 && m_nAI <= 0) {
                return;
            } else if (m_nPlayer > 0 && m_nAI > 0) {
                return;
            } else if (m_nPlayer > 0) {
                OnStrivedCallback(PlayerTag.Player.ToString(), true);
                m_strived = true;
            } else {
                OnStrivedCallback(PlayerTag.PlayerAI.ToString(), true);
                m_strived = true;
            }
        }
    }
}
