using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Make this object's scaling match the Unit size.
    /// It would be better, in principle, to override this
    /// in the Blood effect, but that's a lot of work to 
    /// create prefab parameter overides in their various
    /// levels, so we're attaching again.
    /// </summary>
    [AddComponentMenu("")]
    public class ScaleByUnitSize : PvpBehaviour
    {
        float standardBodySize = 50f;
        bool scaleOnce = true;
        /// <summary>
        /// Ratio of the unit's body radius to 50, e.g. radius 75 gives 1.5. Falls back to 1 when no
        /// unit is found on this object or its parent, or when the unit has no battle.
        /// </summary>
        float scaleFactor
        {
            get
            {
                BaseUnit unit = UnitManager.GetUnit(gameObject);
                if (unit == null && transform.parent != null)
                {
                    unit = UnitManager.GetUnit(transform.parent.gameObject);
                }
                if ((unit == null) || (unit.battle == null))
                {
                    return 1.0f;
                }
                return unit.bodyRadius / standardBodySize;
            }

        }
        /// <summary>
        /// Multiplies the current scale, so it must run once only; scaleOnce stops repeated growth
        /// on later updates.
        /// </summary>
        protected override void RealUpdate()
        {
            if (scaleOnce != true)
            {
                return;
            }
            Vector3 old = this.transform.localScale;
            this.transform.localScale = old * scaleFactor;
            scaleOnce = false;
        }

        /// <summary>
        /// Scales straight from the given object's unit. When no unit or battle is found, scaleOnce
        /// stays set so RealUpdate can still scale later.
        /// </summary>
        void AttachToObject(GameObject attachObj)
        {
            BaseUnit unit = UnitManager.GetUnit(attachObj);
            if ((unit == null) || (unit.battle == null))
            {
                return;
            }
            float scale = unit.bodyRadius / standardBodySize;
            this.transform.localScale = this.transform.localScale * scale;         
            scaleOnce = false;            
        }
    }
}
