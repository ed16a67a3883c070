/*
 * Builds a scrolling list of level rows by cloning a hidden template, keeps track of the
 * highlighted row, and drives the level detail panel and level start. Each row's click parameter
 * has the form "index,id", which is what Show parses: Show swaps row backgrounds and fills or
 * hides the detail panel according to level type. The row's child Button carries the bare id that
 * Click parses to start PVE levels. Instance is set in Awake and cleared in OnDestroy, so
 * UI_EarthPoint reaches it only while this view exists.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

public class UI_EarthDetails : MonoBehaviour
{
    public static UI_EarthDetails Instance;
    public GameObject CopyItem;
    public Transform Trans;
    public UIScrollView scrollView;

    private List<GameObject> itemlist = new List<GameObject>();
    private GameObject slectedItem = null;
    private void Awake()
    {
        Instance = this;
        // The template is shrunk to zero scale so it stays invisible; AddItem resets each clone to
        // unit scale.
        CopyItem.transform.localScale = Vector3.zero;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void AddItem(string id, string name, string detail, bool enable)
    {
        GameObject o = Object.Instantiate(CopyItem) as GameObject;
        o.transform.parent = Trans;
        o.transform.localScale = Vector3.one;
        // Rows stack downward 135 units apart in insertion order, so the third row (Count 2) sits
        // at y = -270.
        o.transform.localPosition = new Vector3(0, -itemlist.Count * 135, 0);

        o.transform.FindChild("nameRoot/AchievName").GetComponent<UILabel>().text = name;
        o.transform.FindChild("desc").GetComponent<UILabel>().text = detail;
        o.transform.FindChild("Button").GetComponent<UI_ButtonClick>().Parameter = id;
        // Puts the row's list position before the id, e.g. "2,1001" for the third row, so Show can
        // find both the row and the level from one string.
        o.transform.GetComponent<UI_ButtonClick>().Parameter = itemlist.Count + "," + id;
        if (!enable)
        {
            // A disabled row keeps its text but hides its action button by scaling it to zero.
            o.transform.FindChild("Button").transform.localScale = Vector3.zero;
        }
        itemlist.Add(o);
    }

    public void ResetPosition()
    {
        scrollView.ResetPosition();
    }

    public void Show(string ID)
    {
        string[] array = ID.Split(',');
        // The index is the row position written by AddItem; a malformed string makes int.Parse
        // throw.
        int index = int.Parse(array[0]);

        // Restores the previous row's background before highlighting the new one, so only one row
        // looks selected.
        if (slectedItem != null)
        {
            slectedItem.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Cover_BG";
        }
        slectedItem = itemlist[index];
        slectedItem.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "AchievItemBG";

        int levelID = int.Parse(array[1]);
        MapLevelData info = MapLevelData.Get(levelID);
        // Main, hero and branch levels show name, description and stars (0 when the player has no
        // record of the level); resource levels hide the panel; any other type leaves the panel as
        // it is.
        switch (info.Type)
        {
            case MapLevelData.LEVEL_Normal://主线关卡
            case MapLevelData.LEVEL_Hero://英雄关卡
            case MapLevelData.LEVEL_Branch://支线关卡
                UI_LevelDetailAnimation.Instance.m_selectLevel.m_LevelNameLabel.text = "名称:" + UtilLocalization.GetDisplayName(info.ID.ToString());
                UI_LevelDetailAnimation.Instance.m_selectLevel.content.text = "描述:" + UtilLocalization.GetDisplayDesc(info.ID.ToString());
                if (GameMgr.Data.userLevels.MainContains(levelID))
                {
                    UI_LevelDetailAnimation.Instance.m_selectLevel.m_LevelProfile.SetStar((int)GameMgr.Data.userLevels.GetMainLevel(levelID).stars);
                }
                else
                {
                    UI_LevelDetailAnimation.Instance.m_selectLevel.m_LevelProfile.SetStar(0);
                }
                UI_LevelDetailAnimation.Instance.m_selectLevel.ShowInfo();
                break;
            case MapLevelData.LEVEL_Resource://资源关卡
                UI_LevelDetailAnimation.Instance.m_selectLevel.HideInfo();
                break;
        }
    }

    public void Close()
    {
        // Unity defers Destroy to the end of the frame, so the panel hide on the next line still
        // runs.
        Destroy(gameObject);
        UI_LevelDetailAnimation.Instance.m_selectLevel.HideInfo();
    }

    public void Click(string ID)
    {
        UniLog.Log("Click : " + ID);
        int id = int.Parse(ID);
        MapLevelData info = MapLevelData.Get(id);
        // Resource levels fall through without starting anything; main, hero and branch levels
        // start through PVELevelStart with a null second argument.
        switch (info.Type)
        {
            case MapLevelData.LEVEL_Normal://主线关卡0
            case MapLevelData.LEVEL_Hero://英雄关卡1
                LevelManager.Instance.PVELevelStart(id,null);
                break;

            case MapLevelData.LEVEL_Resource://资源关卡2
                break;

            case MapLevelData.LEVEL_Branch://支线关卡3
				LevelManager.Instance.PVELevelStart(id,null);
                break;
        }
    }
}
