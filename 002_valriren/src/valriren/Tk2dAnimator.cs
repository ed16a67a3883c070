/*
 * Plays a tk2d sprite animation while the object is active and resets it to its first frame when
 * disabled. Awake caches the animator and can hide the object at once. Start subscribes to clip
 * completion so the object deactivates itself when a clip ends, and OnDestroy removes that
 * subscription. Because OnEnable replays, reactivating the object restarts the animation from the
 * reset frame.
 */
using UnityEngine;

namespace valriren
{
    public class Tk2dAnimator : MonoBehaviour
    {
        tk2dSpriteAnimator m_anim;
        public bool m_DisableOnStart = true;
        public bool m_DisableOnComplete = true;

        void Awake()
        {
            m_anim = this.GetComponent<tk2dSpriteAnimator>();

            // Deactivating inside Awake defers Start, so the completion handler is first attached
            // when the object is first activated.
            if( m_DisableOnStart )
                this.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Guarded by the same flag Start uses to subscribe; removing a handler that was never
            // added leaves a C# event unchanged.
            if( m_DisableOnComplete && m_anim )
                m_anim.AnimationCompleted -= HandleAnimationCompleted;
        }

        void Start()
        {
            // Start runs after the first OnEnable; m_anim is already assigned in Awake for it.
            m_anim = this.GetComponent<tk2dSpriteAnimator>();

            if( m_DisableOnComplete )
                m_anim.AnimationCompleted += HandleAnimationCompleted;
        }

        void OnEnable()
        {
            if (m_anim)
                m_anim.Play();
        }

        void OnDisable()
        {
            if (m_anim)
                m_anim.StopAndResetFrame();
        }

        private void HandleAnimationCompleted(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
        {
            // Only completions from this object's own animator hide it; other animators raising
            // the same handler are ignored.
            if (anim == m_anim && anim != null && m_DisableOnComplete)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
