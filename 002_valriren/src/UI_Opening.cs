/*
 * Builds a paged slideshow of opening images for the current level and lets the player page
 * through it or start the level. Awake adds one textured item under m_Grid for each entry in the
 * level's Animation list and wires the buttons and the tween's finish event. Paging works by
 * tweening the grid's x position in steps of one page width, and m_curPageNum tracks which page is
 * showing. While the tween is running, every button handler ignores input. Pressing right on the
 * last page, or pressing skip, starts the level.
 */
using valriren;
using UnityEngine;

public class UI_Opening : MonoBehaviour
{
    /// <summary>
    /// Horizontal spacing between pages: page n sits at x = -(n × 0x536), the same stride CheckPage
    /// uses.
    /// </summary>
    private const int s_pageWidth = 0x536;
    public TweenPosition m_tween;
    public UIButton m_lButton;
    public UIButton m_rButton;
    public UIButton m_skipButton;
    public UILabel m_skipLabel;
    public GameObject m_Grid;
    private int m_maxPageNum;
    private int m_curPageNum;

    public void Awake()
    {
        this.m_skipLabel.text = UtilLocalization.GetContent("txt_ui_Skip");
        MapLevelData data = MapLevelData.Get(GameMgr.Data.levelData.LevelId);
        this.m_curPageNum = 0;
        // Index of the last page, so three Animation entries give pages 0 to 2.
        this.m_maxPageNum = data.Animation.Length - 1;
        for (int i = 0; i < data.Animation.Length; i++)
        {
            UITexture child = UtilUI.AddChild<UITexture>(this.m_Grid, SiegeConfig.UIPrefab_OpeningItem, false);
            child.mainTexture = UtilGO.LoadTexture(string.Format("Texture/Opening/{0}", data.Animation[i]));
            // Item i shows only a descendant named "Dialogue" plus i (item 2 looks for
            // "Dialogue2"); if the name is missing, nothing is shown.
            string name = "Dialogue" + i.ToString();
            Transform componentInChildrenByName = UtilExtern.GetComponentInChildrenByName<Transform>(child.gameObject, name, true);
            if (componentInChildrenByName != null)
            {
                componentInChildrenByName.gameObject.SetActive(true);
            }
        }
        EventDelegate.Add(this.m_lButton.onClick, new EventDelegate.Callback(this.OnLButtonClick));
        EventDelegate.Add(this.m_rButton.onClick, new EventDelegate.Callback(this.OnRButtonClick));
        EventDelegate.Add(this.m_skipButton.onClick, new EventDelegate.Callback(this.OnSkipButtonClick));
        EventDelegate.Add(this.m_tween.onFinished, new EventDelegate.Callback(this.OnTweenFinish));
        // The skip button stays visible only while the player's BattleMainLevel is 0 or less.
        if (GameMgr.Data.userLevels.BattleMainLevel() > 0)
        {
            this.m_skipButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clamps the requested page to 0..m_maxPageNum and slides there if the page changes and no
    /// slide is running. For example, pressing left on page 1 calls CheckPage(0). The left button
    /// is disabled, then re-enabled because the page changes, and the grid tweens from x = -0x536
    /// to 0. When the tween finishes, CheckPage(0) runs again and disables the left button. The
    /// right button is never disabled, because on the last page it starts the level instead.
    /// </summary>
    private void CheckPage(int nextPage)
    {
        if (nextPage <= 0)
        {
            nextPage = 0;
            this.m_lButton.enabled = false;
        }
        else if (nextPage >= this.m_maxPageNum)
        {
            nextPage = this.m_maxPageNum;
        }
        // An active, enabled tween component counts as a slide in progress.
        if ((this.m_curPageNum != nextPage) && !this.m_tween.isActiveAndEnabled)
        {
            this.m_tween.from.x = -(0x536 * this.m_curPageNum);
            this.m_tween.to.x = -(0x536 * nextPage);
            this.m_lButton.enabled = true;
            this.m_rButton.enabled = true;
            this.m_curPageNum = nextPage;
            // Resetting first makes the tween start from the new from value instead of where the
            // last slide ended.
            this.m_tween.ResetToBeginning();
            this.m_tween.PlayForward();
        }
    }

    public void OnDestroy()
    {
        EventDelegate.Remove(this.m_lButton.onClick, new EventDelegate.Callback(this.OnLButtonClick));
        EventDelegate.Remove(this.m_rButton.onClick, new EventDelegate.Callback(this.OnRButtonClick));
        EventDelegate.Remove(this.m_skipButton.onClick, new EventDelegate.Callback(this.OnSkipButtonClick));
        EventDelegate.Remove(this.m_tween.onFinished, new EventDelegate.Callback(this.OnTweenFinish));
    }

    private void OnLButtonClick()
    {
        if (!this.m_tween.isActiveAndEnabled)
        {
            this.CheckPage(this.m_curPageNum - 1);
        }
    }

    private void OnRButtonClick()
    {
        if (!this.m_tween.isActiveAndEnabled)
        {
            if (this.m_curPageNum == this.m_maxPageNum)
            {
                LevelManager.Instance.PVELevelStart(GameMgr.Data.levelData.LevelId, null);
            }
            else
            {
                this.CheckPage(this.m_curPageNum + 1);
            }
        }
    }

    private void OnSkipButtonClick()
    {
        if (!this.m_tween.isActiveAndEnabled)
        {
            LevelManager.Instance.PVELevelStart(GameMgr.Data.levelData.LevelId, null);
        }
    }

    /// <summary>
    /// Re-runs CheckPage on the current page so the page-0 state (left button disabled) applies
    /// once the slide ends. Because the page is unchanged, no new tween starts.
    /// </summary>
    private void OnTweenFinish()
    {
        this.CheckPage(this.m_curPageNum);
    }
}
