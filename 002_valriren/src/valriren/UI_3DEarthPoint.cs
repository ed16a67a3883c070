/*
 * A clickable point on the 3D earth whose look follows the camera zoom. Each frame, Update reads
 * the field of view from UI_3DEarthTouch and, by point type, fades, rescales or swaps the large
 * and small markers. It then moves the large marker between the show and hide layers based on its
 * distance to the camera. ReSet records the current scales as the baselines Update works from, so
 * UI_3DEarthLevel calls it after setting a point's scale. A selection is passed to
 * UI_3DEarthLevel.PointClick with the point's type and id.
 */
using valriren;
using valriren.UI;
using UnityEngine;

namespace valriren
{
public class UI_3DEarthPoint : UI_BasePoint
{
    [Header("-------------------策划可编辑区域(必填)-------------------")]
    public int pointID;//坐标点id

    [Header("-------------------策划可编辑区域(选填)-------------------")]
    public int areaID;//如果pointID是关卡，那么areaID表示这个是哪个大关卡的id
    public Vector3 CameraFixRotation;

    [Header("----------------------不可修改区域-----------------------")]
    public EarthPointType pointType;//坐标点类型
    public GameObject spotsPath; //spots节点

    public Transform largeTrans;//用来展示大图的位置
    /// <summary>
    /// Baselines recorded by ReSet; Update scales and restores the markers relative to these, and
    /// they stay zero until ReSet runs.
    /// </summary>
    private Vector3 largeTransScale;
    public Transform smallTrans;//用来展示小图的位置
    private Vector3 smallTransScale;

    /// <summary>
    /// Last layer applied to largeTrans, so the layer switch and its side effects run only when
    /// visibility changes.
    /// </summary>
    int layer;

    public tk2dSprite largeTk;
    public tk2dSprite smallTk;

    public BoxCollider largeBox;
    public BoxCollider smallBox;

    public TextMesh meshName;
    public TextMesh meshLevel;
    public TextMesh meshLevelLarge;

    public Vector3 point_worldPosition;
	/// <summary>
	/// Largest fade: at full zoom-out a level point's sprite is drawn at 1 - 0.5 = 0.5 alpha.
	/// </summary>
	const float translateRate= 0.5f;
    #region MonoBehaviour

    void Start()
    {
        //TextMesh中的材质是共享的，
        //如果直接修改renderQueue，游戏中所有引用到这个材质的渲染队列均做了修改
        //所以这里用动态的材质，避免被影响
        if (meshName != null)
        {
            // 3002 puts the text just after Unity's Transparent queue, which is 3000.
            meshName.GetComponent<MeshRenderer>().material.renderQueue = 3002;
        }
        if (meshLevel != null)
        {
            meshLevel.GetComponent<MeshRenderer>().material.renderQueue = 3002;
        }
    }

