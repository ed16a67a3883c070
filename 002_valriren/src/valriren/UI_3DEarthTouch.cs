/*
 * Rotates a globe transform with swipes and steps two cameras' field of view between fixed zoom
 * levels on pinches and double taps. Awake builds a table of focus rotations, wraps each angle,
 * applies the first focus, and derives the zoom levels in CameraMoveValues from m_cameraMin,
 * m_cameraMax and CamOtherLevels. m_currentRotat tracks the yaw and pitch this code applies, so
 * that swipe end can measure the distance to each focus. Zoom changes go through
 * playScaleAnimation, which Update advances each frame; when the animation finishes it calls the
 * registered delegates. OnDestroy saves the rotation and field of view to statics, and the next
 * Awake resumes from the saved rotation when the saved field of view is nonzero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class UI_3DEarthTouch : UI_TouchBase
    {
        [Header("-------------以下内容不需要填写-------------")]
        public Camera m_camera;
        public Camera e_camera;
        private Transform m_TraEarth;
        /// <summary>
        /// Focus rotations as (yaw, pitch) in degrees. Awake replaces any inspector value with a
        /// new five-entry array.
        /// </summary>
        public Vector2[] m_FousRotatList;

        public bool bNeedFly;

        public Transform[] m_Continents;

        /// <summary>
        /// Tracks the globe's orientation: x is applied as a negative turn about the globe's own Y
        /// axis and y as a turn about world X (see immediatelyIndexRotate). Each Rotate call in
        /// this class updates it to match, so the distances to the focus entries stay meaningful.
        /// </summary>
        public Vector2 m_currentRotat = Vector2.zero;

        public float m_fTempFloat = 170f;
        [Header("数值越大，缩小后离球面越远")]
        public float m_cameraMax;
        [Header("数值越小，放大后离球面越近")]
        public float m_cameraMin = 100;
        [Header("最近与最远之前插入的其他层级数量")]
        public int CamOtherLevels;
        [Header("层级间放大缩小的时间(s)")]
        public float ScaleCircle = 1;

        /// <summary>
        /// On_Swipe clears this and every touch-up sets it again, so On_TouchUp can tell a plain
        /// tap from the end of a swipe.
        /// </summary>
        private bool unmove = true;
        /// <summary>
        /// Extra multiplier on swipe deltas. Awake raises it to 5 on Android.
        /// </summary>
        private float moveRepairValue = 1;

        /// <summary>
        /// MoveValue is indexed in step with CameraMoveValues: entry i scales swipes while the
        /// field of view equals level i.
        /// </summary>
        [Header("层级从离地球近到远的移动速度削弱值(<1为速度变慢,>1为速度变快,默认是1)")]
        public float[] MoveValue = new float[2];

        /// <summary>
        /// Zoom levels in ascending field-of-view order, rebuilt by Awake. The pinch handlers and
        /// On_Swipe compare the camera's field of view against these exact values.
        /// </summary>
        public List<float> CameraMoveValues = new List<float>();

        public float ShowPointDistance = 35;

        public delegate void CameraMoveFinish();
        private CameraMoveFinish cameraMoveFinishDelegate;

        /// <summary>
        /// Squared angular distance from m_currentRotat to each focus entry, refreshed by
        /// checkTrgetListDistance at swipe end.
        /// </summary>
        private float[] m_currentDistanceList;
        private int m_iFocusIndex;

        private float twoFingerDistance;
        private bool isScaling;
        private bool isScalingAnimation;
        /// <summary>
        /// ScalingTarget is the signed total change of the running zoom animation and
        /// ScalingTargetValue is its end value. The sign decides which end test
        /// updateScaleAnimation uses.
        /// </summary>
        private float ScalingTarget;
        private float ScalingTargetValue;
        private bool unmove_skip;

        public int ShowLayer;
        public int HidLayer;

        public static UI_3DEarthTouch Instance = null;

        public void Awake()
        {
            Instance = this;
            this.m_TraEarth = this.transform;
            ShowLayer = LayerMask.NameToLayer("Earth");
            HidLayer = LayerMask.NameToLayer("OutOfEarth");
            UI_EarthPoint.OnSelectLevelCallback += HandleOnSelectLevelCallback;
            m_FousRotatList = new Vector2[5];

            m_FousRotatList[0] = new Vector2(-93.5f, -41.45703f);
            m_FousRotatList[1] = new Vector2(-129.6f, 15.5f);
            m_FousRotatList[2] = new Vector2(146.6953f, -0.6796875f);
            m_FousRotatList[3] = new Vector2(87.97266f, -45.77344f);
            m_FousRotatList[4] = new Vector2(25.62109f, 39.78125f);

            // A nonzero recorded field of view means the globe was shown before. The first focus
            // is then taken from the last saved rotation (yaw from the right and forward axes, pitch
            // from the up axis); the zoom still restarts at m_cameraMax below.
            if (record_CameraFiledOfView != 0)
            {
                Quaternion recorded = Quaternion.Euler(record_Rotation);
                m_FousRotatList[0] = new Vector2(-Mathf.Atan2((recorded * Vector3.forward).x, (recorded * Vector3.right).x),
                    Mathf.Atan2((recorded * Vector3.up).z, (recorded * Vector3.up).y)) * Mathf.Rad2Deg;
            }

            m_currentDistanceList = new float[m_FousRotatList.Length];
            for (int i = 0; i < m_FousRotatList.Length; ++i)
            {
                // Wraps each angle into about -180..180, so it compares directly with
                // m_currentRotat.x, which On_Swipe keeps wrapped the same way.
                m_FousRotatList[i].x = angleRotatCheck(m_FousRotatList[i].x);
                m_FousRotatList[i].y = angleRotatCheck(m_FousRotatList[i].y);
            }

            if (m_camera!=null && e_camera!=null)
            {
                m_camera.fieldOfView = m_cameraMax;
                e_camera.fieldOfView = m_cameraMax;
            }
            // m_iFocusIndex is still 0 here, so the globe starts on entry 0, which may be the
            // recorded rotation.
            this.immediatelyIndexRotate(m_iFocusIndex);

            // Levels run from m_cameraMin to m_cameraMax with CamOtherLevels evenly spaced steps
            // between them. For example, min 100, max 160 and two extra levels give 100, 120, 140,
            // 160.
            CameraMoveValues.Clear();
            CameraMoveValues.Add(m_cameraMin);
            for (int i = 1; i <= CamOtherLevels; i++)
            {
                CameraMoveValues.Add(m_cameraMin + (m_cameraMax - m_cameraMin) * i / (CamOtherLevels + 1));
            }
            CameraMoveValues.Add(m_cameraMax);

            if (Application.platform == RuntimePlatform.Android)
            {
                moveRepairValue = 5;
            }
        }

        /// <summary>
        /// Registers this object with the shared EasyTouch delegate for each gesture it overrides
        /// below, all at default priority.
        /// </summary>
        protected override void AddTouchEvents()
        {
            UI_EasyTouchDelegate eetd = UI_EasyTouchDelegate.Instance;
            eetd.addTarget(
              this, EasyTouch.EventName.On_Swipe,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_SwipeStart,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_SwipeEnd,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_TouchStart2Fingers,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_TouchDown2Fingers,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_TouchUp2Fingers,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_TouchDown,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
              this, EasyTouch.EventName.On_TouchUp,
              TouchPriority.Default
              // 数值越大 在同时存在的触摸中具有越高的顺序
            );

            eetd.addTarget(
                this, EasyTouch.EventName.On_DoubleTap,
                TouchPriority.Default
            );
            // 数值越大 在同时存在的触摸中具有越高的顺序
        }

        private void HandleOnSelectLevelCallback(LevelConfigWrap obj)
        {
            if (obj.lvc != null && obj.lvc.ContinentTransform)
            {
                foreach (Transform item in m_Continents)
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
            Instance = null;
            UI_EarthPoint.OnSelectLevelCallback -= HandleOnSelectLevelCallback;
            // Saved so that the next Awake can resume at this rotation. SetEarthOriginalState
            // overwrites this pair to force the default start.
            record_Rotation = this.transform.eulerAngles;
            record_CameraFiledOfView = m_camera.fieldOfView;
        }

        // Update is called once per frame
        public void Update()
        {
            // While a zoom animation runs, Update advances it once per frame; Update does nothing
            // else.
            if (isScalingAnimation)
            {
                updateScaleAnimation(Time.deltaTime);
                return;
            }
        }

        /// <summary>
        /// Starts a zoom toward target unless the main camera is already there. This also keeps
        /// ScalingTarget nonzero for updateScaleAnimation.
        /// </summary>
        public void playScaleAnimation(float target)
        {
            if (m_camera.fieldOfView != target)
            {
                isScalingAnimation = true;
                this.ScalingTargetValue = target;
                this.ScalingTarget = target - m_camera.fieldOfView;
            }
        }

        /// <summary>
        /// Registered callbacks run each time a zoom animation reaches its target.
        /// </summary>
        public void RegisterCameraMoveDelegate(CameraMoveFinish _delegate)
        {
            cameraMoveFinishDelegate += _delegate;
        }

        public void UnregisterCameraMoveDelegate(CameraMoveFinish _delegate)
        {
            cameraMoveFinishDelegate -= _delegate;
        }


        private void updateScaleAnimation(float deltaTime)
        {
            // Each frame adds deltaTime / ScaleCircle of the total change, so the animation takes
            // ScaleCircle seconds. For example, going from 160 to 140 with ScaleCircle 1 moves -20
            // per second. Any overshoot is set back to the exact target, so the equality tests
            // elsewhere can match.
            m_camera.fieldOfView += deltaTime * ScalingTarget / ScaleCircle;
            e_camera.fieldOfView += deltaTime * ScalingTarget / ScaleCircle;
            if (ScalingTarget < 0)
            {
                if (m_camera.fieldOfView <= ScalingTargetValue)
                {
                    m_camera.fieldOfView = ScalingTargetValue;
                    e_camera.fieldOfView = ScalingTargetValue;
                    isScalingAnimation = false;
                    if (cameraMoveFinishDelegate != null)
                    {
                        cameraMoveFinishDelegate();
                    }
                }
            }
            else if (ScalingTarget > 0)
            {
                if (m_camera.fieldOfView >= ScalingTargetValue)
                {
                    m_camera.fieldOfView = ScalingTargetValue;
                    e_camera.fieldOfView = ScalingTargetValue;
                    isScalingAnimation = false;
                    if (cameraMoveFinishDelegate != null)
                    {
                        cameraMoveFinishDelegate();
                    }
                }
            }
        }

        /// <summary>
        /// Eases toward the current focus: each frame turns by deltaTime * 4 of the remaining
        /// offset. Once the remaining offset is under 0.1, immediatelyIndexRotate snaps the globe
        /// exactly onto the focus.
        /// </summary>
        private void updateFlyFocus(float deltaTime)
        {
            Vector2 delta = this.calculateDelta(this.m_FousRotatList[this.m_iFocusIndex]);
            float distance = delta.magnitude;
            if (0.1f > distance)
            {
                this.immediatelyIndexRotate(this.m_iFocusIndex);
                return;
            }

            delta *= deltaTime * 4f;
            this.m_TraEarth.Rotate(0, delta.x, 0);
            this.m_TraEarth.Rotate(delta.y, 0, 0, Space.World);
            this.m_currentRotat.x -= delta.x;
            this.m_currentRotat.y += delta.y;
        }

        private void checkTrgetListDistance()
        {
            for (int i = 0; i < m_FousRotatList.Length; ++i)
            {
                this.m_currentDistanceList[i] = this.calculateDistance(m_FousRotatList[i]);
            }
        }

        /// <summary>
        /// Squared distance with yaw taken the short way round. For example, current x 170 and
        /// target -170 give xDirect 340 and reverse 20, so distX is 20.
        /// </summary>
        private float calculateDistance(Vector2 targetRotat)
        {
            float distY = Mathf.Abs(m_currentRotat.y - targetRotat.y);
            float xDirect = Mathf.Abs(m_currentRotat.x - targetRotat.x);
            float xReverseDirect = 360 - xDirect;
            float distX = Mathf.Min(xDirect, xReverseDirect);
            return distY * distY + distX * distX;
        }

        /// <summary>
        /// Offset to the target with yaw taken the short way round, and x negated to match the sign
        /// Rotate uses. For example, current x 170 and target -170 give deltaX -340 and rotateX 20,
        /// so the result's x is -20.
        /// </summary>
        private Vector2 calculateDelta(Vector2 targetRotat)
        {
            float deltaX = targetRotat.x - m_currentRotat.x;
            float deltaY = targetRotat.y - m_currentRotat.y;
            float rotateX = deltaX > 0 ? deltaX - 360 : deltaX + 360;

            deltaX = Mathf.Abs(deltaX) < Mathf.Abs(rotateX) ? deltaX : rotateX;
            return new Vector2(-deltaX, deltaY);
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Otherwise the local angles are zeroed and the
        /// orientation is rebuilt from the entry, yaw about the globe's own Y and then pitch about
        /// world X, which clears drift from earlier incremental turns.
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

        public override bool On_SwipeStart(Gesture gesture)
        {
            return true;
        }

        public override bool On_Swipe(Gesture gesture)
        {
            // Rotation is frozen while two fingers are down or a zoom animation runs.
            if (isScaling || isScalingAnimation)
            {
                return true;
            }

            unmove = false;

            // Scales the swipe by the speed factor of the current zoom level. If the field of view
            // matches no level, the delta is left unscaled and moveRepairValue does not apply.
            for (int i = 0; i < CameraMoveValues.Count; i++)
            {
                if (CameraMoveValues[i] == m_camera.fieldOfView)
                {
                    gesture.deltaPosition*= MoveValue[i]* moveRepairValue;
                    break;
                }
            }

            // Yaw is applied before the pitch check. A swipe that would push pitch past ±65
            // degrees still turns the globe sideways; only its vertical part is dropped.
            m_TraEarth.Rotate(0, -gesture.deltaPosition.x, 0);
            this.m_currentRotat.x = this.angleRotatCheck(this.m_currentRotat.x + gesture.deltaPosition.x);

            float temp = this.m_currentRotat.y + gesture.deltaPosition.y;
            if (-65 > temp || 65 < temp)
            {
                return true;
            }

            this.m_currentRotat.y += gesture.deltaPosition.y;
            m_TraEarth.Rotate(gesture.deltaPosition.y, 0, 0, Space.World);
            return true;
        }

        /// <summary>
        /// Records the focus entry the globe now counts as nearest, using the threshold rule in
        /// nearestOtherFoucus.
        /// </summary>
        public override bool On_SwipeEnd(Gesture gesture)
        {
            if (isScaling || isScalingAnimation)
            {
                return true;
            }

            checkTrgetListDistance();
            int nearestIdx = nearestOtherFoucus();
            m_iFocusIndex = nearestIdx;
            return true;
        }

        public override bool On_TouchStart2Fingers(Gesture gesture)
        {
            // Stores the starting finger spacing and blocks swipes until On_TouchUp2Fingers clears
            // isScaling.
            twoFingerDistance = gesture.twoFingerDistance;
            isScaling = true;
            HideUI();
            return true;
        }
        public override bool On_TouchDown2Fingers(Gesture gesture)
        {
            if (!isScalingAnimation)
            {
                // Fingers moving closer step out to the next larger field of view, and fingers
                // moving apart step in to the next smaller one. Each animation moves one level,
                // and the baseline spacing is updated only while no animation runs.
                if (gesture.twoFingerDistance < twoFingerDistance)
                {
                    for (int i = 0; i < CameraMoveValues.Count; i++)
                    {
                        if (CameraMoveValues[i] > m_camera.fieldOfView)
                        {
                            this.playScaleAnimation(CameraMoveValues[i]);
                            break;
                        }
                    }
                }
                else if (gesture.twoFingerDistance > twoFingerDistance)
                {
                    for (int i = CameraMoveValues.Count - 1; i >= 0; i--)
                    {
                        if (CameraMoveValues[i] < m_camera.fieldOfView)
                        {
                            this.playScaleAnimation(CameraMoveValues[i]);
                            break;
                        }
                    }
                }
                twoFingerDistance = gesture.twoFingerDistance;
            }
            return true;
        }
        public override bool On_TouchUp2Fingers(Gesture gesture)
        {
            isScaling = false;
            return true;
        }
        /// <summary>
        /// A touch that starts while the UI manager is missing or inactive is marked, so the
        /// following touch-up does not call HideUI and DoNotCancel is left as it is.
        /// </summary>
        public override bool On_TouchDown(Gesture gesture)
        {
            // 如果两个UI都没激活那就不让它激活回来
            if (UI_3DEarthUIAnimationManager.Instance != null)
            {
                if (!UI_3DEarthUIAnimationManager.Instance.gameObject.activeSelf)
                {
                    unmove_skip = true;
                }
            }
            else
            {
                unmove_skip = true;
            }
            return true;
        }
        public override bool On_TouchUp(Gesture gesture)
        {
            // Only a tap with no swipe in between hides the UI. Both flags are reset for the next
            // touch.
            if (!unmove_skip && unmove)
            {
                HideUI();
            }
            unmove = true;
            unmove_skip = false;
            return true;
        }
        public override bool On_DoubleTap(Gesture gesture)
        {
            HideUI();
            // Toggles only between the two extremes; at an intermediate level a double tap just
            // hides the UI.
            if (m_camera.fieldOfView == m_cameraMax)
            {
                this.playScaleAnimation(m_cameraMin);
            }
            else if (m_camera.fieldOfView == m_cameraMin)
            {
                this.playScaleAnimation(m_cameraMax);
            }
            return true;
        }

        /// <summary>
        /// Turns this object to the point's CameraFixRotation in local space over half a second.
        /// iTween then calls RotateAnimation by message, which zooms in to m_cameraMin.
        /// </summary>
        public void PlayAnimaiton(UI_3DEarthPoint target)
        {
            iTween.RotateTo(gameObject, iTween.Hash(
                "rotation", target.CameraFixRotation,
                "time", .5f, "islocal", true,
                "oncomplete", "RotateAnimation",
                "oncompletetarget", gameObject));
        }

        void RotateAnimation()
        {
            this.playScaleAnimation(m_cameraMin);
        }

        /// <summary>
        /// These statics outlive each instance. record_CameraFiledOfView also serves as the flag
        /// Awake uses to decide whether record_Rotation holds a saved rotation.
        /// </summary>
        private static Vector3 record_Rotation = Vector3.zero;
        private static float record_CameraFiledOfView = 0;
        /// <summary>
        /// Clears the saved state, so the next Awake starts on the default first focus.
        /// </summary>
        public static void SetEarthOriginalState()
        {
            SetEarthOriginalState(Vector3.zero, 0);
        }
        public static void SetEarthOriginalState(Vector3 rotation, float filedOfView)
        {
            record_Rotation = rotation;
            record_CameraFiledOfView = filedOfView;
        }

        public void HideUI()
        {
            if (UI_3DEarthUIAnimationManager.Instance != null)
            {
                // DoNotCancel works as a one-shot guard: the first hide request after it is set
                // only clears it.
                if (UI_3DEarthUIAnimationManager.Instance.DoNotCancel)
                {
                    UI_3DEarthUIAnimationManager.Instance.DoNotCancel = false;
                    return;
                }
                if (UI_3DEarthUIAnimationManager.Instance.gameObject.activeSelf)
                {
                    UI_3DEarthUIAnimationManager.Instance.gameObject.SetActive(false);
                }
            }
        }
        public void ShowUI()
        {
            if ((UI_3DEarthUIAnimationManager.Instance != null) && (!UI_3DEarthUIAnimationManager.Instance.gameObject.activeSelf))
            {
                UI_3DEarthUIAnimationManager.Instance.gameObject.SetActive(true);
            }
        }

        private void rotatToFoucus(int index)
        {
            this.m_iFocusIndex = index;
        }

        private int nearestOtherFoucus()
        {
            // The current focus's own distance is weighed against the closest other entry.
            float focusDistance = this.m_currentDistanceList[this.m_iFocusIndex];

            int nearestIdx = this.m_iFocusIndex;
            float nearestDistance = 100000;
            for (int i = 0; i < m_FousRotatList.Length; i++)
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

            // Switches only when the current focus's distance is more than 30% of the pair's
            // total. For example, 400 against 900 gives 0.31 and switches, while 300 against 900
            // gives 0.25 and stays. If both are zero the ratio is NaN, the test fails and the
            // focus stays.
            float percent = focusDistance / (nearestDistance + focusDistance);
            if (0.3f < percent)
            {
                return nearestIdx;
            }
            return this.m_iFocusIndex;
        }

        /// <summary>
        /// Folds an angle into -180..180 by whole half-turns. For example, 190 gives integral 1 and
        /// decimals 10, so the odd branch returns 10 - 180 = -170; 370 gives integral 2 and returns
        /// 10.
        /// </summary>
        private float angleRotatCheck(float angle)
        {
            float mark = angle < 0 ? -1f : 1f;
            float npercent = Mathf.Abs(angle);
            int integral = Mathf.FloorToInt(npercent / 180);
            float decimals = npercent - integral * 180;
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
