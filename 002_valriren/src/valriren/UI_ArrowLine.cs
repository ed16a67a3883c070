/*
 * Draws a two-point line between world positions with an optional arrowhead at the end. The line
 * stays hidden until Show is called, and during replays it stays hidden.
 */
using UnityEngine;

namespace valriren
{
    public class UI_ArrowLine : MonoBehaviour
    {
        public GameObject m_arrowGO;
        public Transform m_arrowTrans;

        public LineRenderer m_lineRenderer;

        public UI_ArrowLine()
        {
        }

        void Awake()
        {
            // Starts disabled and inactive; Show activates the object.
            enabled = false;
            gameObject.SetActive(false);
        }

        public void Show(Vector3 from, Vector3 to, bool showArrow)
        {
            if(m_lineRenderer == null)
            {
                return;
            }

            m_lineRenderer.SetPosition(0, from);
            m_lineRenderer.SetPosition(1, to);

            if(showArrow)
            {
                m_arrowTrans.position = to;

                m_arrowTrans.Rotate(to - from);
                // Gives the angle of the from-to direction in degrees: from (0,0) to (1,1) gives
                // 45. The angle is wrapped into NGUI's -180..180 range and applied as a z
                // rotation.
                float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * 180 / Mathf.PI;
                angle = NGUIMath.WrapAngle(angle);
                m_arrowTrans.localRotation = Quaternion.Euler(0, 0, angle);
                m_arrowGO.SetActive(true);
            }
            else
            {
                m_arrowGO.SetActive(false);
            }
            
            // During a replay the line positions are updated, but the object is not activated.
            if(!GameMgr.isReplay())
                gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets the start and end widths before drawing, and returns early like Show when there is
        /// no renderer.
        /// </summary>
        public void Show(Vector3 from, Vector3 to, bool showArrow, float ws, float we)
        {
            if (m_lineRenderer == null)
            {
                return;
            }
            m_lineRenderer.SetWidth(ws, we);
            Show(from, to, showArrow);
        }

        public void Show(Vector3 from, Vector3 to)
        {
            Show(from, to, true);
        }

        public void Hide()
        {
            if (m_lineRenderer == null)
            {
                return;
            }

            // Collapses both points to the origin before deactivating.
            m_lineRenderer.SetPosition(0, Vector3.zero);
            m_lineRenderer.SetPosition(1, Vector3.zero);

            gameObject.SetActive(false);
        }
    }
}
