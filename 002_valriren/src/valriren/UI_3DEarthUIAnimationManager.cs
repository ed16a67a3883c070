/*
 * Positions and animates a callout that links a point on a rotating 3D earth to a UI panel. PlayUI
 * stores the earth camera, the tracked root object and an info object, then projects the root to
 * the screen. From the screen region it falls in, PlayUI picks one of twelve target slots,
 * reparents the info object under it, turns the line start to a z angle and raises one of twelve
 * Animator bools. While the component is active, Update re-projects the root each frame, re-aims
 * the line by the active left or right bool group, and swaps to the opposite slot set once the
 * point reaches the outer quarter of the screen. It also moves the slot again through
 * FinalPostionTo3DUI. Update reads the fields PlayUI writes, so PlayUI has to have run before the
 * object is active.
 */
using UnityEngine;
using System;

namespace valriren
{
    public class UI_3DEarthUIAnimationManager : MonoBehaviour
    {
        /// <summary>
        /// Panel kinds in the same order as PlayUI's AreaChosen values 0 to 5 and the cases of
        /// PlayAnimaL and PlayAnimaR. A cast to int therefore selects the matching slot and
        /// Animator bool, and reordering the members would break that mapping.
        /// </summary>
        private enum ChoseArea
        {
            Unoccupied,
            Occupied,
            Normal,
            LevelSmall,
            LevelMain,
            Intrude
        }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null while no instance is alive.
        /// </summary>
        public static UI_3DEarthUIAnimationManager Instance;
        public bool DoNotCancel = false;
        public Camera mainCamera = null;
        /// <summary>
        /// The earth point is projected to the screen with mainCamera and then unprojected with
        /// this camera, which places it in UI world space.
        /// </summary>
        private Camera uiCamera = null;
        /// <summary>
        /// The tracked object on the earth, set only by PlayUI and read by Root, FinalPostionTo3DUI
        /// and the per-frame tracking; it is null until PlayUI runs.
        /// </summary>
        private GameObject levelPostion = null;
        public GameObject shapeStartPosition = null;
        /// <summary>
        /// Indices 0 to 11 are used. Even indices go with points on the right of the screen and the
        /// _L bools, odd indices with the left and the _R bools. Within each set the slot is 2n or
        /// 2n + 1 for panel kind n.
        /// </summary>
        public Transform[] targets;
        /// <summary>
        /// Each FinalPostionTo3DUI call resets its local position to (85, 0, 0), so an offset set
        /// anywhere else is overwritten.
        /// </summary>
        public Transform uiPostionLocator;
        // 对象所要摆放到到位置在UI上计算出来的点
        Transform targetArea;

        Animator anima;
        Vector3 levelScreenPos;
        Vector3 lineRotInfo;
        /// <summary>
        /// The info object passed to PlayUI as target; tracking reparents it whenever the slot side
        /// changes.
        /// </summary>
        GameObject getInfo;
        Vector3 posTemp;
        /// <summary>
        /// Panel kind from the last PlayUI call, kept so tracking can pick the same kind from the
        /// other slot set.
        /// </summary>
        ChoseArea choseStyle;

        /// <summary>
        /// Returns the tracked earth object that PlayUI received as root.
        /// </summary>
        public GameObject Root
        {
            get { return levelPostion; }
        }

        void Awake()
        {
            Instance = this;
            // Read once here, so any later change of the UI camera is not picked up.
            uiCamera = UICamera.mainCamera;
            // Looked up on this object or a parent; all twelve bools used below are parameters of
            // this Animator.
            anima = GetComponentInParent<Animator>();
            // With every bool cleared, no callout animation is selected until PlayUI chooses one.
            StopAllAnimation();
        }

        /// <summary>
        /// Unity calls this only while the object is active, and PlayUI controls that; the tracking
        /// reads levelPostion, getInfo and choseStyle, so PlayUI must run first.
        /// </summary>
        void Update()
        {
            LevelPosTranking2();
        }

