/*
 * Refreshes invasion data and shows the earth when a LevelManager exists, then loads the user info
 * and legend UI; GoBack clears the game type and switches to login.
 */
using UnityEngine;
using valriren;
using valriren.UI;

public class UI_3DEarthUI : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.RefreshInvasion();
            LevelManager.Instance.ShowEarth();
        }
        UI_UserInfo.Load(this.GetComponent<UIRoot>());
        UIManager.LoadUI("Earth/3DEarthLegend");
    }

    public void GoBack()
    {
        GameMgr.gameType = GameType.None;
        GameMgr.SwitchSys(new LoginSysPara());
    }
}
