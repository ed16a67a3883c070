/*
 * TweenPosition variant that adjusts its endpoints before the base Start runs. Depending on
 * m_adapterType, it takes from or to from the object's current local position, or scales from or
 * to by the x component of its local scale.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UITweenPosition : TweenPosition
    {
        public UIAdapterTweenPositionType m_adapterType;
        protected override void Start()
        {
            // The endpoints are adjusted before base.Start runs.
            Adapter();
			base.Start();
        }


        void Adapter()
        {
            switch (m_adapterType)
            {
                case UIAdapterTweenPositionType.fromLocal:
                    this.from = base.transform.localPosition;
                    break;
                case UIAdapterTweenPositionType.toLocal:
                    this.to = base.transform.localPosition;
                    break;
                case UIAdapterTweenPositionType.fromScale:
                    // Only the x scale is used for all three axes. For example, from (10,4,0) with
                    // scale x 2 becomes (20,8,0).
                    this.from = this.from * base.transform.localScale.x;
                    break;
                case UIAdapterTweenPositionType.ToScale:
                    this.to = this.to * base.transform.localScale.x;
                    break;
            }
        }
    }
}