	/// <summary>
	/// Last alpha written, so largeTk.color is only reassigned when the zoom changes.
	/// </summary>
	float lashAlpha=0f;
    void Update()
    {
        switch (pointType)
        {
            case EarthPointType.MainLevel:
            case EarthPointType.BranchLevel:
            case EarthPointType.SmallLevel:
            case EarthPointType.Daily:
                // Level and daily markers can be clicked only at the closest zoom (m_cameraMin);
                // at any other zoom the collider size is zero.
                if (UI_3DEarthTouch.Instance.m_camera.fieldOfView == UI_3DEarthTouch.Instance.m_cameraMin)
                {
                    if (largeBox != null)
                        largeBox.size = Vector3.one;
                }
                else
                {
                    if (largeBox != null)
                        largeBox.size = Vector3.zero;
                }
				// alpha rises linearly from 0 at m_cameraMin to 0.5 at m_cameraMax; e.g. with min
				// 20, max 60 and a field of view of 40, alpha is 0.5 × 20 / 40 = 0.25, and the
				// sprite is drawn at 0.75.
				float alpha= translateRate* (UI_3DEarthTouch.Instance.m_camera.fieldOfView - UI_3DEarthTouch.Instance.m_cameraMin) / (UI_3DEarthTouch.Instance.m_cameraMax - UI_3DEarthTouch.Instance.m_cameraMin);
				if (lashAlpha != alpha) {
					lashAlpha = alpha;
					largeTk.color = new Color (1, 1, 1, 1 - alpha);
				}
                break;
            case EarthPointType.MainLevelLarge:
                if (largeTrans != null)
                {
					float minRangeScale=0.22f;
					// Scale goes from 0.22 at m_cameraMin to the recorded baseline at m_cameraMax;
					// e.g. a 0.3 baseline at the midpoint gives 0.22 + 0.08 × 0.5 = 0.26.
					float changeScale=minRangeScale+(largeTransScale.x-minRangeScale) * (UI_3DEarthTouch.Instance.m_camera.fieldOfView - UI_3DEarthTouch.Instance.m_cameraMin) / (UI_3DEarthTouch.Instance.m_cameraMax - UI_3DEarthTouch.Instance.m_cameraMin);
					largeTrans.localScale = new Vector3(changeScale,changeScale,1f);
                }
                break;
            case EarthPointType.Homeland:
            case EarthPointType.PVP:
                if (largeTrans != null)
                {
					// Same interpolation, with a 0.12 floor for homeland and PVP markers.
					float minRangeScale=0.12f;
					float changeScale=minRangeScale+(largeTransScale.x-minRangeScale) * (UI_3DEarthTouch.Instance.m_camera.fieldOfView - UI_3DEarthTouch.Instance.m_cameraMin) / (UI_3DEarthTouch.Instance.m_cameraMax - UI_3DEarthTouch.Instance.m_cameraMin);
					largeTrans.localScale = new Vector3(changeScale,changeScale,1f);
                }
                break;
            case EarthPointType.Area:
                // Area markers show at their baseline only when fully zoomed out and are hidden at
                // every other zoom.
                if (UI_3DEarthTouch.Instance.m_camera.fieldOfView != UI_3DEarthTouch.Instance.m_cameraMax)
                {
                    if (largeTrans != null)
                    {
                        largeTrans.localScale = Vector3.zero;
                    }
                }
                else
                {
                    if (largeTrans != null)
                    {
                        largeTrans.localScale = largeTransScale;
                    }
                }
                break;
            case EarthPointType.Invasion:
                // The threshold is m_cameraMin plus half of m_cameraMax: at or below it the small
                // marker shows, and above it the large one; e.g. min 20 and max 60 give 50.
                if (UI_3DEarthTouch.Instance.m_camera.fieldOfView <= UI_3DEarthTouch.Instance.m_cameraMin + UI_3DEarthTouch.Instance.m_cameraMax * 0.5f)
                {
                    if (largeTrans != null)
                    {
                        largeTrans.localScale = Vector3.zero;
                    }
                    if (smallTrans != null)
                    {
                        smallTrans.localScale = smallTransScale;
                    }
                }
                else
                {
                    if (largeTrans != null)
                    {
                        largeTrans.localScale = largeTransScale;
                    }
                    if (smallTrans != null)
                    {
                        smallTrans.localScale = Vector3.zero;
                    }
                }
                break;
        }
        // b is the squared distance to the camera, so ShowPointDistance is compared as a squared
        // length.
        Vector3 v = largeTrans.position - UI_3DEarthTouch.Instance.m_camera.transform.position;
        float b = v.x * v.x + v.y * v.y + v.z * v.z;
        if (b < UI_3DEarthTouch.Instance.ShowPointDistance)
        {
            if (layer != UI_3DEarthTouch.Instance.ShowLayer)
            {
                layer = UI_3DEarthTouch.Instance.ShowLayer;
                largeTrans.gameObject.layer = UI_3DEarthTouch.Instance.ShowLayer;
                if (meshLevelLarge != null)
                {
                    meshLevelLarge.gameObject.layer = UI_3DEarthTouch.Instance.ShowLayer;
                }
                if (spotsPath != null)
                {
                    spotsPath.transform.localScale = Vector3.one;
                }
            }
        }
        else
        {
            // On hiding, the spot path is collapsed, and if the animation manager's open UI is
            // rooted on this marker, that UI is closed too.
            if (layer != UI_3DEarthTouch.Instance.HidLayer)
            {
                layer = UI_3DEarthTouch.Instance.HidLayer;
                largeTrans.gameObject.layer = UI_3DEarthTouch.Instance.HidLayer;
                if (meshLevelLarge != null)
                {
                    meshLevelLarge.gameObject.layer = UI_3DEarthTouch.Instance.HidLayer;
                }
                if (spotsPath != null)
                {
                    spotsPath.transform.localScale = Vector3.zero;
                }
                if (UI_3DEarthUIAnimationManager.Instance != null && UI_3DEarthUIAnimationManager.Instance.Root == largeTrans.gameObject)
                {
                    UI_3DEarthTouch.Instance.HideUI();
                }
            }
        }
        // Public copy of the large marker's world position, refreshed every frame.
        point_worldPosition = largeTrans.position;
    }


    #region OverrideMethod

    void OnDestroy()
    {
    }

    /// <summary>
    /// Runs the base selection handling first, then passes the click to UI_3DEarthLevel, which
    /// ignores it unless the camera rests at one of its zoom stops.
    /// </summary>
    public override void OnSelected()
    {
        base.OnSelected();

        UI_3DEarthLevel.Instance.PointClick(pointType, pointID);
    }

    /// <summary>
    /// Records the current scales and layer as baselines and hides the small marker; callers set
    /// the scales first, because whatever is present now becomes what Update restores.
    /// </summary>
    public void ReSet()
    {
        if (largeTrans != null)
        {
            largeTransScale = largeTrans.localScale;
            layer = largeTrans.gameObject.layer;
        }
        if (smallTrans != null)
        {
            smallTransScale = smallTrans.localScale;
            smallTrans.localScale = Vector3.zero;
        }
    }

    #endregion

    #endregion
}
}
