using UnityEngine;

namespace valriren
{
    /// <summary>
    /// What heals: units and the heal component. The heal task checks the target with
    /// IsValidHealTarget and IsInHealRange, heals it each update and stops with StopHeal.
    /// </summary>
    public interface IHeal
    {
        void Heal(GameObject target);
        void StopHeal();
        bool IsValidHealTarget(GameObject target);
        bool IsInHealRange(GameObject target);
    }

    /// <summary>
    /// Marks the units of the battle, beside the buildings and level elements that are also
    /// BaseUnits.
    /// </summary>
    public interface IUnit
    {
    }
}
