/*
 * Drives the alpha of this object's tk2dSprite from m_AlphaCurve on each RealUpdate, keeping the
 * RGB captured in Start. Looping mode samples the curve at PvpTime.time / m_totalTime wrapped to
 * 0..1. One-shot mode accumulates its own progress, clamped at 1, which resets whenever the object
 * is spawned from the pool.
 */
using UnityEngine;

namespace valriren
{
    [RequireComponent(typeof(tk2dSprite))]
    public class Tk2dSpriteAlphaCurve:PvpBehaviour
    {
        tk2dSprite m_tk2dSprite;

        [SerializeField]
        AnimationCurve m_AlphaCurve;


        [SerializeField]
        private float m_totalTime = 1.0f;
        [SerializeField]
        bool m_bLoop = true;
        Color m_CurrentColor;

        void Start()
        {
            m_currentValue = 0;

            m_tk2dSprite = GetComponent<tk2dSprite>();
            if (null == m_tk2dSprite)
            {
                UniLog.LogError(string.Format("tk2dSprite Component is null on this gameObject named: {0}", gameObject.name));
            }
            m_CurrentColor = m_tk2dSprite.color;
        }

        protected override void RealAwake()
        {
            PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
        }

        void OnSpawned()
        {
            m_currentValue = 0f;
        }

        float m_currentValue = 0f;

        protected override void RealUpdate()
        {
            base.RealUpdate();

            // A zero duration would divide by zero, so the alpha is left unchanged.
            if (0 == m_totalTime)
            {
                return;
            }

            if (m_bLoop)
            {
                //循环
                m_CurrentColor.a = m_AlphaCurve.Evaluate(
                    Mathf.Repeat(PvpTime.time / m_totalTime, 1));
            }
            else
            {
                // For example, m_totalTime 2 and a 0.5 delta add 0.25 per frame, reaching the
                // curve's end after 4 frames.
                m_currentValue += (PvpTime.deltaTime  / m_totalTime);
                m_currentValue = Mathf.Clamp01(m_currentValue);
                m_CurrentColor.a = m_AlphaCurve.Evaluate(m_currentValue);
            }

            // Only the alpha comes from the curve; the RGB stays as read in Start.
            m_tk2dSprite.color = m_CurrentColor;
        }

    }
}
