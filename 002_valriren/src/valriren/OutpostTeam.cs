/*
 * Describes an outpost squad: unit id, team index, leader, command and custom route. It can be
 * built from defaults, from the server model, or by copying fields from another instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren
{
    [Serializable]
    public class OutpostTeam
    {
        public UnitIDEnum id; // 兵种ID
        public int index; // 兵队编号
        public TeamLeaderID teamLeaderId; // 队长类型
        public TeamCommandType command; // 指令类型
        public List<Vector2> route; // 自定义走位

        public OutpostTeam()
        {
            id = UnitIDEnum.US_Outpost;
            index = -1;
            teamLeaderId = TeamLeaderID.Undefine;
            command = TeamCommandType.AreaDefend;
            // The default route is an empty list, which Building.InitDefense seeds with four
            // points.
            route = new List<Vector2>();
        }

        public OutpostTeam(valriren.GameServer.Models.OutpostTeam t)
        {
            id = (UnitIDEnum)t.id;
            index = t.index;
            teamLeaderId = (TeamLeaderID)t.teamLeaderId;
            command = (TeamCommandType)t.command;
            // The server list is assigned directly, so a null route there stays null here.
            route = t.route;
        }

        /// <summary>
        /// Copies other's fields into this instance. route is a List, so both teams then share one
        /// list.
        /// </summary>
        public void Clone(OutpostTeam other)
        {
            id = other.id;
            index = other.index;
            teamLeaderId = other.teamLeaderId;
            command = other.command;
            route = other.route;
        }
    }
}
