/*
 * Guide overlay that highlights one target and routes the player's tap through the guide. There
 * are three modes. Default lifts a UI GameObject into m_buttonRootTrans and leaves a placeholder
 * where it was. Earth hides a tk2d point sprite on the 3D earth and draws a copy at the matching
 * UI position. EarthUI lifts a UI_ButtonClick target. Each mode sizes a click widget, adds an
 * arrow or finger tip and an optional dialog. On a tap it ends the owner command, restores the
 * target, destroys the overlay and replays the target's action. FirstRefill instead swaps the
 * button's own click handlers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.Guide
{
    public class UI_GuideView : MonoBehaviour
    {
        /// <summary>
        /// Decides which end routine OnClick runs and what Update tracks; Earth mode does no
        /// per-frame tracking.
        /// </summary>
        enum GuideViewType
        {
            Default,
            Earth,
            EarthUI
        }

        #region UI fields

        public GameObject m_fingerPrefab;
        public GameObject m_ArrowPrefab;

        public Transform m_buttonRootTrans;

        public UIWidget m_widget;
        #endregion 

        #region private fields

        BoxCollider mCollider;
        GuideArrowDirection mTipDirection;
        GameObject mArrowTip;

        /// <summary>
        /// Command whose guide is shown; it is cleared right after its OnGuideEnd call, so a later
        /// end path skips it.
        /// </summary>
        UIGuideCommand mOwner;
        GameObject mGO;
        UIButton mButton;
        /// <summary>
        /// Placeholder made by BindObject in place of the target and destroyed when the guide ends;
        /// UtilExtern.Clone pairs its transform with the target's at both points.
        /// </summary>
        GameObject mBindObject;

        GuideViewType mGuideViewType;

        UIGuideDialog mDialog;

        /// <summary>
        /// The button's original onClick handlers, held while FirstRefill routes the button through
        /// OnButtonClick and handed back by ResumeButtonEvent.
        /// </summary>
        public List<EventDelegate> mButtonClickEventDelegate;
        /// <summary>
        /// Button-root scale read in Awake; Update resets the root to it before UtilGO.LocalScale
        /// runs again each frame.
        /// </summary>
        Vector3 mOriButtonRootScale;
        #endregion

        #region field for earth 

        public UIWidget m_earthPointWidget;
        
       tk2dSprite mPointSprite;

       Camera mEarchCam;

       public tk2dSprite m_earthSprite;

       /// <summary>
       /// Scale and z rotation applied to the earth sprite copy, keyed by sprite name.
       /// </summary>
       struct EarthPointTransInfo
       {
           public float scale;
           public float rotate;
       };

       Dictionary<string, EarthPointTransInfo> mEarthPointInfo;
       #endregion

        UI_ButtonClick mButtonClick;
        UI_ButtonClick mChangeButton;

        /// <summary>
        /// Builds the sprite-name table used by the Earth Init; unlisted sprites keep scale 1 and
        /// their current rotation.
        /// </summary>
        public UI_GuideView()
        {
            var eph = new Dictionary<string, EarthPointTransInfo>();
            eph.Add("UI_3D_Earth_Branch_New", new EarthPointTransInfo{scale= 2, rotate = 0});
            eph.Add("UI_3D_Earth_User_Invasion_Large", new EarthPointTransInfo { scale = 2, rotate = 0 });
            eph.Add("UI_3D_Earth_User_Invasion_Large_New", new EarthPointTransInfo { scale = 2, rotate = -4 });

            mEarthPointInfo = eph;
        }

        /// <summary>
        /// Sets the panel depth to 600, resets the transform under the parent, creates the dialog
        /// and hides the overlay until an Init activates it. Init relies on mCollider and the root
        /// scale read here.
        /// </summary>
        void Awake()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel)
            {
                panel.depth = 600;
            }
            name = "UIGuideView";
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;

            mDialog = UIGuideDialog.Load(transform);
            gameObject.SetActive(false);


            mCollider = m_widget.GetComponent<BoxCollider>();
            mOriButtonRootScale = m_buttonRootTrans.transform.localScale;
        }

        void OnDestroy()
        {
            mOwner = null;
        }

        /// <summary>
        /// In Default mode the target is re-scaled and moved to the placeholder every frame, and
        /// the click widget follows it.
        /// </summary>
        void Update()
        {
            if (mGuideViewType == GuideViewType.Default)
            {
                if (mGO && mBindObject)
                {
                    m_buttonRootTrans.transform.localScale = mOriButtonRootScale;
                    UtilGO.LocalScale(mBindObject.transform, m_buttonRootTrans);

                    mGO.transform.position = mBindObject.transform.position;

                    UpdateTip(mTipDirection, mBindObject.transform.position);
                }
            }
            else if (mGuideViewType == GuideViewType.EarthUI)
            {
                // EarthUI follows the placeholder too, but it centres the widget on the button
                // rather than on the target.
                if (mGO && mBindObject && mButtonClick)
                { 
                    mGO.transform.position = mBindObject.transform.position;

                    UpdateTip(mTipDirection, mButtonClick.transform.position);
                }
            }

        }

        /// <summary>
        /// Moving the widget also moves the tip parented to it; nothing happens until CreateTip has
        /// made the tip.
        /// </summary>
        void UpdateTip(GuideArrowDirection direct, Vector3 buttonPos)
        {
            if (mArrowTip)
            {
                m_widget.transform.position = buttonPos;
            }
        }


        /// <summary>
        /// FirstRefill gets the finger prefab and every other guide the arrow. The tip starts
        /// hidden together with the dialog and the earth widget.
        /// </summary>
        void CreateTip()
        {
            if (isGuide(GuideIDEnum.FirstRefill))
            {
                mArrowTip = UtilUI.AddChild(m_widget.transform, m_fingerPrefab);
            }
            else
            {
                mArrowTip = UtilUI.AddChild(m_widget.transform, m_ArrowPrefab);
            }
            HideTips();
        }

        void InitTip(GuideArrowDirection direct)
        {
            // FirstRefill puts the finger at a fixed offset and takes over the button's handlers,
            // skipping the arrow placement and the dialog.
            if (isGuide(GuideIDEnum.FirstRefill))
            {
                mArrowTip.transform.localPosition = new Vector3(80, 50, 0);
                mArrowTip.SetActive(true);

                InsteadButtonEvent();
                return;
            }


            Vector3 arrowtipPos = Vector3.zero;
            Vector3 arrowtipAngle = Vector3.zero;
            if (m_widget)
            {
                // The arrow sits 30 units beyond the widget edge on the named side and is rotated
                // to face the widget. For example, Down with a 100-high widget gives y = 50 + 30 =
                // 80 and no rotation.
                switch (direct)
                {
                    case GuideArrowDirection.Down:
                        arrowtipPos.y += m_widget.height * 0.5f + 30;
                        break;
                    case GuideArrowDirection.Up:
                        arrowtipPos.y -= m_widget.height * 0.5f + 30;
                        arrowtipAngle.z = -180;
                        break;
                    case GuideArrowDirection.Left:
                        arrowtipPos.x += m_widget.width * 0.5f + 30;
                        arrowtipAngle.z = -90;
                        break;
                    case GuideArrowDirection.Right:
                        arrowtipPos.x -= m_widget.width * 0.5f + 30;
                        arrowtipAngle.z = 90;
                        break;
                }

                mArrowTip.transform.localPosition = arrowtipPos;
                mArrowTip.transform.localRotation = Quaternion.Euler(arrowtipAngle);
                mArrowTip.SetActive(true);
            }

            SetDialogUI();
        }

        void HideTips()
        {
            mDialog.Hide();
            mArrowTip.SetActive(false);

            m_earthPointWidget.gameObject.SetActive(false);

        }

        /// <summary>
        /// Returns false once mOwner has been cleared at the guide's end.
        /// </summary>
        bool isGuide(GuideIDEnum id)
        {
                return (mOwner != null && mOwner.guideId == id);
        }

        /// <summary>
        /// Reached through the swapped-in handler or a drag during FirstRefill. The original
        /// handlers are restored first, so EndGuide's replay of onClick runs them instead of this
        /// method again.
        /// </summary>
        void OnButtonClick()
        {
            if (isGuide(GuideIDEnum.FirstRefill))
            {
                ResumeButtonEvent();
            
            }
           
            EndGuide(true);
        }


        /// <summary>
        /// Copies the current handlers, then leaves OnButtonClick as the only one.
        /// </summary>
        void InsteadButtonEvent()
        {
            if(null != mButton.onClick)
            {
                mButtonClickEventDelegate = new List<EventDelegate>();
                mButtonClickEventDelegate.AddRange(mButton.onClick);
                mButton.onClick.Clear();
                EventDelegate.Add(mButton.onClick,OnButtonClick);
            }
        }
         
        void ResumeButtonEvent()
        {
             mButton.onClick.Clear();
             if(null != mButtonClickEventDelegate)
            {
                  mButton.onClick.AddRange(mButtonClickEventDelegate);
                  mButtonClickEventDelegate = null;
            }
        }

        /// <summary>
        /// FirstRefill ignores taps on the overlay, so only the real button or a drag ends that
        /// guide.
        /// </summary>
        public void OnClick(GameObject sender)
        {
            if (isGuide(GuideIDEnum.FirstRefill))
            {
                return;
            }
            if (mGuideViewType == GuideViewType.Default)
            {
                EndGuide(true);
            }
            else if (mGuideViewType == GuideViewType.Earth)
            {
                EndEarthGuide();
            }
            else if (mGuideViewType == GuideViewType.EarthUI)
            {
                EndEarthUIGuide();
            }
            else
            {
                UniLog.LogError("-------------------------UI_GuideView.OnClick Unknown guide view type.");
            }
        }

        public void OnDrag(GameObject sender)
        {
            if (isGuide(GuideIDEnum.FirstRefill))
            {
                OnButtonClick();
            }
        }

        /// <summary>
        /// A cancel ends the guide without replaying the button's click.
        /// </summary>
        void HandleOnGuideCancel()
        {
            EndGuide(false);
        }

        /// <summary>
        /// Ends the owner once, restores the target and destroys the placeholder and the overlay.
        /// Unity defers Destroy to the end of the frame, so the click replay below still runs.
        /// </summary>
        void EndGuide(bool bClicked)
        {
            if (mOwner != null)
            {
                mOwner.OnGuideCancel -= HandleOnGuideCancel;
                mOwner.OnGuideEnd();
                mOwner = null;
            }

            // Reverses the pairing made in BindObject, before the target's placeholder is
            // destroyed.
            UtilExtern.Clone(mGO.transform, mBindObject.transform);
            enabled = false;
            Destroy(mBindObject);
            Destroy(gameObject);

            // Replaying onClick lets the player's tap still perform the button's own action.
            if (bClicked && mButton)
            {
                EventDelegate.Execute(mButton.onClick);
            }
        }

        #region create show

        /// <summary>
        /// With isAllCloned the placeholder is a full copy of the target, so something still shows
        /// in the original spot. Otherwise it is an empty object named "bind2" plus the target's
        /// name. The target itself is then reparented into the overlay's button root.
        /// </summary>
        void BindObject(GameObject go, bool isAllCloned = false)
        {
            UtilGO.LocalScale(go.transform, m_buttonRootTrans);

            if (isAllCloned) 
            {
                mBindObject = Instantiate(go) as GameObject;
            }
            else
            {
                mBindObject = UtilGO.NewGameObject("bind2" + go.name);
            }
            mBindObject.layer = go.layer;

            UtilExtern.Clone(mBindObject.transform, go.transform);
            go.transform.parent = m_buttonRootTrans;
        }

        /// <summary>
        /// Shows nothing for None, for an id without guide data, or when the data's dialog is None.
        /// Otherwise the text is the localized name of the controller's dialog id for this guide.
        /// </summary>
        void SetDialogUI()
        {
            var id = mOwner.guideId;
            if (id == GuideIDEnum.None)
            {
                return;
            }
            var data = GuideData.Get(id);
            if (data == null)
            {
                return;
            }

            if (data.dialog == GuideDialog.None)
            {
                return;
            }

            mDialog.Show(data.dialog, UtilLocalization.GetDisplayName(GuideController.Instance.DialogId(mOwner.guideId)));
        }

        /// <summary>
        /// Sizes the click widget to the largest collider width and height among the target's
        /// children, never below the prefab size. For example, colliders of 120x40 and 80x60 with a
        /// 100x50 widget give 120x60. BindObject must run before the target is stored, and
        /// CreateTip before UpdateTip and InitTip, which need the tip.
        /// </summary>
        void Init(UIGuideCommand owner, GameObject go, UIButton button, GuideArrowDirection direct, bool isAllCloned = false)
        {
            BoxCollider[] bcs = go.GetComponentsInChildren<BoxCollider>();
            if (bcs != null)
            {
                mGuideViewType = GuideViewType.Default;

                BindObject(go, isAllCloned);

                mOwner = owner;
                mOwner.OnGuideCancel += HandleOnGuideCancel;

                mButton = button;
                mGO = go;


                mTipDirection = direct;

                for (int i = 0, imax = bcs.Length; i < imax; ++i)
                {
                    if (bcs[i])
                    {
                        // Sizes are cast to int, so fractional collider sizes are truncated.
                        m_widget.width = Mathf.Max(m_widget.width, (int)bcs[i].size.x);
                        m_widget.height = Mathf.Max(m_widget.height, (int)bcs[i].size.y);
                    }
                }
                mCollider.size = new Vector3(m_widget.width, m_widget.height, 1);

                CreateTip();

                UpdateTip(direct, mGO.transform.position);

                InitTip(direct);

                SetDialogUI();

                gameObject.SetActive(true);
            }
            else
            {
                UniLog.LogErrorFormat("ERROR: BoxCollider not found in {0}", mGO);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// The overlay goes under the target's own UIRoot, using the configured prefab.
        /// </summary>
        static void Create(UIGuideCommand owner, GameObject go, UIButton button, GuideArrowDirection direct, bool isAllCloned)
        {
            UI_GuideView gd = UtilUI.AddChild<UI_GuideView>(go.GetComponentInParent<UIRoot>().transform, SiegeConfig.UIPrefab_GuideView);
            gd.Init(owner, go, button, direct, isAllCloned);
        }

        /// <summary>
        /// The Show overloads differ only in their defaults: direction Down and isAllCloned false
        /// when omitted.
        /// </summary>
        public static void Show(UIGuideCommand owner, GameObject go, UIButton button, bool isAllCloned, GuideArrowDirection direct)
        {
            Create(owner, go, button, direct, isAllCloned);
        }

        public static void Show(UIGuideCommand owner, GameObject go, UIButton button, bool isAllCloned)
        {
            Create(owner, go, button, GuideArrowDirection.Down, isAllCloned);
        }

        public static void Show(UIGuideCommand owner, GameObject go, UIButton button, GuideArrowDirection direct)
        {
            Create(owner, go, button, direct, false);
        }

        public static void Show(UIGuideCommand owner, GameObject go, UIButton button)
        {
            Create(owner, go, button, GuideArrowDirection.Down, false);
        }


        #endregion show

        #region  earth 

        /// <summary>
        /// Shows the hidden point sprite again and calls its UI_3DEarthPoint.OnSelected, as if the
        /// point had been tapped. Earth mode never subscribes the cancel handler, so there is none
        /// to remove.
        /// </summary>
        void EndEarthGuide()
        {
            if (mOwner != null)
            {
                mOwner.OnGuideEnd();
                mOwner = null;
            }
            enabled = false;
            mPointSprite.gameObject.SetActive(true);

            UI_3DEarthPoint mPoint = mPointSprite.GetComponentInParent<UI_3DEarthPoint>();
            mPoint.OnSelected();

            Destroy(gameObject);
        }

        /// <summary>
        /// Same placement as InitTip but with a 60-unit gap and the tip under the earth widget. For
        /// example, Left with a 100-wide m_widget gives x = 50 + 60 = 110, rotated -90.
        /// </summary>
        void UpdateTipEarth(GuideArrowDirection direct)
        {
            if (mArrowTip)
            {
                Vector3 arrowtipPos = Vector3.zero;
                Vector3 arrowtipAngle = Vector3.zero;
                if (m_earthPointWidget)
                {
                    switch (direct)
                    {
                        case GuideArrowDirection.Down:
                            arrowtipPos.y += m_widget.height * 0.5f + 60;
                            break;
                        case GuideArrowDirection.Up:
                            arrowtipPos.y -= m_widget.height * 0.5f + 60;
                            arrowtipAngle.z = -180;
                            break;
                        case GuideArrowDirection.Left:
                            arrowtipPos.x += m_widget.width * 0.5f + 60;
                            arrowtipAngle.z = -90;
                            break;
                        case GuideArrowDirection.Right:
                            arrowtipPos.x -= m_widget.width * 0.5f + 60;
                            arrowtipAngle.z = 90;
                            break;
                    }

                    mArrowTip.transform.localPosition = arrowtipPos;
                    mArrowTip.transform.localRotation = Quaternion.Euler(arrowtipAngle);
                    mArrowTip.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Projects the sprite's world position through the earth camera to screen space, then back
        /// through the UI camera at the earth widget's depth, so the widget lands over the sprite.
        /// The real sprite is hidden and m_earthSprite copies its id and colour.
        /// </summary>
        void Init(UIGuideCommand owner, tk2dSprite sprite, GuideArrowDirection direct)
        {
            mGuideViewType = GuideViewType.Earth;
            mOwner = owner;

            mPointSprite = sprite;
            mTipDirection = direct;

            // Needs a UI_3DEarthUI_TicksControllor in the scene whose object carries the earth
            // camera.
            mEarchCam = FindObjectOfType<UI_3DEarthUI_TicksControllor>().GetComponent<Camera>();
            Vector3 sp = mEarchCam.WorldToScreenPoint(mPointSprite.transform.position);
            Vector3 pos = m_earthPointWidget.transform.position;

            // The depth for ScreenToWorldPoint is the z distance from the UI camera to the widget.
            sp.z = Mathf.Abs(pos.z - UICamera.mainCamera.transform.position.z);
            Vector3 worldpos = (UICamera.mainCamera.ScreenToWorldPoint(sp));
            worldpos.z = 0;
            m_earthPointWidget.transform.position = worldpos;
            mPointSprite.gameObject.SetActive(false);

            CreateTip();
            mArrowTip.transform.parent = m_earthPointWidget.transform;
            UpdateTipEarth(direct);

            //clone sprite 
            m_earthSprite.spriteId = sprite.spriteId;
            m_earthSprite.color = sprite.color;
            m_earthSprite.transform.localScale = Vector3.one;

            // The first matching sprite name wins; an unmatched sprite stays at scale 1.
            foreach (var item in mEarthPointInfo)
            {

                if (m_earthSprite.GetSpriteIdByName(item.Key) == m_earthSprite.spriteId)
                {
                    m_earthSprite.transform.localScale = Vector3.one * item.Value.scale;
                    var angles = m_earthSprite.transform.localEulerAngles;
                    angles.z = item.Value.rotate;
                    m_earthSprite.transform.localEulerAngles = angles;
                    break;
                }
            }

            SetDialogUI();
            // The button root is hidden because Earth mode lifts no UI object.
            m_buttonRootTrans.gameObject.SetActive(false);
            m_earthPointWidget.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }

        static void Create(UIGuideCommand owner, tk2dSprite sprite, GuideArrowDirection direct)
        {
            UIRoot root = UICamera.mainCamera.GetComponentInParent<UIRoot>();
            UI_GuideView gd = UtilUI.AddChild<UI_GuideView>(root.transform, "UI/Guide/UIGuideView");
            gd.Init(owner, sprite, direct);
        }



        /// <summary>
        /// Touch is disabled here and re-enabled only when an EarthEnterLevel guide ends through
        /// EndEarthUIGuide.
        /// </summary>
        public static void Show(UIGuideCommand owner, tk2dSprite sprite)
        {
            if (owner.guideId == GuideIDEnum.EarthChooseRegion)
            {
                UI_EasyTouchDelegate.Instance.TouchEnabled = false;
            }
            Create(owner, sprite, GuideArrowDirection.Left);
        }

        #endregion

        #region earth ui guide

        /// <summary>
        /// Works like EndGuide but always triggers the target through UI_ButtonClick.OnClick, since
        /// there is no clicked flag here.
        /// </summary>
        void EndEarthUIGuide()
        {
            if (mOwner != null)
            {
                if (mOwner.guideId == GuideIDEnum.EarthEnterLevel)
                {
                    UI_EasyTouchDelegate.Instance.TouchEnabled = true;
                }
                mOwner.OnGuideEnd();
                mOwner = null;
            }

            UtilExtern.Clone(mGO.transform, mBindObject.transform);
            enabled = false;
            Destroy(mBindObject);
            Destroy(gameObject);
            if (mButtonClick)
            {
                mButtonClick.OnClick();
            }
        }

        /// <summary>
        /// Hides a child named "Change", then binds a full copy of the target but hides that copy,
        /// so the original spot shows nothing while the target is lifted.
        /// </summary>
        void Init(UIGuideCommand owner, GameObject go, UI_ButtonClick button, GuideArrowDirection direct)
        {
            mChangeButton = UtilExtern.GetComponentInChildrenByName<UI_ButtonClick>(go, "Change");
            if (mChangeButton)
            {
                mChangeButton.gameObject.SetActive(false);
            }

                mGuideViewType = GuideViewType.EarthUI;

                BindObject(go, true);
                mBindObject.SetActive(false);

                mOwner = owner;
                mOwner.OnGuideCancel += HandleOnGuideCancel;

                mButtonClick = button;
                mGO = go;
                mTipDirection = direct;


                // Only the button's own collider sizes the widget, unlike Default mode, which
                // searches the target's children.
                BoxCollider bc = mButtonClick.GetComponent<BoxCollider>();
                    m_widget.width = Mathf.Max(m_widget.width, (int)bc.size.x);
                    m_widget.height = Mathf.Max(m_widget.height, (int)bc.size.y);

                mCollider.size = new Vector3(m_widget.width, m_widget.height, 1);

                CreateTip();

                UpdateTip(direct, mButtonClick.transform.position);

                InitTip(direct);

                SetDialogUI();

                gameObject.SetActive(true);
        }

        static void Create(UIGuideCommand owner, GameObject go, UI_ButtonClick button, GuideArrowDirection direct)
        {
            UIRoot root = UICamera.mainCamera.GetComponentInParent<UIRoot>();
            UI_GuideView gd = UtilUI.AddChild<UI_GuideView>(root.transform, "UI/Guide/UIGuideView");
            gd.Init(owner, go, button, direct);
        }

        /// <summary>
        /// EarthUI guides always point the arrow Up.
        /// </summary>
        public static void Show(UIGuideCommand owner, GameObject go, UI_ButtonClick button)
        {
            Create(owner, go, button, GuideArrowDirection.Up);
        }

        #endregion earth ui guide
    }
}
