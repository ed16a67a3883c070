/*
 * Scales this object once, on its first RealUpdate call, by the unit's body radius divided by a
 * standard radius of 60. A unit with radius 90 makes it 1.5 times larger.
 */
using UnityEngine;

namespace valriren
{
    public class AutoScaleByUnitSize : PvpBehaviour
    {
        private float standardBodySize = 60.0f;
        private bool scaleOnce = true;

        private float scaleFactor
        {
            get
            {
                // Looks for the unit on this object, then on its parent. With no unit, or a unit
                // with no battle, the factor is 1.
                BaseUnit drivenUnit = UnitManager.GetUnit(gameObject);
                if (drivenUnit == null && transform.parent != null)
                    drivenUnit = UnitManager.GetUnit(transform.parent.gameObject);
                if (drivenUnit == null || drivenUnit.battle == null)
                    return 1.0f;
                return drivenUnit.bodyRadius / standardBodySize;
            }
        }

        protected override void RealUpdate()
        {
            if (scaleOnce == false)
                return;
            Vector3 scale = this.transform.localScale;
            this.transform.localScale = scale * scaleFactor;
            scaleOnce = false;
        }

        /// <summary>
        /// Scales by the given object's unit instead and clears scaleOnce, so RealUpdate then skips
        /// its own scaling. It does nothing when that object has no unit with a battle.
        /// </summary>
        private void AttachToObject(GameObject attachObj)
        {
            BaseUnit attachUnit = UnitManager.GetUnit(attachObj);
            if (attachUnit == null || attachUnit.battle == null)
                return;
            float newScale = attachUnit.bodyRadius / standardBodySize;
            this.transform.localScale = this.transform.localScale * newScale;
            scaleOnce = false;
        }
    }
}
