/*
 * Keeps units by their relation to the search owner's agent. Undefine admits every unit, while
 * Enemy and Friend ask the agent unit when there is one and otherwise compare tags.
 */
using ZenneRex.EasyJson;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_RelationShip : UnitFilter
    {
        public RelationShip relation;

        public UnitFilter_RelationShip()
        {
            filterType = UnitFilterType.RelationShip;
        }

        public override string Info()
        {
            return "RelationShip = " + relation;
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            if (u == null || owner==null || owner.agent==null)
            {
                return false;
            }
            switch (relation)
            {
                case RelationShip.Undefine:
                    return true;
                case RelationShip.Enemy:
                    if (owner.agentUnit != null)
                    {
                        return owner.agentUnit.IsEnemy(u);
                    }
                    // Without an agent unit, a unit whose tag differs from the agent's counts as
                    // an enemy.
                    return !owner.agent.CompareTag(u.Tag);
                case RelationShip.Friend:
                    if (owner.agentUnit != null)
                    {
                        return owner.agentUnit.IsFriend(u);
                    }
                    // Without an agent unit, a matching tag counts as a friend.
                    return owner.agent.CompareTag(u.Tag);
                default:
                    return false;
            }
        }

    }
}
