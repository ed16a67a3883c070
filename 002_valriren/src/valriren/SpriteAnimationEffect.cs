using UnityEngine;

namespace valriren
{
    /// <summary>
    /// An effect that plays a 2D Toolkit sprite animation. Its lifetime follows executeMode: Loop
    /// keeps playing until it is destroyed, CustomDuration ends after customDuration,
    /// OnceAndStay keeps the last frame, OnceAndHide hides it, and the other modes end when the
    /// clip completes.
    /// </summary>
    public class SpriteAnimationEffect : EffectBase
    {
        /// <summary>
        /// The clip played when the effect starts; empty plays the animator's default clip.
        /// </summary>
        public string clipName = string.Empty;

        protected tk2dSpriteAnimator tkAnimator;

        protected override void Initialize()
        {
            if (inited)
                return;

            base.Initialize();

            if (tkAnimator == null)
            {
                tkAnimator = GetComponent<tk2dSpriteAnimator>();
            }
            if (tkAnimator != null)
            {
                tkAnimator.AnimationCompleted += OnAnimationCompleted;
            }

            Play();
        }

        protected override void CleanUp()
        {
            if (tkAnimator != null)
            {
                tkAnimator.AnimationCompleted -= OnAnimationCompleted;
            }

            base.CleanUp();
        }

        public override void Play()
        {
            if (tkAnimator != null)
            {
                tk2dSpriteAnimationClip clip = string.IsNullOrEmpty(clipName) ? tkAnimator.DefaultClip : tkAnimator.GetClipByName(clipName);
                if (clip != null)
                {
                    if (executeMode == ExecuteMode.Loop)
                    {
                        clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
                    }
                    tkAnimator.Play(clip);
                }
            }

            CancelInvoke();
            if (executeMode == ExecuteMode.CustomDuration)
            {
                Invoke("DestroyEffect", customDuration);
                isInvokeRunning = true;
            }
        }

        public override void Stop()
        {
            if (tkAnimator != null)
            {
                tkAnimator.Stop();
            }
        }

        protected virtual void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            switch (executeMode)
            {
                case ExecuteMode.Loop:
                case ExecuteMode.CustomDuration:
                case ExecuteMode.OnceAndStay:
                    break;
                case ExecuteMode.OnceAndHide:
                    Renderer r = GetComponent<Renderer>();
                    if (r != null)
                    {
                        r.enabled = false;
                    }
                    break;
                default:
                    DestroyEffect();
                    break;
            }
        }
    }
}
