/*
 * Recycled list cell whose write-only Visible toggles its GameObject only when the active state
 * actually changes.
 */
using UnityEngine;

namespace valriren.UI.Framework
{
    public class UIWrapItem : MonoBehaviour
    {
        public bool Visible
        {
            set
            {
                if(value == gameObject.activeSelf)
                {
                    return;
                }

                gameObject.SetActive(value);
            }
        }
    }
}
