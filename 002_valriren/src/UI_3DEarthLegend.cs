/*
 * Shows a map legend panel with localized entries that slides between on-screen and a tucked-away
 * corner position. Its visibility is remembered in PlayerPrefs as 0 for hidden and 1 for shown.
 */
using UnityEngine;

public class UI_3DEarthLegend : MonoBehaviour
{
    private const string LEGEND_SAVE = "legend_save";
    public static UI_3DEarthLegend Instance;
    private readonly Vector3 HIDEVECTOR = new Vector3(-228, -245, 0);
    public GameObject Object_Main;
    public Transform Trans_Arrow;
    public UILabel Label_Title;
    public UILabel Label_Legend1;
    public UILabel Label_Legend2;
    public UILabel Label_Legend3;
    public UILabel Label_Legend4;
    public UILabel Label_Legend5;
    public UILabel Label_Legend6;
    private void Awake()
    {
        Instance = this;
        // Only a saved 0 starts the panel hidden; a missing key or any other value leaves it where
        // the scene placed it.
        if (PlayerPrefs.HasKey(LEGEND_SAVE) && PlayerPrefs.GetInt(LEGEND_SAVE) == 0)
        {
            Object_Main.transform.localPosition = HIDEVECTOR;
        }

        Label_Title.text = valriren.UtilLocalization.GetDisplayName("MapLegend");
        Label_Legend1.text = valriren.UtilLocalization.GetDisplayName("CompletedLevel");
        Label_Legend2.text = valriren.UtilLocalization.GetDisplayName("UnCompletedLevel");
        Label_Legend3.text = valriren.UtilLocalization.GetDisplayName("UnControlStronghold");
        Label_Legend4.text = valriren.UtilLocalization.GetDisplayName("ControlStronghold");
        Label_Legend5.text = valriren.UtilLocalization.GetDisplayName("UnLockLevel");
        Label_Legend6.text = valriren.UtilLocalization.GetDisplayName("InwadingPlayer");
    }

    void Start()
    {

    }

    void Update()
    {

    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void Click()
    {
        // Only an exact on-screen position counts as shown; any other position, including one in
        // the middle of a tween, slides the panel back to zero. The saved state changes when the
        // 0.5-second tween starts, before it finishes.
        if (Object_Main.transform.localPosition == Vector3.zero)
        {
            iTween.MoveTo(Object_Main, iTween.Hash("position", HIDEVECTOR, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutBack));
            PlayerPrefs.SetInt(LEGEND_SAVE, 0);
        }
        else
        {
            iTween.MoveTo(Object_Main, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutBack));
            PlayerPrefs.SetInt(LEGEND_SAVE, 1);
        }
    }
}
