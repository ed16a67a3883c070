/*
 * Renders two extra passes into one shared render texture every frame and blends that texture over
 * the main camera's image. On enable it sizes the texture from the main tk2d camera, creates two
 * disabled cameras from the same prefab (one culling layer 15, one culling layer 19) and builds a
 * blend material that carries a team texture. OnPreRender draws layer 15 after clearing the
 * texture to transparent, then draws layer 19 over it without clearing. OnRenderImage then blits
 * the frame through the blend material with that texture bound. OnDisable destroys what OnEnable
 * created, so each enable starts from fresh objects.
 */
using UnityEngine;
using valriren;


/*
 * occlusion culling render effect class file
 */

/// <summary>
/// Occlusion effect.
/// </summary>
public class OcclusionEffect : MonoBehaviour {

    /// <summary>
    /// 遮罩效果
    /// </summary>
    private Camera m_CameraOcclusion                                                = null;
    private tk2dCamera m_tk2dCameraOcclusion                                        = null;

    /// <summary>
    /// 外轮廓效果
    /// </summary>
    private Camera m_CameraOutlineUnit                                              = null;
    private tk2dCamera m_tk2dCameraOutlineUnit                                      = null;

    private Camera m_mainCamera                                                     = null;
    private tk2dCamera m_tk2dMainCamera                                             = null;

    /// <summary>
    /// 遮罩效果
    /// 外轮廓效果
    /// 使用相同的渲染纹理，避免切换开销
    /// </summary>
    private RenderTexture m_depthTexture                                            = null;
    
    /// <summary>
    /// These public shader fields are overwritten by Shader.Find in OnEnable, so values set in the
    /// Inspector do not survive enabling.
    /// </summary>
    public Shader m_depthShader                                                     = null;
    public Shader m_outLineShader                                                   = null;
    public Shader m_OcclusionBlend                                                  = null;
    private Material m_blendMaterial                                                = null;

    private Texture2D m_teamGroupTex                                                = null;


    /// <summary>
    /// Layer bitmasks: bit 15 selects what the occlusion pass draws, and bit 19 selects what the
    /// outline pass draws.
    /// </summary>
    private int occlusionCullingMask    = 0X1 << 15;
    private int unitCullingMask         = 0X1 << 19;


    public OcclusionEffect()
    {

    }

    private void OnEnable()
    {
        /// set up camera for generating specific shader texture
        m_mainCamera = Camera.main;

        // get tk2d component
        m_tk2dMainCamera = m_mainCamera.GetComponent<tk2dCamera>();
        Vector2 mainCameraSize = Vector2.zero;

        // mainCameraSize is filled only inside this branch, from the tk2d native screen extents.
        if (m_tk2dMainCamera)
        {
            mainCameraSize = m_tk2dMainCamera.NativeScreenExtents.size;

            // 太瘦的屏幕处理
            float width     = m_mainCamera.pixelWidth;
            float height    = m_mainCamera.pixelHeight;

            float screenaspect = (float)width / (float)height;
            float nativeaspect = (float)mainCameraSize.x / (float)mainCameraSize.y;
            // When the screen is wider than the native layout, the width is stretched to the
            // screen's aspect and the native height is kept. For example, native 1136x640 on a
            // 2436x1125 screen gives 2436*640/1125 ≈ 1385.8, which the int cast below truncates to
            // 1385.
            if(screenaspect > nativeaspect)
            {
                mainCameraSize.x =  width * mainCameraSize.y / height;
            }
        }

        // set up occlusion camera
        m_tk2dCameraOcclusion = UtilGO.Load<tk2dCamera>(valriren.SiegeConfig.UIPrefab_TacticsCamera);
        GameObject cameraOuclGo = m_tk2dCameraOcclusion.gameObject;
        cameraOuclGo.name = "OcclusionCamera";
        cameraOuclGo.transform.parent = this.transform;
        cameraOuclGo.transform.localPosition = Vector3.zero;
        m_CameraOcclusion = cameraOuclGo.GetComponent<Camera>();
        // The camera is disabled so Unity never renders it on its own; it draws only through the
        // explicit RenderWithShader call in OnPreRender.
        m_CameraOcclusion.enabled = false;

        m_depthShader = Shader.Find("ZenneRex/Shader_Occlusion");

        RenderTextureFormat renderTextureFormat = getRenderTextureFormat();

        UniLog.LogWarning("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ support render tex:" + renderTextureFormat.ToString());
        // The texture has no depth buffer (0 bits). Both passes write into this one ARGB32
        // texture, which uses point filtering and has no mips or anti-aliasing.
        m_depthTexture                      = new RenderTexture((int)mainCameraSize.x, (int)mainCameraSize.y, 0, renderTextureFormat);
        m_depthTexture.filterMode           = FilterMode.Point;    
        m_depthTexture.useMipMap            = false;
        m_depthTexture.antiAliasing         = 1;
        m_depthTexture.generateMips         = false;
        m_depthTexture.anisoLevel           = 1;

        // set up outline camera
        m_tk2dCameraOutlineUnit = UtilGO.Load<tk2dCamera>(valriren.SiegeConfig.UIPrefab_TacticsCamera);
        GameObject cameraOutLineGo = m_tk2dCameraOutlineUnit.gameObject;
        cameraOutLineGo.name = "OutLineCamera";
        cameraOutLineGo.transform.parent = this.transform;
        cameraOutLineGo.transform.localPosition = Vector3.zero;
        m_CameraOutlineUnit = cameraOutLineGo.GetComponent<Camera>();
        m_CameraOutlineUnit.enabled = false;

        m_outLineShader = Shader.Find("ZenneRex/Shader_OutLine");

        // set up cameras propertypes
        m_CameraOcclusion.backgroundColor   = new Color(0f, 0f, 0f, 0f);   //背景透明度为0,即完全透明
        m_CameraOcclusion.clearFlags        = CameraClearFlags.Color;

        m_CameraOutlineUnit.backgroundColor = new Color(0f, 0f, 0f, 0f);   //背景透明度为0,即完全透明
        m_CameraOutlineUnit.clearFlags      = CameraClearFlags.Color;

        m_CameraOcclusion.cullingMask   = occlusionCullingMask;
        m_CameraOutlineUnit.cullingMask = unitCullingMask;

        // load blend material
        m_OcclusionBlend = Shader.Find("ZenneRex/Shader_OcclusionBlend");
        if(null == m_OcclusionBlend)
        {
            UniLog.LogError("occlusion blend shader is null");
        }
        m_blendMaterial = new Material(m_OcclusionBlend);

        // The team texture is bound once here; only _OcclusionTex is set again each frame, in
        // OnRenderImage.
        m_teamGroupTex = UtilPlayer.getTeamTex();

        m_blendMaterial.SetTexture("_TeamTex", m_teamGroupTex);


        if ((!m_depthShader)    // 判断用到的3个shaders加载是否正常
            ||  (!m_outLineShader) 
            || (!m_OcclusionBlend))
        {
            UniLog.LogError("one of three shaders has null");
        }
        else
        {
            UniLog.LogWarning("all of shader is OK");
        }
    }


