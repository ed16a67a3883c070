/*
 * Rotates a globe transform with swipes received through EasyTouch's static events and, after a
 * swipe ends, eases it toward one of five fixed focus rotations. SwipeStart stops any easing,
 * Swipe applies scaled yaw and clamped pitch while keeping m_currentRotat in step, and SwipeEnd
 * measures the distance to each focus, picks the target and sets bFly. Update then runs
 * updateFlyFocus each frame, but only while bFly and bNeedFly are both set and no swipe is in
 * progress, until the globe snaps onto the focus.
 */
using UnityEngine;

namespace valriren
{
    public class UI_EarthTouch : MonoBehaviour {
        public bool				m_CanDrag;
        public GameObject		m_earthObj;
        private Transform	    m_TraEarth;
        /// <summary>
        /// Awake replaces any inspector value with five fixed (yaw, pitch) entries.
        /// </summary>
        public Vector2[]        m_FousRotatList;
        private float[]         m_currentDistanceList;
        private int             m_iFocusIndex;
        /// <summary>
        /// bSwipe stays set while a swipe is in progress. bFly stays set from swipe end until the
        /// globe snaps onto the chosen focus.
        /// </summary>
        private bool            bSwipe;
        private bool            bFly;

        public bool             bNeedFly;

        public Transform[] m_Continents;

        public Vector2 m_currentRotat = Vector2.zero;

        public float m_fTempFloat = 170f;

        void Awake () {
            this.m_TraEarth = this.transform;
            valriren.UI_EarthPoint.OnSelectLevelCallback += HandleOnSelectLevelCallback;
            // These static EasyTouch subscriptions are removed in OnDestroy; otherwise the static
            // events would keep calling this object's handlers.
            EasyTouch.On_Swipe += SwipeHandler;
            EasyTouch.On_SwipeEnd += SwipeEndHandler;
            EasyTouch.On_SwipeStart += SwipeStartHandler;
            m_FousRotatList = new Vector2[5];

            m_FousRotatList[0] = new Vector2(-93.5f,-41.45703f);
            m_FousRotatList[1] = new Vector2(-129.6f, 15.5f);
            m_FousRotatList[2] = new Vector2(146.6953f, -0.6796875f);
            m_FousRotatList[3] = new Vector2(87.97266f, -45.77344f);
            m_FousRotatList[4] = new Vector2(25.62109f, 39.78125f);

            m_currentDistanceList = new float[m_FousRotatList.Length];

            for (int i = 0; i < m_FousRotatList.Length; ++i)
            {
                m_FousRotatList[i].x = angleRotatCheck(m_FousRotatList[i].x);
                m_FousRotatList[i].y = angleRotatCheck(m_FousRotatList[i].y);
            }

            // Applies entry 0, since m_iFocusIndex starts at 0.
            this.immediatelyIndexRotate(m_iFocusIndex);
        }

        private void HandleOnSelectLevelCallback(valriren.LevelConfigWrap obj)
        {
            if (obj.lvc != null && obj.lvc.ContinentTransform)
            {
                foreach (var item in m_Continents)
                {
                    if (item == obj.lvc.ContinentTransform)
                    {
                        break;
                    }
                }
            }
        }

        void OnDestroy()
        {
            EasyTouch.On_Swipe -= SwipeHandler;
            EasyTouch.On_SwipeEnd -= SwipeEndHandler;
            EasyTouch.On_SwipeStart -= SwipeStartHandler;
            valriren.UI_EarthPoint.OnSelectLevelCallback -= HandleOnSelectLevelCallback;
        }

        // Update is called once per frame
        void Update()
        {
            // No easing happens during a swipe, so finger input and the fly do not both turn the
            // globe in the same frame.
            if (this.bSwipe)
            {
                return;
            }

            if (!bFly || !bNeedFly)
            {
                return;
            }

            updateFlyFocus(Time.deltaTime);
        }

        /// <summary>
        /// Each frame turns by deltaTime * 4 of the remaining offset, so the motion slows near the
        /// focus. For example, at 60 frames per second a 30 degree gap closes by 2 degrees in the
        /// first frame. Below 0.1 the globe snaps exactly onto the focus and flying stops.
        /// </summary>
        private void updateFlyFocus(float deltaTime)
        {
            Vector2 delta = this.calculateDelta(this.m_FousRotatList[this.m_iFocusIndex]);
            float distance = delta.magnitude;
            if(0.1f>distance)
            {
                this.immediatelyIndexRotate(this.m_iFocusIndex);
                this.bFly = false;
                return;
            }

            delta *= deltaTime*4f;        
            this.m_TraEarth.Rotate(0, delta.x, 0);
            this.m_TraEarth.Rotate(delta.y, 0, 0, Space.World);
            this.m_currentRotat.x -= delta.x;
            this.m_currentRotat.y += delta.y;
        }

