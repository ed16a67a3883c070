/*
 * Game-over panel, registered with UIManager as "UI_GameOver" for as long as it exists. Each time
 * it is enabled it shows the win or lose sub-panel to match GameMgr.gameState and plays the
 * matching sound.
 */
using UnityEngine;
using valriren;

public class UI_GameOver : MonoBehaviour
{
    protected GameMgr game;

    public GameObject winPanel;//win时激活的界面
    public GameObject losePanel;

    public AudioClip winSound; //win时的声音
    public AudioClip lostSound;

    void Start()
    {
        UIManager.RegeistUI("UI_GameOver", this.gameObject);
    }
    void OnDestroy()
    {
        UIManager.UnRegeistUI("UI_GameOver", this.gameObject);
    }

	//点击重新开始按钮。
    public void OnBtnRestart()
    {
        GameMgr.GameRestart();
    }
    //点击下一关按钮。
    public void OnBtnNextLevel()
    {
    }

    //按钮面板每次显示。
    public void OnEnable()
    {
        UpdateUI();
    }
    //显示界面
    void UpdateUI()
    {
        // Both panels are required; any state other than win or lost leaves them as they are.
        if (winPanel == null || losePanel == null)
        {
            return;
        }
        if (GameMgr.gameState == GameState.GameWin)
        {
            winPanel.SetActive(true);
            losePanel.SetActive(false);
            NGUITools.PlaySound(winSound);
        }
        else if (GameMgr.gameState == GameState.GameLost)
        {
            winPanel.SetActive(false);
            losePanel.SetActive(true);
            NGUITools.PlaySound(lostSound);
        }
    }
}
