/*
 * Shows the opponent's name, level and medal count in battle. Start picks the player info by game
 * type and hides the panel for PVE modes. A child toggle, wired in Awake and unwired in OnDestroy,
 * swaps the name label between the player's name and ID.
 */
using valriren.GameServer.Models;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class UI_AsyncPvpEnemyInfo : MonoBehaviour
    {
        public UILabel               m_nameLabel;
        public UILabel               m_medalLabel;
        public UILabel               m_LevelLabel;

        private UIToggle             m_ShowIdButton;
        
        public GameObject            m_asyncPvpContainer;

        private PlayerInfo           mInfo = null;

        public UI_AsyncPvpEnemyInfo()
        {
        }

        void Awake()
        {
            // A UIToggle must exist on this object or one of its children for the delegate wiring
            // to work.
            m_ShowIdButton = this.gameObject.GetComponentInChildren<UIToggle>();

            EventDelegate.Add(m_ShowIdButton.onChange, OnShowIdClick);
        }

        void Start()
        {
            // Game types not listed leave mInfo null and the active state unchanged, so the labels
            // read unknown.
            switch (GameMgr.gameType)
            {
                case GameType.PVE:
                    gameObject.SetActive(false);
                    break;
                case GameType.ASyncPVP:
                case GameType.AsyncPVP_Scout:
                    gameObject.SetActive(true);
                    mInfo = GameMgr.Data.battleDataContainer.apvpPara.pvpData.playerInfo;
                    break;
                case GameType.AsyncPVP_Replay:
                    gameObject.SetActive(true);
                    // In replays the shown player depends on the attack flag: pvpData when
                    // attacking, playerData otherwise.
                    if (GameMgr.Data.battleDataContainer.isAttackMode)
                    {
                        mInfo = GameMgr.Data.battleDataContainer.apvpPara.pvpData.playerInfo;
                    }
                    else
                    {
                        mInfo = GameMgr.Data.battleDataContainer.apvpPara.playerData.playerInfo;
                    }
                    break;
                case GameType.VisitHomeland:
                    gameObject.SetActive(true);
                    mInfo = GameMgr.Data.battleDataContainer.VisitPara.m_pvpData.playerInfo;
                    break;
                case GameType.PVE_MiniLv:
                case GameType.PVE_MiniLv_Scout:
                case GameType.PVE_MiniLv_Replay:
                    gameObject.SetActive(false);
                    break;
            }

            // PVE types deactivate the object but still fill the labels, with unknown.
            if (mInfo != null)
            {
                m_nameLabel.text = mInfo.name;
                // The level is formatted as Lv. followed by the number, for example Lv.12.
                m_LevelLabel.text = string.Format("Lv.{0}", mInfo.level);
                m_medalLabel.text = mInfo.medal.ToString();
            }
            else
            {
                m_nameLabel.text = "unknown";
                m_LevelLabel.text = "unknown";
                m_medalLabel.text = "unknown";
            }
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_ShowIdButton.onChange, OnShowIdClick);
        }

        /// <summary>
        /// show the player's name or id 
        /// </summary>
        void OnShowIdClick()
        {
            // Without player info the toggle changes nothing, so unknown stays in place.
            if (mInfo == null)
            {
                return;
            }
            if (m_ShowIdButton.value)
            {
                m_nameLabel.text = mInfo.playerId;
            }
            else
            {
                m_nameLabel.text = mInfo.name;
            }
        }
    }
}
