/*
 * Abstract list source: reports an item count and creates the item for an index.
 */
using UnityEngine;

namespace valriren.UI.Framework
{
    public abstract class UIListController : MonoBehaviour
    {
        public abstract int Count();
        public abstract GameObject AddItem(GameObject parent, int index);
    }
}