    private RenderTextureFormat getRenderTextureFormat()
    {
        return RenderTextureFormat.ARGB32;
    }

    public void init()
    {
    }

    /// <summary>
    /// Releases the texture's GPU memory before destroying the object; OnEnable rebuilds all of
    /// these on the next enable.
    /// </summary>
    private void OnDisable()
    {
        if (m_tk2dCameraOcclusion) Destroy(m_tk2dCameraOcclusion.gameObject);
        if (m_tk2dCameraOutlineUnit) Destroy(m_tk2dCameraOutlineUnit.gameObject);
        if (m_depthTexture) { m_depthTexture.Release(); Destroy(m_depthTexture); }
        if (m_blendMaterial) Destroy(m_blendMaterial);
    }

    // Use this for initialization
    private void Start()
    {       
    }

    // Update is called once per frame
    private void Update()
    {   
    }

    /// <summary>
    /// Raises the pre render event.
    /// 这个方法适用于跟随镜头拉近拉远的大小
    /// </summary>
    private void OnPreRender()
    {
        //遮罩效果
        m_CameraOcclusion.targetTexture     = m_depthTexture;   
        m_CameraOcclusion.clearFlags        = CameraClearFlags.Color;
        m_CameraOcclusion.backgroundColor   = new Color(0f, 0f, 0f, 0f);   //背景透明度为0,即完全透明

        m_CameraOcclusion.cullingMask       = occlusionCullingMask;
        // Copying the main camera's zoom each frame keeps both passes aligned with the main view
        // as it zooms in and out.
        m_tk2dCameraOcclusion.ZoomFactor    = m_tk2dMainCamera.ZoomFactor;
        // This is replacement rendering keyed on the RenderType tag. Objects whose shader lacks
        // that tag, or whose tag value has no matching subshader in the replacement shader, are
        // not drawn.
        m_CameraOcclusion.RenderWithShader(m_depthShader, "RenderType");   //遮罩被渲染完毕


        ///外轮廓效果
        m_CameraOutlineUnit.targetTexture   = m_depthTexture;
        // Not clearing lets the outline pass draw over the occlusion result already in the shared
        // texture. This pass must run second, because the occlusion pass clears the texture to
        // transparent black.
        m_CameraOutlineUnit.clearFlags      = CameraClearFlags.Nothing;
        m_tk2dCameraOutlineUnit.ZoomFactor  = m_tk2dMainCamera.ZoomFactor;
        m_CameraOutlineUnit.RenderWithShader(m_outLineShader, "RenderType");  // 轮廓被渲染完毕

     
    }

    /// <summary>
    /// Raises the render image event.
    /// </summary>
    /// <param name="source">Source.</param>
    /// <param name="destination">Destination.</param>
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // OnPreRender runs before the camera renders and this runs after it, so the texture holds
        // both passes of the current frame when it is bound.
        m_blendMaterial.SetTexture("_OcclusionTex", m_depthTexture);

        Graphics.Blit(source, destination, m_blendMaterial);
    }
}
