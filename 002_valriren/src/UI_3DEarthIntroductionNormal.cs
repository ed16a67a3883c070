/*
 * Shows one information panel for a location on a 3D earth map and sends button presses back to
 * the caller as integer ids. Each public Set…Information method first calls FormatLayout, which
 * hides every section and then shows and positions only the sections for one Layout value. The
 * setter then fills the labels, stores the callbacks, and writes the id as a string into the
 * button parameters. Click and Change parse that string back and pass it to the stored delegates.
 * A single live panel is reachable through the static Instance, which Awake sets and OnDestroy
 * clears.
 */
using UnityEngine;
using System;

public class UI_3DEarthIntroductionNormal : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened panel; it is set back to null when that panel is destroyed.
    /// </summary>
    public static UI_3DEarthIntroductionNormal Instance;
    public UISprite Layout_Background;
    public UISprite Layout_Background_tex;
    public UISprite[] Stars = new UISprite[3];
    public Transform Layout_Title;
    public Transform Layout_Level;
    public Transform Layout_Indtroduct;
    public Transform Layout_Stars;
    public Transform Layout_Button;
    public Transform Layout_Resource;
    public Transform Layout_LineTop;
    public Transform Layout_Summary;
    public Transform Layout_Daily;
    public Transform Layout_Change;
    public Transform Layout_Review;
    public Transform Layout_Rewards;
    public UILabel Title;
    public UILabel Level;
    public UILabel Introduction;
    public UI_ButtonClick Button;
    public UI_ButtonClick ChangeButton;
    public UI_ButtonClick ReviewButton;
    public UILabel OccupiedPoints_Name;
    public UILabel OccupiedPoints;
    public UILabel EnemeyPoints_Name;
    public UILabel EnemeyPoints;
    public UILabel MonsterPoints_Name;
    public UILabel MonsterPoints;
    public UILabel Resource_Name;
    /// <summary>
    /// Five slots for icon-and-text resource rows, filled from flat name/value string pairs by the
    /// area setters.
    /// </summary>
    public UI_3DEarthIntrodcutionRes[] Res = new UI_3DEarthIntrodcutionRes[5];
    public UILabel DailyDetais;

    public UILabel Label_Enter;
    public UILabel Label_Change;
    public UILabel Label_Review;
    public UILabel Label_Rewards_Title;
    public UILabel Label_Rewards_Name;
    public UILabel Label_Rewards_Details1;
    public UILabel Label_Rewards_Details2;
    public UILabel Label_Rewards_Details3;
    public UILabel Label_Rewards_Num;
    public UILabel Label_Description;
    public UISprite Sprite_Rewards_Icon;
    public UISprite Sprite_Rewards_Bg1;
    public UISprite Sprite_Rewards_Bg2;

    /// <summary>
    /// Receives the id parsed in Click; each setter except SetResourceInformation replaces it, so
    /// only the last configured callback fires.
    /// </summary>
    public Action<int> clickAction;
    public Action<int> changeAction;

    public enum Layout
    {
        OccupiedArea,
        OccupiedAreaWithReward,
        UnoccupiedArea,
        Normal,
        Small,
        Resource,
        Daily,
        Player
    }
    private void Awake()
    {
        Instance = this;
        // Sets the default Enter-button caption; FormatLayout restores this same text on every
        // setter call, undoing the change that SetUnoccupiedInformation makes.
        Label_Enter.text = valriren.UtilLocalization.GetDisplayName("Battle");
        Label_Change.text = valriren.UtilLocalization.GetDisplayName("Change");
        Label_Review.text = valriren.UtilLocalization.GetDisplayName("Enter");
        OccupiedPoints_Name.text = valriren.UtilLocalization.GetDisplayName("Occupation");
        EnemeyPoints_Name.text = valriren.UtilLocalization.GetDisplayName("Rebel");
        MonsterPoints_Name.text = valriren.UtilLocalization.GetDisplayName("Invasion");
        Resource_Name.text = valriren.UtilLocalization.GetDisplayName("Revenue");
        Label_Rewards_Title.text = valriren.UtilLocalization.GetDisplayName("Gain");
    }

    void Start()
    {

    }

    void Update()
    {
        // Pins the panel to its parent's origin every frame, so any outside move is undone one
        // frame later.
        if (transform.localPosition != Vector3.zero)
        {
            transform.localPosition = Vector3.zero;
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    #region public
    public void SetNormalInformation(int id, string title, string lv, string introdction, int stars, Action<int> clickDelegate, bool enable = true)
    {
        // Must run before the fields are filled: it resets the section scales and positions that
        // the lines below and the enable branch depend on.
        FormatLayout(Layout.Normal);
        clickAction = clickDelegate;
        // The id travels as text and Click parses it back with int.Parse, so it has to stay a
        // plain decimal integer.
        Button.Parameter = id.ToString();
        ReviewButton.Parameter = id.ToString();
        Title.text = title;
        Level.text = lv;
        Introduction.text = introdction;
        SetStars(stars);
        // Hides the button and moves the introduction 20 units down, for example from y 73.4 to
        // 53.4. FormatLayout resets that position on every call, so repeated calls don't add up
        // the offset.
        if (!enable)
        {
            Button.transform.localScale = Vector3.zero;
            Layout_Indtroduct.localPosition -= new Vector3(0, 20, 0);
        }
    }

    /// <summary>
    /// Has no FormatLayout call of its own, so call it after a setter; otherwise the next
    /// FormatLayout puts the background heights back to 215.
    /// </summary>
    public void SetRewardsInformation(string name,string icon,string des1,string des2,string des3,string num,bool unlock)
    {
        // With an empty name the reward backgrounds shrink to 105 and the texts are shown as
        // passed, with no masking.
        if (string.IsNullOrEmpty(name))
        {
            Sprite_Rewards_Bg1.height = 105;
            Sprite_Rewards_Bg2.height = 105;
        }
        else
        {
            string notUnlock = "???";
            // A locked reward with a name masks all five texts as "???" but still shows its icon,
            // only darkened below.
            if (!unlock)
            {
                name = notUnlock;
                des1 = notUnlock;
                des2 = notUnlock;
                des3 = notUnlock;
                num = notUnlock;
            }
        }
        Label_Rewards_Name.text = name;
        Label_Rewards_Details1.text = des1;
        Label_Rewards_Details2.text = des2;
        Label_Rewards_Details3.text = des3;
        Label_Rewards_Num.text = num;
        Sprite_Rewards_Icon.spriteName = icon;
        if (!unlock)
        {
            // Tints the locked icon almost black, with RGB 10/255 each.
            Sprite_Rewards_Icon.color = new Color(10 / 255f, 10 / 255f, 10 / 255f, 1);
        }
        else
        {
            Sprite_Rewards_Icon.color = Color.white;
        }
    }

    public void HideRewardsInformation()
    {
        // Hides the reward block until the next Normal layout, which scales it back to one.
        Layout_Rewards.localScale = Vector3.zero;
    }

    public void SetSmallInformation(int id,string title,string lv,string description, Action<int> clickDelegate)
    {
        FormatLayout(Layout.Small);
        clickAction = clickDelegate;
        Button.Parameter = id.ToString();
        Title.text = title;
        Level.text = lv;
        Label_Description.text = description;
        clickAction = clickDelegate;
    }

    /// <summary>
    /// Player layout: without scouting, the change row is hidden and the main button takes its
    /// place at y -84.1.
    /// </summary>
    public void SetPlayerInformation(int id,string title, string lv, string description,bool scout, Action<int> clickDelegate,Action<int> changeDelegate)
    {
        FormatLayout(Layout.Player);
        Button.Parameter = id.ToString();
        ChangeButton.Parameter = id.ToString();
        Title.text = title;
        Level.text = lv;
        Label_Description.text = description;
        if (!scout)
        {
            Layout_Change.transform.localScale = Vector3.zero;
            Layout_Button.transform.localPosition = new Vector3(0, -84.1f, 0);
        }
        clickAction = clickDelegate;
        changeAction = changeDelegate;
    }

    /// <summary>
    /// Shows only the first resource slot; the other slots stay hidden by FormatLayout.
    /// </summary>
    public void SetResourceInformation(string title,string details,string res_icon,string res_details)
    {
        FormatLayout(Layout.Resource);
        Title.text = title;
        Level.text = details;
        Res[0].Icon.spriteName = res_icon;
        Res[0].Details.text = res_details;
        Res[0].transform.localScale = Vector3.one;
    }

    public void SetUnoccupiedInformation(int id, string title, string introdction, string[] res, Action<int> clickDelegate)
    {
        FormatLayout(Layout.UnoccupiedArea);
        Label_Enter.text = valriren.UtilLocalization.GetDisplayName("Enter");
        clickAction = clickDelegate;
        Button.Parameter = id.ToString();
        Title.text = title;
        // The description is wrapped in a grey colour tag for the label's markup.
        Introduction.text = "[9B9B9B]" + introdction + "[-]";
        // res is read in pairs, with the icon sprite at even indices and detail text at odd ones.
        // Pair i/2 fills slot i/2, and a pair with an empty icon leaves its slot hidden. Example:
        // {"a","10","","x","b","5"} shows slots 0 and 2 and leaves slot 1 hidden.
        for (int i = 0; i < res.Length; i+=2)
        {
            if (string.IsNullOrEmpty(res[i]))
            {
                continue;
            }
            Res[i / 2].Icon.spriteName = res[i];
            Res[i / 2].Details.text = res[i + 1];
            Res[i / 2].transform.localScale = Vector3.one;
        }
    }
    public void SetOccupiedInformation(int id, string title, string describe, string occupiedPoints, string enemayPoints, string monsterPoints, string[] res,string daily, Action<int> clickDelegate)
    {
        FormatLayout(Layout.OccupiedArea);
        clickAction = clickDelegate;
        Button.Parameter = id.ToString();
        ReviewButton.Parameter = id.ToString();
        Title.text = title;
        Introduction.text = describe;
        OccupiedPoints.text = occupiedPoints;
        EnemeyPoints.text = enemayPoints;
        MonsterPoints.text = monsterPoints;
        for (int i = 0; i < res.Length; i += 2)
        {
            if (string.IsNullOrEmpty(res[i]))
            {
                continue;
            }
            Res[i / 2].Icon.spriteName = res[i];
            Res[i / 2].Details.text = res[i + 1];
            Res[i / 2].transform.localScale = Vector3.one;
        }
    }
    #endregion

    /// <summary>
    /// Resets the panel to a known state: it restores the Enter caption, hides every optional
    /// section, every resource slot and the description, and puts the reward backgrounds back at
    /// 215. After that, only the chosen case scales its sections to one and places them at fixed y
    /// positions. Layout_Title is never hidden, only moved. A Layout value without a case leaves
    /// every optional section hidden.
    /// </summary>
    private void FormatLayout(Layout type)
    {
        Label_Enter.text = valriren.UtilLocalization.GetDisplayName("Battle");

        Layout_Level.transform.localScale = Vector3.zero;
        Layout_Indtroduct.transform.localScale = Vector3.zero;
        Layout_Stars.transform.localScale = Vector3.zero;
        Layout_Button.transform.localScale = Vector3.zero;
        Layout_Resource.transform.localScale = Vector3.zero;
        Layout_LineTop.transform.localScale = Vector3.zero;
        Layout_Summary.transform.localScale = Vector3.zero;
        Layout_Daily.transform.localScale = Vector3.zero;
        Layout_Change.transform.localScale = Vector3.zero;
        Layout_Review.transform.localScale = Vector3.zero;
        Layout_Rewards.transform.localScale = Vector3.zero;
        Sprite_Rewards_Bg1.height = 215;
        Sprite_Rewards_Bg2.height = 215;
        Label_Description.transform.localScale = Vector3.zero;
        for (int i = 0; i < Res.Length; i++)
        {
            Res[i].transform.localScale = Vector3.zero;
        }
        switch (type)
        {
            case Layout.Normal:
                Layout_Background.height = 355;
                // The textured background copies the base height so that both layers match in each
                // case.
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 147.7f, 0);
                Layout_Level.transform.localScale = Vector3.one;
                Layout_Level.transform.localPosition = new Vector3(0, 104.4f, 0);
                Layout_Indtroduct.transform.localScale = Vector3.one;
                Layout_Indtroduct.transform.localPosition = new Vector3(0, 73.4f, 0);
                Layout_Button.transform.localScale = Vector3.one;
                Layout_Button.transform.localPosition = new Vector3(0, -131.27f, 0);
                // Normal is the only layout that shows the reward block.
                Layout_Rewards.transform.localScale = Vector3.one;
                break;
            case Layout.Small:
                Layout_Background.height = 186;
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 66, 0);
                Layout_Level.transform.localScale = Vector3.one;
                Layout_Level.transform.localPosition = new Vector3(0, 23.8f, 0);
                Label_Description.transform.localScale = Vector3.one;
                Label_Description.transform.localPosition = new Vector3(0, -10.8f, 0);
                Layout_Button.transform.localScale = Vector3.one;
                Layout_Button.transform.localPosition = new Vector3(0, -61.02f, 0);
                break;
            case Layout.Resource:
                Layout_Background.height = 186;
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 66, 0);
                Layout_Level.transform.localScale = Vector3.one;
                Layout_Level.transform.localPosition = new Vector3(0, 16.8f, 0);
                Layout_Resource.transform.localScale = Vector3.one;
                Layout_Resource.transform.localPosition = new Vector3(0, -35.4f, 0);
                break;
            case Layout.Daily:
                Layout_Background.height = 314;
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 129, 0);
                Layout_Level.transform.localScale = Vector3.one;
                Layout_Level.transform.localPosition = new Vector3(0, 84.4f, 0);
                Layout_Indtroduct.transform.localScale = Vector3.one;
                Layout_Indtroduct.transform.localPosition = new Vector3(0, 59.4f, 0);
                Layout_Button.transform.localScale = Vector3.one;
                Layout_Button.transform.localPosition = new Vector3(0, -114, 0);
                break;
            case Layout.UnoccupiedArea:
                Layout_Background.height = 443;
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 194.98f, 0);
                Layout_Indtroduct.transform.localScale = Vector3.one;
                Layout_Indtroduct.transform.localPosition = new Vector3(0, 162.4f, 0);
                Layout_LineTop.transform.localScale = Vector3.one;
                Layout_LineTop.transform.localPosition = new Vector3(0, 36.5f, 0);
                Layout_Resource.transform.localScale = Vector3.one;
                Layout_Resource.transform.localPosition = new Vector3(0, 9.9f, 0);
                Layout_Button.transform.localScale = Vector3.one;
                Layout_Button.transform.localPosition = new Vector3(0, -180.3f, 0);
                break;
            case Layout.OccupiedArea:
                Layout_Background.height = 453;
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 200.1f, 0);
                Layout_Summary.transform.localScale = Vector3.one;
                Layout_Summary.transform.localPosition = new Vector3(0, 159.8f, 0);
                Layout_Resource.transform.localScale = Vector3.one;
                Layout_Resource.transform.localPosition = new Vector3(0, 37, 0);
                // Daily is kept hidden here but still positioned.
                Layout_Daily.transform.localScale = Vector3.zero;
                Layout_Daily.transform.localPosition = new Vector3(0, -100.7f, 0);
                Layout_LineTop.transform.localScale = Vector3.one;
                Layout_LineTop.transform.localPosition = new Vector3(0, -141, 0);
                Layout_Review.transform.localScale = Vector3.one;
                Layout_Review.transform.localPosition = new Vector3(0, -179.7f, 0);
                break;
            case Layout.Player:
                Layout_Background.height = 228;
                Layout_Background_tex.height = Layout_Background.height;
                Layout_Title.localPosition = new Vector3(0, 88.26f, 0);
                Layout_Level.transform.localScale = Vector3.one;
                Layout_Level.transform.localPosition = new Vector3(0, 50.38f, 0);
                Label_Description.transform.localScale = Vector3.one;
                Label_Description.transform.localPosition = new Vector3(0, 15.8f, 0);
                Layout_Button.transform.localScale = Vector3.one;
                Layout_Button.transform.localPosition = new Vector3(0, -30.3f, 0);
                Layout_Change.transform.localScale = Vector3.one;
                Layout_Change.transform.localPosition = new Vector3(0, -84.1f, 0);
                break;
        }
        // Keeps the reward block's x and puts it 30 units above the title. For Normal this gives
        // 147.7 + 30 = 177.7.
        Layout_Rewards.transform.localPosition = new Vector3(Layout_Rewards.transform.localPosition.x, Layout_Title.transform.localPosition.y + 30f,0);
    }

    /// <summary>
    /// First resets all star sprites to "star-2", then sets the first num to "star-1". So stars = 2
    /// with three stars gives star-1, star-1, star-2.
    /// </summary>
    private void SetStars(int num)
    {
        for (int i = 0; i < Stars.Length; i++)
		{
			Stars[i].spriteName = "star-2";
		}
		for (int i = 0; i < num; i++)
		{
			Stars[i].spriteName = "star-1";
		}
        
    }
    /// <summary>
    /// A missing callback turns the press into a no-op; msg must parse as an integer.
    /// </summary>
    public void Click(string msg)
    {
        if (clickAction != null)
        {
            clickAction(int.Parse(msg));
        }
    }
    /// <summary>
    /// Ignores msg and closes by deactivating the animation manager's object, not this component's
    /// own object.
    /// </summary>
    public void Close(string msg)
    {
        valriren.UI_3DEarthUIAnimationManager.Instance.gameObject.SetActive(false);
    }

    public void Change(string msg)
    {
        if (changeAction != null)
        {
            changeAction(int.Parse(msg));
        }
    }

    /// <summary>
    /// 提供给引导关闭按钮
    /// </summary>
    public void Close()
    {
        Close(String.Empty);
    }

    /// <summary>
    /// Reactivates that same object, then lets the guide controller check this panel for its enter
    /// guide.
    /// </summary>
    public void Show()
    {
        valriren.UI_3DEarthUIAnimationManager.Instance.gameObject.SetActive(true);
        valriren.Guide.GuideController.Instance.CheckEarthEnterGuide(this);
    }
}
