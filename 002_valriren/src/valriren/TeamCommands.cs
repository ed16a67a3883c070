/*
 * Concrete team commands. Each passes its own TeamCommandType to the base and stores its target
 * data: a position, a GameObject, or a list of patrol points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren { 
    // 强制移动(移动到指定位置，不被主动攻击打断)
    public class TeamCommand_ForceMove : TeamCommand
    {
        public Vector3 m_target;

        public TeamCommand_ForceMove(Vector3 target)
            : base(TeamCommandType.ForceMove)
        {
            m_target = target;
        }
    }

    // 攻击移动
    public class TeamCommand_MoveAttack : TeamCommand
    {
        public Vector3 m_target;
        public TeamCommand_MoveAttack(Vector3 target)
            : base(TeamCommandType.MoveAttack)
        {
            m_target = target;
        }
    }

    // 强制攻击(优先攻击指定目标)
    public class TeamCommand_ForceAttack : TeamCommand
    {
        public GameObject m_target;

        public TeamCommand_ForceAttack(GameObject target)
            : base(TeamCommandType.ForceAttack)
        {
            m_target = target;
        }
    }

    // 区域防御
    public class TeamCommand_AreaDefend : TeamCommand
    {
        public Vector3 m_target;
        public float m_distance;
        public float m_enemyDistance;

        public TeamCommand_AreaDefend(Vector3 target, float distance = 800f, float enemyDistanceAdd = 300f)
            : base(TeamCommandType.AreaDefend)
        {
            m_target = target;
            m_distance = distance;
            // With the defaults, the enemy distance is 800+300=1100. The sum is clamped to
            // 400–10000, so distance 50 still gives 400.
            m_enemyDistance = Mathf.Clamp(distance + enemyDistanceAdd, 400, 10000);

        }
    }

    // 跟随保卫
    public class TeamCommand_FollowProtect : TeamCommand
    {
        public GameObject m_target;
        public float m_distance;
        public float m_enemyDistance;

        public TeamCommand_FollowProtect(GameObject target, float distance = 200f, float enemyDistanceAdd = 300f)
            : base(TeamCommandType.FollowProtect)
        {
            m_target = target;
            m_distance = distance;
            // With the defaults, the enemy distance is 200+300=500. A distance of 50 gives 350,
            // which is clamped up to 400.
            m_enemyDistance = Mathf.Clamp(distance + enemyDistanceAdd, 400, 10000);
        }
    }

    // 巡逻
    public class TeamCommand_Patrol : TeamCommand
    {
        public List<Vector2> m_targets;
        public float m_stayTime;

        public TeamCommand_Patrol(List<Vector2> targets, float stayTime = 1f)
            : base(TeamCommandType.Patrol)
        {
            // Stores the caller's list itself, so later changes to that list change this patrol.
            // The stay time defaults to 1.
            m_targets = targets;
            m_stayTime = stayTime;
        }
    }

    // 只守护该点
    public class TeamCommand_Hold : TeamCommand
    {
        /// <summary>
        /// Carries no data. The command type alone identifies it.
        /// </summary>
        public TeamCommand_Hold()
            : base(TeamCommandType.Hold)
        {

        }
    }

}
