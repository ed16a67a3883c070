/*
 * Plays a focus animation on a minimap hint. The focus sprite shrinks from the size of the whole
 * minimap content, centred on that content, down to its own size at the hint's position. Start
 * captures the end sizes and the start point from HintManager's minimap UI. Each Update then
 * interpolates linearly over m_tweenTime seconds. A looping run restarts when it reaches the end,
 * and a one-shot run hides the sprite. When m_isOverTimePlay is set at Start,
 * HintManager.PlayFocusAnim can restart the animation.
 */
namespace valriren
{
    using System;
    using UnityEngine;

    public class UI_MiniMapHintFocus : MonoBehaviour
    {
        private bool m_isPlayfocusAnim;
        private int m_fromSizeX;
        private int m_fromSizeY;
        private int m_toSizeX;
        private int m_toSizeY;
        /// <summary>
        /// World position of the centre of the minimap content, computed in Start.
        /// </summary>
        private Vector3 m_fromPosion = Vector3.zero;
        private Vector3 m_toPosion = Vector3.zero;
        private float m_startTime;
        private float m_curTime;
        public bool m_isLoop;
        /// <summary>
        /// Read once in Start to decide whether to subscribe, and read again in OnPlayFocusAnim and
        /// OnDestroy.
        /// </summary>
        public bool m_isOverTimePlay = true;
        public UISprite m_focusSprite;
        public float m_tweenTime = 7f;

        /// <summary>
        /// Calling this before Start is the only way it affects whether Start subscribes to
        /// PlayFocusAnim.
        /// </summary>
        public void SetFocusAnim(bool isOverTimePlay, bool isLoop)
        {
            this.m_isOverTimePlay = isOverTimePlay;
            this.m_isLoop = isLoop;
        }

        public void Start()
        {
            // The sprite's authored size is captured before Update resizes it, and it is where
            // each run ends.
            this.m_toSizeX = this.m_focusSprite.width;
            this.m_toSizeY = this.m_focusSprite.height;
            Rect contentRect = LevelSingleton<HintManager>.Instance.m_miniMapUI.ContentRect;
            // The content centre is the rect origin plus half the content size in the parent's
            // local space. It is converted to world space with the parent's TransformPoint.
            Vector3 position = new Vector3(contentRect.x + (LevelSingleton<HintManager>.Instance.m_miniMapUI.ContentSize.x / 2f), LevelSingleton<HintManager>.Instance.m_miniMapUI.ContentRect.y + (LevelSingleton<HintManager>.Instance.m_miniMapUI.ContentSize.y / 2f), 0f);
            this.m_fromPosion = base.transform.parent.TransformPoint(position);
            this.m_fromSizeX = (int) LevelSingleton<HintManager>.Instance.m_miniMapUI.ContentSize.x;
            this.m_fromSizeY = (int) LevelSingleton<HintManager>.Instance.m_miniMapUI.ContentSize.y;
            this.m_isPlayfocusAnim = true;
            if (this.m_isOverTimePlay)
            {
                HintManager.PlayFocusAnim += new Action(this.OnPlayFocusAnim);
            }
        }

        public void Update()
        {
            // The first frame of a run only shows the sprite and records the start time;
            // interpolation begins on the next frame.
            if (this.m_isPlayfocusAnim)
            {
                this.m_focusSprite.gameObject.SetActive(true);
                this.m_isPlayfocusAnim = false;
                this.m_startTime = this.m_curTime = Time.time;
            }
            else
            {
                this.m_curTime = Time.time;
                float num = this.m_curTime - this.m_startTime;
                // Progress factor that falls from 1 to 0. With m_tweenTime 7, it is 0.5 at 3.5
                // seconds. A looping run subtracts 0.5, so it starts halfway and reaches 0 at 3.5
                // seconds.
                float num2 = (this.m_tweenTime - num) / this.m_tweenTime;
                if (this.m_isLoop)
                {
                    num2 -= 0.5f;
                }
                if (num2 < 0f)
                {
                    num2 = 0f;
                }
                // The end point is read every frame, so the animation follows the hint if it
                // moves.
                this.m_toPosion = base.gameObject.transform.position;
                Vector3 vector2 = new Vector3(this.m_toPosion.x + ((this.m_fromPosion.x - this.m_toPosion.x) * num2), this.m_toPosion.y + ((this.m_fromPosion.y - this.m_toPosion.y) * num2), 0f);
                this.m_focusSprite.gameObject.transform.position = vector2;
                // Width goes from the from width to the to width. With a from width of 400, a to
                // width of 50 and a factor of 0.5, the width is 50 + 350 × 0.5 = 225.
                this.m_focusSprite.width = (int) (this.m_toSizeX + ((this.m_fromSizeX - this.m_toSizeX) * num2));
                this.m_focusSprite.height = (int) (this.m_toSizeY + ((this.m_fromSizeY - this.m_toSizeY) * num2));
                // At 0, a looping run restarts on the next frame; otherwise the sprite is hidden.
                // Update keeps holding it at the final size until PlayFocusAnim restarts it.
                if (num2 <= 0f)
                {
                    if (this.m_isLoop)
                    {
                        this.m_isPlayfocusAnim = true;
                    }
                    else
                    {
                        this.m_focusSprite.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void OnDestroy()
        {
            if (this.m_isOverTimePlay)
            {
                HintManager.PlayFocusAnim -= new Action(this.OnPlayFocusAnim);
            }
        }

        /// <summary>
        /// Only sets the flag; the next Update does the restart.
        /// </summary>
        private void OnPlayFocusAnim()
        {
            if (this.m_isOverTimePlay)
            {
                this.m_isPlayfocusAnim = true;
            }
        }
    }
}
