/*
 * Marks a destination area. On enable it registers itself with the level's HintManager together
 * with its two display flags. Each frame it hides its mesh where the level's fog-of-war reports
 * the spot visible and shows it otherwise. On destroy it reports itself through
 * OnTargetAreaDisable.
 */
using UnityEngine;
using System;

namespace valriren
{
    /// <summary>
    /// 目的地
    /// </summary>
    public class UI_TargetArea : MonoBehaviour
    {
        ///目的地是否播放过时动画，只有机关路径和飞船路径才不播放
        public bool m_isPlayOverTimeAnim = true;
        //目的地在小地图的显示
        public bool m_isShowInMiniMap = true;
        //目的地销毁时的回调
        public Action<UI_TargetArea> OnTargetAreaDisable = (a) => { };

        private MeshRenderer render;

        public void OnEnable()
        {
            LevelSingleton<HintManager>.Instance.AddTargetArea(this, m_isPlayOverTimeAnim, m_isShowInMiniMap);
            render = gameObject.GetComponent<MeshRenderer>();
        }

        public void Update()
        {
            if (LevelSingleton<FOWSystem>.Instance != null && LevelSingleton<FOWSystem>.Instance.IsVisible(transform.position))
            {
                render.enabled = false;
            }
            else
            {
                render.enabled = true;
            }
        }

        public void OnDestroy()
        {
            OnTargetAreaDisable(this);
        }
    }
}