        void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Moves shapeStartPosition to where the root appears on screen, then returns a position
        /// for the target slot. Example: a root that projects to pixel (1500, 300) gives screenPos
        /// (1500, 300, 1), which the UI camera turns into the world point one unit in front of it
        /// at that pixel.
        /// </summary>
        Vector3 FinalPostionTo3DUI()
        {
            // 换算起点位置在屏幕上的二维坐标，来计算世界坐标，求得线目标起始点在UI世界的位置
            // 屏幕上坐标转换为世界坐标时，目标点的深度默认为0会导致转换结果一直为原点，故需要设置
            Vector3 screenPos = mainCamera.WorldToScreenPoint(levelPostion.transform.position);
            screenPos.z = 1;
            var worldPos = uiCamera.ScreenToWorldPoint(screenPos);
            shapeStartPosition.transform.position = worldPos;

            // 这种方式计算落点在UI上的位置
            uiPostionLocator.transform.localPosition = new Vector3(85f, 0f, 0);
            // The locator's world position is fed in as a screen point and sent back through
            // WorldToScreenPoint on the same camera. That round trip returns the same x, y and
            // depth, so the result is, up to rounding, the locator's own world position.
            Vector3 getPosition = uiCamera.ScreenToWorldPoint(uiPostionLocator.transform.position);
            Vector3 pointToScreen = uiCamera.WorldToScreenPoint(getPosition);

            return pointToScreen;
        }

        /// <summary>
        /// Starts the callout animation used for points on the right part of the screen. Any value
        /// outside 0 to 5 clears all bools and raises none.
        /// </summary>
        private void PlayAnimaL(int styleChosen)
        {
            StopAllAnimation();
            switch (styleChosen)
            {
                case 0:
                    anima.SetBool("Unoccupied_L", true);
                    break;
                case 1:
                    anima.SetBool("Occupied_L", true);
                    break;
                case 2:
                    anima.SetBool("Normal_L", true);
                    break;
                case 3:
                    anima.SetBool("LevelSmall_L", true);
                    break;
                case 4:
                    anima.SetBool("LevelMain_L", true);
                    break;
                case 5:
                    anima.SetBool("Intrude_L", true);
                    break;
            } 
        }

        /// <summary>
        /// Mirror of PlayAnimaL that raises the _R bools, used for points on the left part of the
        /// screen.
        /// </summary>
        private void PlayAnimaR(int styleChosen)
        {
            StopAllAnimation();
            switch (styleChosen)
            {
                case 0:
                    anima.SetBool("Unoccupied_R", true);
                    break;
                case 1:
                    anima.SetBool("Occupied_R", true);
                    break;
                case 2:
                    anima.SetBool("Normal_R", true);
                    break;
                case 3:
                    anima.SetBool("LevelSmall_R", true);
                    break;
                case 4:
                    anima.SetBool("LevelMain_R", true);
                    break;
                case 5:
                    anima.SetBool("Intrude_R", true);
                    break;
            } 
        }

        /// <summary>
        /// PlayAnimaL and PlayAnimaR call this first, so only the requested bool stays true. The
        /// tracking tells the active side by which group has a bool set.
        /// </summary>
        private void StopAllAnimation()
        {
            anima.SetBool("Unoccupied_L", false);
            anima.SetBool("Occupied_L", false);
            anima.SetBool("Normal_L", false);
            anima.SetBool("LevelSmall_L", false);
            anima.SetBool("LevelMain_L", false);
            anima.SetBool("Intrude_L", false);

            anima.SetBool("Unoccupied_R", false);
            anima.SetBool("Occupied_R", false);
            anima.SetBool("Normal_R", false);
            anima.SetBool("LevelSmall_R", false);
            anima.SetBool("LevelMain_R", false);
            anima.SetBool("Intrude_R", false);
        }

