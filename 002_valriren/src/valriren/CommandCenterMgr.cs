/*
 * Command center panel. OnEnable runs each time the panel is shown: it shows medals and the player
 * name, tallies building data, then calls OnBarrackRefresh. OnBarrackRefresh caches the
 * MilitaryAssignmentMgr instance and fills the population bar and text. Update then redraws the
 * remaining time from that cached instance every frame. The remaining methods handle navigation:
 * entering the earth menu, opening barracks or soldier upgrade, or destroying this panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class CommandCenterMgr : MonoBehaviour
    {
        public UIButton m_Enter;
        public UIScrollView m_ScrollView;
        public UISlider m_slider4;
        public UILabel m_name;
        public UILabel m_lv;
        public UILabel m_medal;
        public UILabel m_star;
        public UILabel m_res1_0;
        public UILabel m_res2_0;
        public UILabel m_time;
        public UILabel m_pop;

        /// <summary>
        /// Set only by OnBarrackRefresh; Update skips its work while this is null.
        /// </summary>
        private MilitaryAssignmentMgr mam;

        private void Start()
        {
        }

        private void OnEnable()
        {
            List<BaseUnit> list = DefenseManager.Instance.AllBuildings;

            m_medal.text = GameMgr.Data.userAsset.Medal.ToString();

            int num4 = 0;
            int num5 = 0;
            int curLevel = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].unitID == UnitIDEnum.US_TitaniumSmelter)
                {
                    ResourceBuilding res = list[i] as ResourceBuilding;
                    // The cast assumes every smelter with this ID is a ResourceBuilding. Storage
                    // sums across all titanium smelters.
                    num4 += res.currentResStorage;
                }
                else if (list[i].unitID == UnitIDEnum.US_CrystalSmelter)
                {
                    ResourceBuilding res2 = list[i] as ResourceBuilding;
                    num5 += res2.currentResStorage;
                }
                else if (list[i].unitID == UnitIDEnum.US_CommandCenter)
                {
                    // With several command centers the last one in the list wins; with none the
                    // level shows 0.
                    curLevel = list[i].level;
                }
            }
            m_res1_0.text = num4.ToString();
            m_res2_0.text = num5.ToString();
            m_lv.text = curLevel.ToString();
            m_name.text = GlobalManager.Instance.UserIdentity.DisplayName;
            OnBarrackRefresh();
        }

        private void OnDisable()
        {
        }

        private void Update()
        {
            if (mam != null && m_time != null)
            {
                float num = mam.TimeLeft;
                // Once the timer reaches zero the label goes blank instead of showing a zero time.
                if (num > 0f)
                {
                    m_time.text = UtilConvert.ToTimeString(mam.TimeLeft);
                    return;
                }
                m_time.text = string.Empty;
            }
        }

        /// <summary>
        /// 更新兵营界面
        /// </summary>
        public void OnBarrackRefresh()
        {
            mam = MilitaryAssignmentMgr.GetInstance();
            if (mam == null)
            {
                return;
            }

            // The float casts keep the fraction. For example, 30 of 60 gives 0.5 rather than
            // integer 0.
            m_slider4.value = (float)mam.CurPopulation / (float)mam.MaxPopulation;
            m_pop.text = mam.CurPopulation.ToString() + "/" + mam.MaxPopulation.ToString();
            m_time.text = UtilConvert.ToTimeString(mam.TimeLeft);
        }

        public void OnEnterEarth()
        {
            GameMgr.gameType = GameType.PVE;
            GameMgr.EnterEarthMemu(false);
        }

        private void OnScrollViewStart()
        {
        }

        private void OnScrollViewStop()
        {
        }

        public void OnEnterBaseMap()
        {
            Destroy(gameObject);
        }

        public void OnEnterBarracks()
        {
            // Barracks open only when a Schoolfield building exists; this panel is passed to the
            // barracks UI.
            if (DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_Schoolfield) != null)
                MilitaryAssignmentMgr.GetInstance().InitUI(true, gameObject);
            else
                UI.Framework.UIAlert.ShowTip("Warning", "You have not build this building!", UI.Framework.AlertStyle.Normal);
        }

        public void OnEnterSoldierUpgrade()
        {
            UtilGO.Load("UI/SoldierUpgrade/SoldierUpgradeCtrller");
            // Hides this panel's parent after loading the upgrade UI, so the panel must have a
            // parent.
            gameObject.transform.parent.gameObject.SetActive(false);
        }

        public void OnClose()
        {
            Destroy(gameObject);
        }
    }
}
