/*
 * Holds a group of captive units placed under this object. When BecomeNormal is called, it
 * releases them once, then turns m_data into a new team leader for the player named by this
 * object's tag. The leader is entered into battle with the released units and the area given in
 * m_data, and its unit button is enabled in the battle UI. The child components are cached in
 * Start, so BecomeNormal needs to be called after Start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 救援的兵
    /// </summary>
    public class TeamLeaderExtraBehaviour_Rescue : MonoBehaviour
    {
        public TeamLeaderInitData m_data;

        void Awake()
        {
            // The tag is later passed to PlayerManager.GetPlayer to find the owning player, so an
            // untagged object cannot give its units to anyone.
            if (tag == "Untagged")
            {
                UniLog.LogWarning("TeamLeaderInit must set player tag.");
            }
        }

        private UnitExtraBehaviour_Tactics[] mUnitsNeedRescue;
        void Start()
        {
            mUnitsNeedRescue = gameObject.GetComponentsInChildren<UnitExtraBehaviour_Tactics>();
        }

        bool mRescued = false;
        //解鎖單位
        public void BecomeNormal()
        {
            // A call made before Start returns early without setting mRescued, so it can still run
            // on a later call.
            if (mUnitsNeedRescue == null)
            {
                return;
            }
            if (mRescued)
            {
                return;
            }
            // Set before any work is done, so a repeated call cannot add the leader or release the
            // units a second time.
            mRescued = true;

            List<Unit> units = new List<Unit>();
            //解锁兵种
            for (int i = 0; i < mUnitsNeedRescue.Length; i++)
            {
                // Components destroyed since Start are skipped. Components without a Unit are
                // released but not handed to the battle leader.
                if (mUnitsNeedRescue[i])
                {
                    mUnitsNeedRescue[i].BecomeNormal();
                    Unit unit = mUnitsNeedRescue[i].GetComponent<Unit>();
                    if (unit)
                    {
                        units.Add(unit);
                    }
                }
            }

            Player player = PlayerManager.GetPlayer(tag);
            //将解急的兵成立新对象
            if (player && m_data != null)
            {
                TeamLeader leader = m_data.ToTeamLeader();
                player.teamLeaders.Add(leader);
                TeamLeaderInBattle battleData = player.AddTeamLeaderIntoBattle(leader);
                if (battleData != null)
                {
                    battleData.Area = m_data.m_putInArea;
                    battleData.putIn = false;
                    // The rescued units are given directly and putIn is false, so this leader is
                    // marked as not yet put in. Its area is activated straight away.
                    battleData.UnitsRescued = units;
                    battleData.Area.Active();
                }
                //刷新UI
                if (UI_Battle.Instance)
                {
                    // The button index is the last battle slot, which relies on
                    // AddTeamLeaderIntoBattle having added the new leader at the end.
                    UI_Battle.Instance.ActiveUnitButton(player.TeamLeaderInBattleCount - 1);
                }
            }
        }
    }
}
