using UnityEngine;

namespace valriren
{
    /// <summary>
    /// One tab of the tech center: units, mines (traps) or skills. The cells of the list read the
    /// kind of their entries from it.
    /// </summary>
    public class UI_TechCenterTab : MonoBehaviour
    {
        public UI_UnitType Type;
    }
}