        /// <summary>
        /// Shows the callout for one earth point. earthCamera projects root to the screen, target
        /// is the object placed into the chosen slot, and AreaChosen 0 to 5 picks the panel kind.
        /// For any other value no case matches, so targetArea and choseStyle keep their previous
        /// values and no bool is raised.
        /// </summary>
        public void PlayUI(Camera earthCamera, GameObject root, GameObject target, int AreaChosen)
        {
            StopAllAnimation();
            // Every slot is hidden before one is chosen.
            for (int i = 0; i < targets.Length; i++)
            {
                if (targets[i].gameObject.activeSelf)
                    targets[i].gameObject.SetActive(false);
            }

            // These three fields are what the per-frame tracking reads afterwards.
            mainCamera = earthCamera; levelPostion = root;getInfo = target;
            // Hidden while the placement is worked out; every x branch below turns it back on,
            // since together they cover all x values.
            gameObject.SetActive(false);
            try
            {
                // 将目标位置进行坐标系转换
                levelScreenPos = mainCamera.WorldToScreenPoint(levelPostion.transform.position);

            }
            catch (UnassignedReferenceException e)
            {
                UniLog.Log("发生异常: The mainCamera for the earth is null! " + e);
                return;
            }
            catch (NullReferenceException n)
            {
                UniLog.Log("发生异常: The point of level on the earth is null!" + n);
                return;
            }
            finally
            {
                // As a finally block, the placement below runs after the try even when a catch has
                // returned. The current euler angles are kept so that each branch replaces only z.
                lineRotInfo = shapeStartPosition.transform.eulerAngles;

                // 左右上下的位置判断，以此确定线框摆放的接线方向，并设置目标对象的子对象，摆放到相应的位置
                if (Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.75f))
                {
                    // Lower three quarters of the screen, right half. Example on 1920x1080: the
                    // limits are 810 for 75%, 540 for 50% and 648 for 60% of height, and 960 for
                    // half width. A point at (1500, 300) lands here, gets z 135 and the _L
                    // animation.
                    if (Math.Floor(levelScreenPos.x) > Math.Floor(Screen.width * 0.5f))
                    {
                        gameObject.SetActive(true);
                        // Right-side slots are the even indices: AreaChosen n maps to targets[2n].
                        switch (AreaChosen)
                        {
                            case 0:
                                targetArea = targets[0];
                                choseStyle = ChoseArea.Unoccupied;
                                break;
                            case 1:
                                targetArea = targets[2];
                                choseStyle = ChoseArea.Occupied;
                                break;
                            case 2:
                                targetArea = targets[4];
                                choseStyle = ChoseArea.Normal;
                                break;
                            case 3:
                                targetArea = targets[6];
                                choseStyle = ChoseArea.LevelSmall;
                                break;
                            case 4:
                                targetArea = targets[8];
                                choseStyle = ChoseArea.LevelMain;
                                break;
                            case 5:
                                targetArea = targets[10];
                                choseStyle = ChoseArea.Intrude;
                                break;
                        }

                        // The info object goes under the slot's first child, at that child's
                        // origin. Only UnassignedReferenceException is caught here, so any other
                        // exception leaves the method.
                        try
                        {
                            target.transform.parent = targetArea.GetChild(0);
                            target.transform.localPosition = Vector3.zero;
                        }
                        catch (UnassignedReferenceException tar)
                        {
                            UniLog.Log("发生异常: The target with resource of levelInformation is null!" + tar);
                        }


                        // Angle by height: below half it is 135, above 60% (still under 75%) it is
                        // 250, and from 50% to 60% it is 180. Example: y 700 on a 1080 screen is
                        // above 648, so z is 250.
                        if (Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.5f))
                        {
                            shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 135f);
                        }
                        else  if (Math.Floor(levelScreenPos.y) > Math.Floor(Screen.height * 0.6f) && Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.75f))
                        {
                            shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 250f);
                        }
                        else
                        {
                            shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 180f);
                        }

                        // The right-side placement pairs with the _L bools, which the tracking
                        // later checks.
                        PlayAnimaL(AreaChosen);
                    }
                    else if (Math.Floor(levelScreenPos.x) <= Math.Floor(Screen.width * 0.5f))
                    {
                        // The same half-width limit, compared with <=, so a point whose floored x
                        // is exactly 960 on a 1920 screen lands here.
                        gameObject.SetActive(true);
                        // Left-side slots are the odd indices: AreaChosen n maps to targets[2n +
                        // 1].
                        switch (AreaChosen)
                        {
                            case 0:
                                targetArea = targets[1];
                                choseStyle = ChoseArea.Unoccupied;
                                break;
                            case 1:
                                targetArea = targets[3];
                                choseStyle = ChoseArea.Occupied;
                                break;
                            case 2:
                                targetArea = targets[5];
                                choseStyle = ChoseArea.Normal;
                                break;
                            case 3:
                                targetArea = targets[7];
                                choseStyle = ChoseArea.LevelSmall;
                                break;
                            case 4:
                                targetArea = targets[9];
                                choseStyle = ChoseArea.LevelMain;
                                break;
                            case 5:
                                targetArea = targets[11];
                                choseStyle = ChoseArea.Intrude;
                                break;
                        }

                        try
                        {
                            target.transform.parent = targetArea.GetChild(0);
                            target.transform.localPosition = Vector3.zero;
                        }
                        catch (UnassignedReferenceException tar)
                        {
                            UniLog.Log("发生异常: The target with resource of levelInformation is null!" + tar);
                        }
                        if (Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.5f))
                        {
                            // A point below half height gets a line angle of 45.
                            shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 45f);
                        }
                        else if (Math.Floor(levelScreenPos.y) > Math.Floor((Screen.height - Screen.height * 0.25f)))
                        {
                            shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 315f);
                        }
                        else
                        {
                            shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 0f);
                        }

                        // The left-side placement pairs with the _R bools.
                        PlayAnimaR(AreaChosen);
                    }
                }
                else
                {
                    // Top quarter of the screen. Here floored x is compared unfloored to half
                    // width with >=, so x 960 on a 1920 screen counts as right side, unlike in the
                    // lower branch.
                    if (Math.Floor(levelScreenPos.x) >= Screen.width * 0.5f)
                    {
                        gameObject.SetActive(true);
                        switch (AreaChosen)
                        {
                            case 0:
                                targetArea = targets[0];
                                choseStyle = ChoseArea.Unoccupied;
                                break;
                            case 1:
                                targetArea = targets[2];
                                choseStyle = ChoseArea.Occupied;
                                break;
                            case 2:
                                targetArea = targets[4];
                                choseStyle = ChoseArea.Normal;
                                break;
                            case 3:
                                targetArea = targets[6];
                                choseStyle = ChoseArea.LevelSmall;
                                break;
                            case 4:
                                targetArea = targets[8];
                                choseStyle = ChoseArea.LevelMain;
                                break;
                            case 5:
                                targetArea = targets[10];
                                choseStyle = ChoseArea.Intrude;
                                break;
                        }

                        try
                        {
                            target.transform.parent = targetArea.GetChild(0);
                            target.transform.localPosition = Vector3.zero;
                        }
                        catch (UnassignedReferenceException tar)
                        {
                            UniLog.Log("发生异常: The target with resource of levelInformation is null!" + tar);
                        }
                        // Top-right callouts always use z 250.
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 250f);
                        PlayAnimaL(AreaChosen);
                    }
                    else if (Math.Floor(levelScreenPos.x) < Screen.width * 0.5f)
                    {
                        gameObject.SetActive(true);
                        switch (AreaChosen)
                        {
                            case 0:
                                targetArea = targets[1];
                                choseStyle = ChoseArea.Unoccupied;
                                break;
                            case 1:
                                targetArea = targets[3];
                                choseStyle = ChoseArea.Occupied;
                                break;
                            case 2:
                                targetArea = targets[5];
                                choseStyle = ChoseArea.Normal;
                                break;
                            case 3:
                                targetArea = targets[7];
                                choseStyle = ChoseArea.LevelSmall;
                                break;
                            case 4:
                                targetArea = targets[9];
                                choseStyle = ChoseArea.LevelMain;
                                break;
                            case 5:
                                targetArea = targets[11];
                                choseStyle = ChoseArea.Intrude;
                                break;
                        }

                        try
                        {
                            target.transform.parent = targetArea.GetChild(0);
                            target.transform.localPosition = Vector3.zero;
                        }
                        catch (UnassignedReferenceException tar)
                        {
                            UniLog.Log("发生异常: The target with resource of levelInformation is null!" + tar);
                        }
                        // Top-left callouts always use z 315.
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 315f);
                        PlayAnimaR(AreaChosen);
                    }
                }
                
                // Moves the chosen slot to the UI position; the same call also puts
                // shapeStartPosition at the root's screen point.
                targetArea.transform.position = FinalPostionTo3DUI();
                target.transform.localPosition = Vector3.zero;
            }
        }

        // 处理地球旋转的方法
        private void LevelPosTranking2()
        {
            // 参数层次的最新更新
            levelScreenPos = mainCamera.WorldToScreenPoint(levelPostion.transform.position);
            // Only z is replaced below, from where the root now appears; x and y are kept from the
            // current angles.
            lineRotInfo = shapeStartPosition.transform.eulerAngles;

            // 特效左右摆放接线方向的最新更新（确定特效的接线方向）
            if (anima.GetBool("Unoccupied_L") || 
                anima.GetBool("Occupied_L") || 
                anima.GetBool("Normal_L") ||
                anima.GetBool("LevelSmall_L") || 
                anima.GetBool("LevelMain_L") ||
                anima.GetBool("Intrude_L"))
            {
                // Left-callout angles change only while x is at least 25% of width and below the
                // full width; elsewhere the angle stays as it was. Example on 1920x1080: x 1200
                // with y 200 is under 324 (30% of height), so z becomes 100.
                if (Math.Floor(levelScreenPos.x) >= Math.Floor(Screen.width * 0.25f) &&
                    Math.Floor(levelScreenPos.x) < Screen.width)
                {
                    if (Math.Floor(levelScreenPos.y) > 0 && Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.3f))
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 100f);
                    }
                    else if (Math.Floor(levelScreenPos.y) >= Math.Floor(Screen.height * 0.3f) && Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.6f))
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 135f);
                    }
                    else if (Math.Floor(levelScreenPos.y) > Math.Floor((Screen.height - Screen.height * 0.25f)))
                    {
                        // Above 75% of height (810 on 1080) the angle is 250. Points from 60% to
                        // 75%, or at y 0 or below, fall through to 180.
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 250f);
                    }
                    else
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 180f);
                    }
                }
            }
            else if (anima.GetBool("Unoccupied_R") ||
                     anima.GetBool("Occupied_R") ||
                     anima.GetBool("Normal_R") ||
                     anima.GetBool("LevelSmall_R") || 
                     anima.GetBool("LevelMain_R") ||
                     anima.GetBool("Intrude_R"))
            {
                // Mirror for the right-callout bools: x must be above 0 and at most 75% of width.
                // In the same height bands the angles are 80, 45, 315 and 0.
                if (Math.Floor(levelScreenPos.x) > 0 && Math.Floor(levelScreenPos.x) <= Math.Floor(Screen.width * 0.75f))
                {
                    if (Math.Floor(levelScreenPos.y) > 0 && Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.3f))
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 80f);
                    }
                    else if (Math.Floor(levelScreenPos.y) >= Math.Floor(Screen.height * 0.3f) && Math.Floor(levelScreenPos.y) < Math.Floor(Screen.height * 0.6f))
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 45f);
                    }
                    else if (Math.Floor(levelScreenPos.y) > Math.Floor((Screen.height - Screen.height * 0.25f)))
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 315f);
                    }
                    else
                    {
                        shapeStartPosition.transform.eulerAngles = new Vector3(lineRotInfo.x,
                                                                               lineRotInfo.y, 0f);
                    }
                }
            }

            // 当指定对象转动，不在左半屏时，移动目标对象到右半屏，并更新输出的坐标
            if (Math.Floor(levelScreenPos.x) > Math.Floor(Screen.width * 0.75f))
            {
                // The side switches only after the point passes 75% or 25% of width, so a side
                // chosen at the 50% line in PlayUI holds across the middle half. On a 1920 screen
                // a left-placed callout switches once x exceeds 1440, and a right-placed one once
                // x drops below 480. This branch repeats every frame the point stays past the
                // limit.
                StopAllAnimation();
                // Uses choseStyle, which every PlayUI side branch sets from AreaChosen.
                PlayAnimaL((int)choseStyle);

                // The same even-index mapping as PlayUI's right-side branches.
                switch ((int)choseStyle)
                {
                    case 0:
                        targetArea = targets[0];
                        break;
                    case 1:
                        targetArea = targets[2];
                        break;
                    case 2:
                        targetArea = targets[4];
                        break;
                    case 3:
                        targetArea = targets[6];
                        break;
                    case 4:
                        targetArea = targets[8];
                        break;
                    case 5:
                        targetArea = targets[10];
                        break;
                }

                // The info object is moved into the newly chosen slot at its origin.
                getInfo.transform.parent = targetArea.GetChild(0);
                getInfo.transform.localPosition = Vector3.zero;
            }
            // 当指定对象转动，不在右半屏时，移动目标对象到左半屏，并更新输出的坐标
            else if (Math.Floor(levelScreenPos.x) < Math.Floor(Screen.width * 0.25f))
            {
                // Left-quarter case: switches to the odd slots and the _R bools.
                StopAllAnimation();
                PlayAnimaR((int)choseStyle);

                switch ((int)choseStyle)
                {
                    case 0:
                        targetArea = targets[1];
                        break;
                    case 1:
                        targetArea = targets[3];
                        break;
                    case 2:
                        targetArea = targets[5];
                        break;
                    case 3:
                        targetArea = targets[7];
                        break;
                    case 4:
                        targetArea = targets[9];
                        break;
                    case 5:
                        targetArea = targets[11];
                        break;
                }

                getInfo.transform.parent = targetArea.GetChild(0);
                getInfo.transform.localPosition = Vector3.zero;
            }

            // Runs every frame on either side, so the slot and the line start follow the root as
            // the earth turns.
            posTemp = FinalPostionTo3DUI();
            targetArea.transform.position = posTemp;
        }
    }
}
