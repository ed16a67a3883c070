/*
 * Static helpers for NGUI screens: icon sprite names, the input switch on UICamera, EasyTouch
 * camera setup, clearing grids, screen edges in UIRoot units, phone detection, prefab instancing,
 * and debug buttons. The edge properties come from the UIRoot above UICamera.mainCamera, scaled by
 * its activeHeight over the camera's pixel height. Every AddChild overload funnels into the
 * GameObject/GameObject version, which either calls NGUITools.AddChild or takes an instance from
 * PoolUtil. mButton and mLabel cache the single debug button that Regist reuses.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

// UI相关类
public static class UtilUI
{
    /// <summary>
    /// Cached debug button, found or loaded on the first Regist; mLabel is its child label.
    /// </summary>
    private static UIButton mButton;
    private static UILabel mLabel;

    #region icon资源相关
    public static string GetUnitIconSprite(UnitIDEnum unitId)
    {
        return GetUnitIconSprite(unitId.ToString());
    }

    public static string GetUnitIconSprite(string unitId)
    {
        return "icon_" + unitId;
    }

    public static string GetSkillIconSprite(string skillId)
    {
        return "icon_" + skillId;
    }

    /// <summary>
    /// Unlike the unit and skill icons, building icon names are the bare enum name with no "icon_"
    /// prefix.
    /// </summary>
    public static string BuildingIcon(UnitIDEnum id)
    {
        return id.ToString();
    }
    #endregion

    #region NGUI操作 禁开关点击事件
    /// <summary>
    /// Write-only switch. It sets both mouse and touch input, and does nothing when no UICamera
    /// event handler exists.
    /// </summary>
    public static bool userInteractionEnabled
    {
        set
        {
            if (UICamera.eventHandler)
            {
                UICamera.eventHandler.useMouse = value;
                UICamera.eventHandler.useTouch = value;
            }
        }
    }
    #endregion

    #region EasyTouch
    /// <summary>
    /// Adds the camera only once. nGUILayers is overwritten with this camera's culling mask on
    /// every call, so the last camera passed decides the layers.
    /// </summary>
    public static void AddUICamera(this EasyTouch et, Camera cam)
    {
        if (et)
        {
            et.enabledNGuiMode = true;

            if (!et.nGUICameras.Contains(cam))
            {
                et.nGUICameras.Add(cam);
            }

            et.nGUILayers = cam.cullingMask;
        }
    }
    #endregion

    #region NGUI 屏幕布局拼凑
    public static void ClearGrid(UIGrid grid)
    {
        if (grid == null) return;

        List<Transform> childs = grid.GetChildList();

        int max = childs.Count;

        for (int i = 0; i < max; i++)
        {
            Transform child = childs[i];

            if (child && child.gameObject)
            {
                // Destroy takes effect only at the end of the frame, so deactivating first hides
                // the child at once.
                child.gameObject.SetActive(false);
                GameObject.Destroy(child.gameObject);
            }
        }

        // Repositions the grid after its children are queued for destruction.
        grid.Reposition();
    }


    #region UI坐标计算
    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static Transform uiRoot { get { return Root.transform; } }

    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static UIRoot Root { get { return NGUITools.FindInParents<UIRoot>(UICamera.mainCamera.gameObject); } }

    public static int resolutionWidth { get { return UICamera.mainCamera.pixelWidth; } }

    public static int resolutionHeight { get { return UICamera.mainCamera.pixelHeight; } }

    /// <summary>
    /// Converts pixels to UI units. For example, activeHeight 640 on a 1280-pixel-tall camera gives
    /// 0.5. Without a root the ratio is 1.
    /// </summary>
    public static float ResolutionRatio
    {
        get
        {
            UIRoot NGUIRoot = Root;

            if (NGUIRoot)
            {
                // The float cast avoids integer division, which would truncate 640/1280 to 0.
                return ((float)(NGUIRoot.activeHeight)) / resolutionHeight;
            }

            return 1;
        }
    }

    public static float GetResolutionRatio(UIRoot rt)
    {
        if (rt)
        {
            return ((float)(rt.activeHeight)) / resolutionHeight;
        }

        return 1;
    }

    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static float Left { get { return -resolutionWidth * ResolutionRatio * 0.5f; } }

    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static float Right { get { return resolutionWidth * ResolutionRatio * 0.5f; } }

    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static float Top
    {
        get
        {
            UIRoot NGUIRoot = Root;

            if (NGUIRoot)
            {
                return NGUIRoot.activeHeight * 0.5f;
            }

            return 0;
        }
    }

    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static float Bottom
    {
        get
        {
            UIRoot NGUIRoot = Root;

            if (NGUIRoot)
            {
                return -NGUIRoot.activeHeight * 0.5f;
            }

            return 0;
        }
    }

    /// <summary>
    /// NOTICE : 只允许在UI_Singleton使用 !!!
    /// </summary>
    public static Vector3 Center { get { return new Vector3((Left + Right) * 0.5f, (Top + Bottom) * 0.5f, 0); } }

    /// <summary>
    /// Same edge maths for a given root. These return 0 when the root is missing, whereas Left and
    /// Right fall back to a ratio of 1.
    /// </summary>
    public static float GetLeft(UIRoot rt)
    {
        if (rt)
        {
            return -resolutionWidth * GetResolutionRatio(rt) * 0.5f;
        }

        return 0;
    }

    public static float GetRight(UIRoot rt)
    {
        if (rt)
        {
            return resolutionWidth * GetResolutionRatio(rt) * 0.5f;
        }

        return 0;
    }

    public static float GetBottom(UIRoot rt)
    {
        if (rt)
        {
            return -rt.activeHeight * 0.5f;
        }

        return 0;
    }

    public static float GetTop(UIRoot rt)
    {
        if (rt)
        {
            return rt.activeHeight * 0.5f;
        }

        return 0;
    }
    #endregion

    #region 移动端 匹配分辨率缩放
    public static bool IsPhoneScreen
    {
        get
        {
            RuntimePlatform rp = Application.platform;
            // Screen.dpi is 0 when the platform cannot report it. In that case 160 is assumed on
            // Android and iPhone, and 96 elsewhere.
            float dpi = Screen.dpi;

            if (dpi == 0)
                dpi = (rp == RuntimePlatform.Android || rp == RuntimePlatform.IPhonePlayer) ? 160.0f : 96.0f;

            float fDpi = UtilMath.Pythagorean(Screen.width, Screen.height) / dpi;
            UniLog.LogWarningFormat("--------------IsPhoneScreen-------w:{0}, h:{1}, d:{2}, i:{3}", Screen.width, Screen.height, dpi, fDpi);

            // The screen counts as a phone when UtilMath.Pythagorean of the pixel width and
            // height, divided by dpi, is below 7.
            bool isPhone = fDpi < 7;
            return isPhone;
        }
    }

    public static void ZoomByAspectRatio(Transform tUI)
    {
        bool isSmall = false;

        float ratio = ((float)Screen.width) / ((float)Screen.height);

        // Aspect ratios below 1.5 count as small, for example 4:3 ≈ 1.33. At 1.5 (3:2) and wider,
        // nothing changes.
        if (ratio < 1.5f)
        {
            isSmall = true;
        }

        if (isSmall)
        {
            tUI.localScale *= 0.75f;
            // Expects a child at path "modalBg". Its net scale becomes 0.75 × 1.35 ≈ 1.01 of
            // before, so the backdrop keeps roughly its size while the rest shrinks.
            tUI.FindChild("modalBg").localScale *= 1.35f;
        }
    }
    #endregion
    #endregion

    #region 创建节点
    /// <summary>
    /// Overloads without a parent attach to uiRoot. String paths load through AssetsMgr.Load.
    /// Objects are cast with "as", so anything that is not a GameObject becomes null.
    /// </summary>
    public static T AddChild<T>(string prefabPath, bool bUsePool = false) where T : Component
    {
        return AddChild<T>(uiRoot.gameObject, prefabPath, bUsePool);
    }

    public static T AddChild<T>(Transform parent, string prefabPath, bool bUsePool = false) where T : Component
    {
        return AddChild<T>(parent.gameObject, prefabPath, bUsePool);
    }

    public static T AddChild<T>(GameObject parent, string prefabPath, bool bUsePool = false) where T : Component
    {
        return AddChild<T>(parent, AssetsMgr.Load(prefabPath) as GameObject, bUsePool);
    }

    public static T AddChild<T>(Object prefab, bool bUsePool = false) where T : Component
    {
        return AddChild<T>(uiRoot.gameObject, prefab as GameObject, bUsePool);
    }

    public static T AddChild<T>(Transform parent, Object prefab, bool bUsePool = false) where T : Component
    {
        return AddChild<T>(parent.gameObject, prefab as GameObject, bUsePool);
    }

    public static T AddChild<T>(GameObject parent, Object prefab, bool bUsePool = false) where T : Component
    {
        return AddChild<T>(parent, prefab as GameObject, bUsePool);
    }

    public static T AddChild<T>(GameObject parent, GameObject prefab, bool bUsePool = false) where T : Component
    {
        GameObject go = AddChild(parent, prefab, bUsePool);

        if (go == null) return null;

        // Reads T from the instance's root object only, and returns null when instancing produced
        // nothing.
        return go.GetComponent<T>();
    }

    public static GameObject AddChild(Transform parent, string prefabPath, bool bUsePool = false)
    {
        return AddChild(parent.gameObject, prefabPath, bUsePool);
    }

    public static GameObject AddChild(GameObject parent, string prefabPath, bool bUsePool = false)
    {
        return AddChild(parent, AssetsMgr.Load(prefabPath) as GameObject, bUsePool);
    }

    public static GameObject AddChild(Transform parent, Object prefab, bool bUsePool = false)
    {
        return AddChild(parent.gameObject, prefab as GameObject, bUsePool);
    }

    public static GameObject AddChild(GameObject parent, Object prefab, bool bUsePool = false)
    {
        return AddChild(parent, prefab as GameObject, bUsePool);
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab, bool bUsePool = false)
    {
        if (!bUsePool)
            return NGUITools.AddChild(parent, prefab);

        // The pooled instance is reparented and given zero position, identity rotation, unit scale
        // and the parent's layer. With a null parent it is returned unparented.
        GameObject go = PoolUtil.InstantiateWithPool(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;

            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }

        return go;
    }
    #endregion

    #region 界面上显示直接显示一個按鈕
    private static void CheckButton()
    {
        if (mButton == null)
        {
            // Reuses a scene object already named Btn_Test4DZG before loading the prefab, then
            // gives the loaded one that name so later lookups find it.
            mButton = UtilGO.FindComponent<UIButton>("Btn_Test4DZG");

            if (mButton == null)
            {
                mButton = UtilGO.Load<UIButton>("UI/TestUI/Btn_Test");

				if (mButton == null)
				{
					UniLog.LogError("Prefab NOT FOUND : UI/TestUI/Btn_Test !!!");
					// On load failure mButton stays null, so the next Regist tries again.
					return;
				}
            }

            if (mButton)
            {
                mButton.gameObject.name = "Btn_Test4DZG";
                mLabel = mButton.GetComponentInChildren<UILabel>();
            }
        }
    }

    public static void Regist(string title, MonoBehaviour target, string methodName)
    {
        CheckButton();

        if (mLabel)
        {
            mLabel.text = title;
        }

        if (mButton)
        {
            // Clearing first leaves one handler at a time: each Regist replaces the previous
            // target and method.
            mButton.onClick.Clear();
            EventDelegate.Add(mButton.onClick, new EventDelegate(target, methodName));
        }
    }
    #endregion

    public static void AddChildButton(string title, MonoBehaviour target, string methodName, Vector2 offset)
    {
        // Counts every button whose name contains Btn_Test4DZG, including the Regist button and
        // earlier numbered ones, to name and stack the new button.
        UIButton[] buttons = GameObject.FindObjectsOfType<UIButton>();

        int i = 0;

        for (int j = 0, jMax = buttons.Length; j < jMax; j++)
        {
            if (buttons[j].gameObject.name.Contains("Btn_Test4DZG"))
            {
                ++i;
            }
        }

        // This local hides the static cached mButton, so the Regist button is not touched.
        UIButton mButton = UtilGO.Load<UIButton>("UI/TestUI/Btn_Test");

        if (mButton == null)
        {
            UniLog.LogError("Prefab NOT FOUND : UI/TestUI/Btn_Test !!!");
            return;
        }

        if (mButton)
        {
            mButton.gameObject.name = "Btn_Test4DZG_" + (i + 1);

            // Parents the button under the UI_Battle singleton, so a battle UI is required.
            mButton.transform.parent = UI_Singleton<UI_Battle>.Instance.transform;
            mButton.transform.localScale = Vector3.one;

            UIAnchor anchor = mButton.GetComponent<UIAnchor>();

            if (anchor)
            {
                Vector2 relativeOffset = anchor.relativeOffset;
                relativeOffset.x = offset.x;
                // Each existing debug button pushes this one down by 0.06. With two already
                // present, it is named _3 and y drops by 0.12 plus offset.y.
                relativeOffset.y = relativeOffset.y - (0.06f * i + offset.y);

                anchor.relativeOffset = relativeOffset;
            }

            EventDelegate.Add(mButton.onClick, new EventDelegate(target, methodName));

            UILabel mLabel = mButton.GetComponentInChildren<UILabel>();

            if (mLabel)
            {
                mLabel.text = title;
            }
        }
    }

    public static void InitAllUILabelFont()
    {
        UILabel.SetAllUILabelFont("UI/Font/LucidaSans");
        // When the charset config is missing or has no NGUISTR, only the font assignment above
        // takes effect.
        nguicharset charset = ZenneRex.DataManager.ResourceDataReader.ReadJson<nguicharset>("Config/NGUICharSet", System.Text.Encoding.UTF8);
        if (charset != null && charset.NGUISTR != null)
        {
            NGUIText.dynamicFont = UILabel.uniformFont;
            NGUIText.Prepare(charset.NGUISTR);
        }
    }
}
