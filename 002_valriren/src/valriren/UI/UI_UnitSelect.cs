using UnityEngine;

namespace valriren.UI
{
    /// <summary>
    /// Selection marker under a selected unit. BindUnit attaches it to the unit and registers it
    /// as the unit's selectUI; Hide undoes both so the pool can hand it out again.
    /// </summary>
    public class UI_UnitSelect : MonoBehaviour
    {
        BaseUnit m_unit;

        public void BindUnit(BaseUnit unit)
        {
            m_unit = unit;
            if (unit)
            {
                transform.parent = unit.unitTransform;
                transform.localPosition = Vector3.zero;
                unit.selectUI = this;
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Draws the marker in the sorting layer of the unit's sprite.
        /// </summary>
        public void SetSortingLayer(string layerName)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.sortingLayerName = layerName;
            }
        }

        public void Hide()
        {
            if (m_unit)
            {
                m_unit.selectUI = null;
                transform.parent = null;
                m_unit = null;
            }
        }
    }
}