        private void checkTrgetListDistance()
        {
            for (int i = 0; i < m_FousRotatList.Length; ++i )
            {
                this.m_currentDistanceList[i] = this.calculateDistance(m_FousRotatList[i]);
            }
        }

        /// <summary>
        /// Squared distance, with yaw measured the short way round the 360 degree wrap.
        /// </summary>
        private float calculateDistance(Vector2 targetRotat)
        {
            float distY = Mathf.Abs(m_currentRotat.y - targetRotat.y);
            float xDirect = Mathf.Abs(m_currentRotat.x - targetRotat.x);
            float xReverseDirect = 360 - xDirect;
            float distX = Mathf.Min(xDirect, xReverseDirect);
            return distY*distY + distX*distX;
        }

        /// <summary>
        /// Returns the shortest signed yaw offset, negated for Rotate, plus the plain pitch offset.
        /// </summary>
        private Vector2 calculateDelta(Vector2 targetRotat)
        {
            float deltaX = targetRotat.x - m_currentRotat.x;
            float deltaY = targetRotat.y - m_currentRotat.y;
            float rotateX = deltaX > 0 ? deltaX - 360 : deltaX + 360;

            deltaX = Mathf.Abs(deltaX) < Mathf.Abs(rotateX) ? deltaX : rotateX;
            return new Vector2(-deltaX, deltaY);
        }

        public void SwipeHandler(Gesture gesture)
        {
            // Fixed 0.18 scale from pointer movement to degrees of turn. Yaw is applied first, and
            // pitch is skipped for this event if it would leave ±65 degrees.
            gesture.deltaPosition *= 0.18f;
            m_TraEarth.Rotate(0, -gesture.deltaPosition.x, 0);
            this.m_currentRotat.x = this.angleRotatCheck(this.m_currentRotat.x + gesture.deltaPosition.x);

            float temp = this.m_currentRotat.y + gesture.deltaPosition.y;
            if (-65 > temp || 65 < temp)
            {
                return ;
            }

            this.m_currentRotat.y += gesture.deltaPosition.y;
            m_TraEarth.Rotate(gesture.deltaPosition.y, 0, 0, Space.World);
        }

        /// <summary>
        /// Ignores invalid indexes. Otherwise it zeroes the local angles and rebuilds the
        /// orientation from the entry, clearing drift from incremental turns.
        /// </summary>
        private void immediatelyIndexRotate(int index)
        {
            if (0 > index || m_FousRotatList.Length <= index)
            {
                return;
            }
            
            this.m_currentRotat = m_FousRotatList[index];
            m_TraEarth.localEulerAngles = Vector3.zero;
            this.m_TraEarth.Rotate(0, -m_currentRotat.x, 0);
            this.m_TraEarth.Rotate(m_currentRotat.y, 0, 0, Space.World);
            this.m_iFocusIndex = index;
        }

        public void SwipeEndHandler(Gesture gesture)
        {
            // Picks the focus to fly to and starts the easing in Update.
            checkTrgetListDistance();
            int nearestIdx = nearestOtherFoucus();
            m_iFocusIndex = nearestIdx;
            this.bFly = true;
            this.bSwipe = false;
        }

        public void SwipeStartHandler(Gesture gesture)
        {
            this.bSwipe = true;
            this.bFly = false;
        }

        private void rotatToFoucus(int index)
        {
            this.m_iFocusIndex = index;
        }

        /// <summary>
        /// Moves to the nearest other focus only when the current focus's distance exceeds 30% of
        /// the two distances combined. For example, 400 and 900 give 0.31, which switches.
        /// </summary>
        private int nearestOtherFoucus()
        {
            float focusDistance = this.m_currentDistanceList[this.m_iFocusIndex];

            int nearestIdx = this.m_iFocusIndex;
            float nearestDistance = 100000;
            for(int i = 0; i<m_FousRotatList.Length; i++)
            {
                if (i == m_iFocusIndex)
                {
                    continue;
                }
                if (this.m_currentDistanceList[i] < nearestDistance)
                {
                    nearestIdx = i;
                    nearestDistance = this.m_currentDistanceList[i];
                }
            }

            float percent = focusDistance / (nearestDistance+focusDistance);
            if (0.3f < percent)
            {
                return nearestIdx;
            }
            return this.m_iFocusIndex;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
        }

        private float angleRotatCheck(float angle)
        {
            // Wraps into -180..180 by half-turns; for example, 190 becomes -170.
            float mark = angle < 0 ? -1f : 1f;
            float npercent = Mathf.Abs(angle);
            int integral = Mathf.FloorToInt(npercent / 180);
            float decimals = npercent - integral*180;
            if (0 == integral % 2)
            {
                angle = mark * decimals;
            }
            else
            {
                angle = mark * (decimals - 180);
            }
            return angle;
        }
    }
}
