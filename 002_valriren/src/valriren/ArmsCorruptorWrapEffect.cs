using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The cocoon of a corrupted unit: the unit is hidden while the wrap animation plays and shown
    /// again afterwards, which lets the corruption debuff on it finish the conversion.
    /// </summary>
    public class ArmsCorruptorWrapEffect : SpriteAnimationEffect
    {
        /// <summary>
        /// Seconds the unit stays wrapped.
        /// </summary>
        public float wrapTime = 2f;

        protected BaseUnit m_unit;

        public void SetUnit(BaseUnit u)
        {
            if (u == null)
            {
                DestroyEffect();
                return;
            }
            m_unit = u;
            transform.position = u.transform.position;
            u.gameObject.SetActive(false);
            Invoke("ReleaseUnit", wrapTime);
            isInvokeRunning = true;
        }

        protected void ReleaseUnit()
        {
            if (m_unit != null)
            {
                m_unit.gameObject.SetActive(true);
                m_unit = null;
            }
            DestroyEffect();
        }

        protected override void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            // The effect ends with the release of the unit, not with the clip.
        }

        protected override void CleanUp()
        {
            // A wrap cut short still gives the unit back.
            if (m_unit != null)
            {
                m_unit.gameObject.SetActive(true);
                m_unit = null;
            }
            base.CleanUp();
        }
    }
}
