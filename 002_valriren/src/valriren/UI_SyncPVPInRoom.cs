/*
 * In-room panel of the synchronous PvP flow. It shows both players' names, ready state and chosen
 * commanders, and passes the army, ready and exit buttons to the UI_SyncPVPMaster singleton. It
 * registers itself with that master in Awake. Each time the panel is enabled, it rebuilds its view
 * from the names and ready flags the master holds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class UI_SyncPVPInRoom : MonoBehaviour
    {
        private bool m_isReady;

        [SerializeField]
        public GameObject m_readyBtn;

        [SerializeField]
        public GameObject m_armyBtn;

        [SerializeField]
        public UILabel m_readyBtnLabel;

        [SerializeField]
        public UILabel m_masterLabel;

        [SerializeField]
        public UILabel m_slaveLabel;

        [SerializeField]
        public UILabel m_titleLabel;

        [SerializeField]
        public GameObject m_MasterCommanderGird;

        [SerializeField]
        public GameObject m_SlaveCommanderGird;

        void Awake()
        {
            // Assumes the master singleton already exists; otherwise this line throws.
            LevelSingleton<UI_SyncPVPMaster>.Instance.m_UI_SyncPVPInRoom = this;
        }
        void OnEnable()
        {
            if (LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                // Entering the room always starts as not ready. The ready button is shown only
                // after this player has sent an army configuration.
                m_isReady = false;
                m_readyBtnLabel.text = m_isReady ? "CANCEL" : "READY";
                m_readyBtn.SetActive(LevelSingleton<UI_SyncPVPMaster>.Instance.m_IsArmyConfigured);
                m_armyBtn.SetActive(true);
                OnUpdatePlayerStatus(LevelSingleton<UI_SyncPVPMaster>.Instance.m_masterReady, LevelSingleton<UI_SyncPVPMaster>.Instance.m_slaveReady, LevelSingleton<UI_SyncPVPMaster>.Instance.m_masterName, LevelSingleton<UI_SyncPVPMaster>.Instance.m_slaveName);
            }
        }
        public void OnUpdatePlayerStatus(bool masterReady, bool slaveReady, string masterName, string slaveName)
        {
            if (m_masterLabel && m_slaveLabel && m_titleLabel)
            {
                // A ready player's name turns green. The title formats the localized room title
                // with the master's name.
                m_masterLabel.color = masterReady ? Color.green : Color.white;
                m_slaveLabel.color = slaveReady ? Color.green : Color.white;
                m_masterLabel.text = masterName;
                m_slaveLabel.text = slaveName;
                m_titleLabel.text = string.Format(UtilLocalization.GetContent("txt_ui_RoomsTitle"), masterName);
            }
        }

        public void OnUpdateCommander(PlayerBattleData playBattleData,bool isMaster)
        {
            GameObject commanderGird = null;
            if (isMaster)
            { commanderGird = m_MasterCommanderGird; }
            else { commanderGird = m_SlaveCommanderGird; }
            // Clears the grid before refilling it, so repeated updates do not stack items.
            NGUITools.DestroyChildren(commanderGird.transform);
            GameMgr.Data.leaderData.GetCurData();
            List<TeamLeaderID> leaderDataList = playBattleData.selectedLeaders;
            // One item per selected leader. A leader is skipped when the prefab fails to load or
            // the battle data has no leader for that ID. The label shows current over total
            // population, for example 3/5.
            for (int i = 0; i < leaderDataList.Count; ++i)
            {
                GameObject prefab = UtilGO.Load("UI/SyncPVP/ScrollCommanderItem");
                if (prefab)
                {
                    TeamLeader m_leaderItemID = playBattleData.GetTeamLeaderByID(leaderDataList[i]);
                    if (m_leaderItemID != null)
                    {
                        UISprite icon = prefab.GetComponent<UISprite>();
                        UILabel label = prefab.GetComponentInChildren<UILabel>();

                        icon.spriteName = "tl_" + m_leaderItemID.icon;
                        label.text = m_leaderItemID.GetCurrentPopulation() + "/" + m_leaderItemID.Population;
                        prefab.transform.SetParent(commanderGird.transform);
                        prefab.transform.localScale = Vector3.one;
                    }
                }
            }
            // Re-enables and repositions the grid, then resets the scroll view, which must be on
            // the grid's parent.
            commanderGird.GetComponent<UIGrid>().enabled = true;
            commanderGird.GetComponent<UIGrid>().Reposition();
            commanderGird.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        }
        public void OnClearCommander(bool isMaster)
        {
            GameObject commanderGird = null;
            if (isMaster)
            { commanderGird = m_MasterCommanderGird; }
            else { commanderGird = m_SlaveCommanderGird; }
            NGUITools.DestroyChildren(commanderGird.transform);

            commanderGird.GetComponent<UIGrid>().enabled = true;
            commanderGird.GetComponent<UIGrid>().Reposition();
            commanderGird.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        }
        public void OnClickArmyBtn(GameObject button)
        {
            if (LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                LevelSingleton<UI_SyncPVPMaster>.Instance.OnArmyConfig();
            }
        }
        public void OnClickReadyBtn(GameObject button)
        {
            // Flips the local ready state and sends it to the master. The army button is hidden
            // while ready, so the configuration cannot change after readying.
            m_isReady = !m_isReady;
            m_readyBtnLabel.text = m_isReady ? "CANCEL" : "READY";
            if (LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                LevelSingleton<UI_SyncPVPMaster>.Instance.OnPrepareReady(m_isReady);
            }
            m_armyBtn.SetActive(!m_isReady);
        }
        public void OnBtnExit()
        {
            if (LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                LevelSingleton<UI_SyncPVPMaster>.Instance.OnExitPrepare();
            }
        }
    }
}
