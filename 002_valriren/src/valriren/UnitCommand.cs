/*
 * Defines the commands a unit can receive, each tagged with a UnitCommandType and carrying its own
 * target data, plus a holder for a target that is either a GameObject or a position. IsEqual tells
 * callers whether a new command matches one already held. The base version compares only the type;
 * each subclass with data casts the other command with as and compares that data. ObjectOrPosition
 * keeps one kind of value active and clears the other on every set.
 */
using UnityEngine;

namespace valriren
{
    public abstract class UnitCommand
    {
        public UnitCommandType commandType;
        public UnitCommand(UnitCommandType t)
        {
            commandType = t;
        }

        public virtual bool IsEqual(UnitCommand c)
        {
            // Equal when the types match. UnitCommand_Hold has no data and relies on this alone.
            return c!=null && commandType == c.commandType;
        }
    }

    public class UnitCommand_ForceMove : UnitCommand
    {
        public Vector3 forceMovePos;

        public UnitCommand_ForceMove(Vector3 target) : base(UnitCommandType.ForceMove)
        {
            forceMovePos = target;
        }

        public override bool IsEqual(UnitCommand c)
        {
            // Returns false when the other command is not a UnitCommand_ForceMove or a subclass of
            // it. Unity's Vector3 == also treats nearly equal positions as equal.
            UnitCommand_ForceMove o = c as UnitCommand_ForceMove;

            return o != null && forceMovePos == o.forceMovePos;
        }
    }

    public class UnitCommand_MoveAttack : UnitCommand
    {
        public Vector3 moveAttackPos;

        public UnitCommand_MoveAttack(Vector3 target) : base(UnitCommandType.MoveAttack)
        {
            moveAttackPos = target;
        }

        public override bool IsEqual(UnitCommand c)
        {
            UnitCommand_MoveAttack o = c as UnitCommand_MoveAttack;

            // Same approximate position comparison as for force-move.
            return o != null && moveAttackPos == o.moveAttackPos;
        }
    }

    public class UnitCommand_ForceAttack : UnitCommand
    {
        public GameObject forceAttackTarget;

        public UnitCommand_ForceAttack(GameObject target) : base(UnitCommandType.ForceAttack)
        {
            forceAttackTarget = target;
        }

        public override bool IsEqual(UnitCommand c)
        {
            UnitCommand_ForceAttack o = c as UnitCommand_ForceAttack;

            // Equal only when both commands point at the same target object.
            return o != null && forceAttackTarget == o.forceAttackTarget;
        }
    }

    public class UnitCommand_AreaDefend : UnitCommand
    {
        public Vector3 defendAreaCenter;
        public float defendAreaRange;
        public float enemyChaseDistance;

        public UnitCommand_AreaDefend(Vector3 target, float distance= 800, float enemyDistanceAdd=300) : base(UnitCommandType.AreaDefend)
        {
            defendAreaCenter = target;
            defendAreaRange = distance;
            // The chase distance is the defend range plus the extra, clamped to 400–10000; the
            // defaults give 800 + 300 = 1100.
            enemyChaseDistance = Mathf.Clamp(defendAreaRange + enemyDistanceAdd, 400, 10000);
        }

        public override bool IsEqual(UnitCommand c)
        {
            UnitCommand_AreaDefend o = c as UnitCommand_AreaDefend;

            // All three fields must match, so the same center with a different range is a
            // different command.
            return o != null && defendAreaCenter == o.defendAreaCenter && defendAreaRange == o.defendAreaRange && enemyChaseDistance == o.enemyChaseDistance;
        }
    }

    public class UnitCommand_FollowProtect : UnitCommand
    {
        public GameObject protectTarget;
        public float protectRange;
        public float enemyChaseDistance;

        public UnitCommand_FollowProtect(GameObject target, float distance = 200f, float enemyDistanceAdd = 300f) : base(UnitCommandType.FollowProtect)
        {
            protectTarget = target;
            protectRange = distance;
            // The defaults give 200 + 300 = 500; a range of 50 would give 350, which is raised to
            // 400.
            enemyChaseDistance = Mathf.Clamp(protectRange + enemyDistanceAdd, 400, 10000);
        }

        public override bool IsEqual(UnitCommand c)
        {
            UnitCommand_FollowProtect o = c as UnitCommand_FollowProtect;

            return o != null && protectTarget == o.protectTarget && protectRange == o.protectRange && enemyChaseDistance == o.enemyChaseDistance;
        }
    }

    public class UnitCommand_Hold : UnitCommand
    {
        public UnitCommand_Hold() : base(UnitCommandType.Hold)
        {
            
        }
    }

    public class ObjectOrPosition
    {
        protected enum ValueType
        {
            ObjectValue,
            PositionValue,
        }

        protected ValueType m_targetType;
        protected GameObject m_object;
        protected Vector3 m_position = Vector3.zero;

        public ObjectOrPosition(GameObject go)
        {
            m_object = go;
            m_position = Vector3.zero;
            m_targetType = ValueType.ObjectValue;
        }
        public ObjectOrPosition(Vector3 pos)
        {
            m_position = pos;
            m_object = null;
            m_targetType = ValueType.PositionValue;
        }

        public bool isObject { get { return m_targetType == ValueType.ObjectValue; } }
        public bool isPosition { get { return m_targetType == ValueType.PositionValue; } }
        /// <summary>
        /// Setting either property switches the kind and clears the other value. Reading the
        /// inactive kind returns null or Vector3.zero, so use isPosition to tell a real zero
        /// position apart.
        /// </summary>
        public GameObject gameObject { get { return isObject ? m_object : null ; } set { m_object = value; m_position = Vector3.zero; m_targetType = ValueType.ObjectValue; } }
        public Vector3 position { get { return isPosition ? m_position : Vector3.zero; } set { m_position = value; m_object = null; m_targetType = ValueType.PositionValue; } }
    }
}
