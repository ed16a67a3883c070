/*
 * A demo button passes its level name to a static callback, and LoadStartScene clears the game
 * type before entering the earth menu.
 */
using System;
using UnityEngine;
namespace valriren
{
    /// <summary>
    /// demo点击button后载入指定Level
    /// </summary>
    public class UI_DemoEnterLevel : MonoBehaviour
    {
        public string m_levelname;

        /// <summary>
        /// Starts as an empty lambda so OnClick can call it without a null check; clicks have no
        /// effect until it is replaced.
        /// </summary>
        public static Action<string> OnSelectLevelCallback = (a) => { };

        public void LoadStartScene()
        {
            GameMgr.gameType = GameType.None;
            GameMgr.EnterEarthMemu(false);
        }

        public void OnClick()
        {
            if (!string.IsNullOrEmpty(m_levelname))
                OnSelectLevelCallback(m_levelname);
        }
    }
}
