/*
 * Building whose unit ID comes from a serialized field, and whose upgrade is blocked while a
 * related manager is busy.
 */
using UnityEngine;

namespace valriren
{
    public class CommonBuilding : Building
    {
        [SerializeField]
        protected UnitIDEnum m_buildingID;

        public override UnitIDEnum unitID { get { return m_buildingID; } }

        public override bool ShouldUpgrade
        {
            get
            {
                // The tech center cannot upgrade during a tech level-up, and the Schoolfield
                // cannot while a unit is being created. Every other case uses the base rule.
                if (unitID == UnitIDEnum.US_TechCenter)
                {
                    if (TechLevelUpMgr.GetInstance().LevelUping)
                    {
                        return false;
                    }
                }
                else if (unitID == UnitIDEnum.US_Schoolfield)
                {
                    if (MilitaryAssignmentMgr.GetInstance().IsCreatingUnit)
                    {
                        return false;
                    }
                }
                return base.ShouldUpgrade;
            }
        }
    }
}
