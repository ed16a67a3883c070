/*
 * Keeps the units that lie within a cone around the front vector of the search owner's agent unit;
 * a missing owner or agent unit fails every unit.
 */
using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_Orientation : UnitFilter
    {
        public enum OrientType { FrontSector }

        public OrientType orientType;
        public float sectorAngle = 60;      // angle with front

        public UnitFilter_Orientation()
        {
            filterType = UnitFilterType.Orientation;
        }

        public override string Info()
        {
            return "Orientation = " + orientType;
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            if (u == null || owner==null || owner.agentUnit==null)
            {
                return false;
            }
            Vector3 unitVec = (u.unitTransform.position - owner.agentUnit.unitTransform.position).normalized;
            // Vector3.Angle is unsigned, so sectorAngle applies on each side of front, and the
            // default of 60 admits a cone 120 degrees wide.
            float angle = Vector3.Angle(owner.agentUnit.front, unitVec);
            angle = Mathf.Abs(angle);

            return angle <= sectorAngle;
        }
    }
}
