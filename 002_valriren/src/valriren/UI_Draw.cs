/*
 * A UI singleton that draws touch feedback: a drag trail, an arrow line, a textured line between
 * two points and a range mesh. OnAwake hides each visual and caches the transforms it moves. Each
 * Draw method places and shows one visual, and its Clear method hides it. Every method returns
 * early when its renderer is not assigned.
 */
using UnityEngine;

namespace valriren
{
    public class UI_Draw : UI_Singleton<UI_Draw>
    {
        Transform mCacheTrailTrans;
        Transform mCacheRangeMeshTrans;

        // 轨迹
        public TrailRenderer m_trailRenderer;
        public UI_ArrowLine m_arrowLine;
        public LineRenderer m_wirelesslineRenderer;

        // 范围
        public MeshRenderer m_rangeMeshRenderer;

        /// <summary>
        /// The cached transforms are set only when their renderer exists, and the Draw methods
        /// check the same renderer field, so they never use an unset transform.
        /// </summary>
        protected override void OnAwake()
        {
            if (m_arrowLine)
                m_arrowLine.Hide();
            if (m_wirelesslineRenderer)
                m_wirelesslineRenderer.gameObject.SetActive(false);

            if (m_rangeMeshRenderer)
            {
                mCacheRangeMeshTrans = m_rangeMeshRenderer.transform;
                m_rangeMeshRenderer.gameObject.SetActive(false);
            }

            if (m_trailRenderer)
            {
                mCacheTrailTrans = m_trailRenderer.transform;
                m_trailRenderer.gameObject.SetActive(false);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Disabling the component stops per-frame callbacks; drawing still works through the
            // public calls.
            enabled = false;
        }

        /// <summary>
        /// 移动拖动框
        /// </summary>
        /// <param name="pos"></param>
        public void DrawTrail(Vector3 pos)
        {
            if (m_trailRenderer == null)
            {
                return;
            }
            m_trailRenderer.gameObject.SetActive(true);
            // The position passes through Util2D.touchPositionOnMapX before the trail is placed.
            mCacheTrailTrans.position = Util2D.touchPositionOnMapX(pos);
            // A long trail time keeps the whole drag path visible. ClearTrail only shortens it, so
            // the trail fades out while its object stays active.
            m_trailRenderer.time = 60.0f;
        }

        /// <summary>
        /// 清空滑动框
        /// </summary>
        public void ClearTrail()
        {
            if (m_trailRenderer == null)
            {
                return;
            }
            m_trailRenderer.time = 0.1f;
        }

        /// <summary>
        /// 移动拖动线
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void DrawLine(Vector3 from, Vector3 to)
        {
            if (m_arrowLine == null)
            {
                return;
            }
            m_arrowLine.Show(from, to);
        }
        
        /// <summary>
        /// 清空滑动线
        /// </summary>
        public void ClearLine()
        {
            if (m_arrowLine == null)
            {
                return;
            }
            m_arrowLine.Hide();
        }

        public void DrawWirelessLine(Vector3 from, Vector3 to)
        {
            if (m_wirelesslineRenderer == null)
            {
                return;
            }
            Vector2 tilingscale = Vector2.zero;
            // Texture repeats grow with length at one repeat per 16 units, e.g. a distance of 64
            // gives a tiling of 4.
            tilingscale.x = Util2D.Distance2D(from, to) / 16f;
            // Renderer.material gives this renderer its own material instance, so the tiling does
            // not change the shared asset.
            m_wirelesslineRenderer.material.SetTextureScale("_MineTex", tilingscale);
            m_wirelesslineRenderer.SetPosition(0, from);
            m_wirelesslineRenderer.SetPosition(1, to);
            m_wirelesslineRenderer.gameObject.SetActive(true);
        }

        /// <summary>
        /// 清空波光线
        /// </summary>
        public void ClearWirelessLine()
        {
            if (m_wirelesslineRenderer == null)
            {
                return;
            }
            // The endpoints are zeroed as well as hidden.
            m_wirelesslineRenderer.SetPosition(0, Vector3.zero);
            m_wirelesslineRenderer.SetPosition(1, Vector3.zero);
            m_wirelesslineRenderer.gameObject.SetActive(false);
        }

        /// <summary>
        /// 全屏显示mesh阴影
        /// </summary>
        /// <param name="center"></param>
        /// <param name="r"></param>
        /// <param name="deadR"></param>
        public void DrawRange(Vector3 center, float r, float deadR)
        {
            if (m_rangeMeshRenderer == null)
            {
                return;
            }

            // The shader receives the outer radius and the inner radius.
            m_rangeMeshRenderer.material.SetFloat("_range", r);
            m_rangeMeshRenderer.material.SetFloat("_rangeMin", deadR);

            // The mesh scale follows the radius: r=50 gives 50/100*22 = 11 on every axis.
            float scale = r / 100.0f * 22;
            mCacheRangeMeshTrans.localScale = new Vector3(scale, scale, scale);
            mCacheRangeMeshTrans.position = center;
            m_rangeMeshRenderer.gameObject.SetActive(true);
        }

        /// <summary>
        /// 清除mesh阴影
        /// </summary>
        public void ClearRange()
        {
            if (m_rangeMeshRenderer == null)
            {
                return;
            }
            m_rangeMeshRenderer.gameObject.SetActive(false);
        }
    }
}
