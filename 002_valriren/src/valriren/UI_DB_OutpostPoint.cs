/*
 * Marks one point of a patrol route and draws an arrow to the next point. LinkTo joins points into
 * a chain that is linked in both directions. Moving a point therefore redraws its own arrow and
 * the arrow from its predecessor.
 */
using UnityEngine;

namespace valriren
{
    public class UI_DB_OutpostPoint : MonoBehaviour
    {
        public UI_ArrowLine m_arrowLine;
        public tk2dSprite m_sprite;

        UI_DB_OutpostPoint mNextPoint;
        UI_DB_OutpostPoint mPrePoint;

        #region Public funtions
        public void LinkTo (UI_DB_OutpostPoint np)
        {
            mNextPoint = np;
            np.mPrePoint = this;
        }

        public void SetPosition (Vector3 pos)
        {
            transform.position = pos;
            DrawToNext ();
            if (mPrePoint) {
                mPrePoint.DrawToNext ();
            }
        }

        public void SetPosition (Vector3 pos, bool bValid)
        {
            SetPosition (pos);
            // Invalid positions tint the sprite red; valid ones set it back to white.
            m_sprite.color = bValid ? Color.white : Color.red;
        }

        public void DrawToNext ()
        {
            if (mNextPoint) {
                Vector3 dir = (mNextPoint.transform.position - transform.position).normalized;
				// The arrow starts 40 units past this point and stops 60 units short of the next
				// one. For example, points 200 apart on x give an arrow from x+40 to x+140.
				m_arrowLine.Show (transform.position + dir * 40f, mNextPoint.transform.position - dir * 60f);
            }
        }
        #endregion
    }
}
