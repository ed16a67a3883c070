/*
 * Map point for a main land. Its child tk2d animator plays its default clip while the point is
 * selected and stops when it is deselected.
 */
using UnityEngine;

namespace valriren
{
    public class UI_AsMainLandPoint : UI_BasePoint
    {
        tk2dSpriteAnimator pointSpriteAnimator;

        public int m_mainLandId = 1;

        void Awake()
        {
            // Searches this object and its children. Without an animator, selection still runs the
            // base behaviour.
            pointSpriteAnimator = GetComponentInChildren<tk2dSpriteAnimator>();
        }

        public override void OnSelected()
        {
            base.OnSelected();

            if (pointSpriteAnimator)
            {
                pointSpriteAnimator.Play();
            }
        }

        public override void OnDeselected()
        {
            base.OnDeselected();

            if (pointSpriteAnimator)
            {
                pointSpriteAnimator.Stop();
            }
        }
    }
}
