/*
 * Creates debug rows in a grid and keeps a named counter behind each row. Create loads the row
 * prefab, adds it to the grid, repositions the grid and attaches a DebugItem starting at 0. Mark
 * adds to that counter and rewrites the row's label.
 */
using UnityEngine;

namespace valriren
{
    public class UI_DebugItem : MonoBehaviour
    {
        public UILabel m_debugLabel = null;
        private DebugItem mItem = null;

        void OnDestroy()
        {
            mItem = null;
        }

        /// <summary>
        /// Does nothing until Create has attached an item. n may be negative to count down.
        /// </summary>
        public void Mark(int n)
        {
            if (mItem != null)
            {
                mItem.value += n;
                m_debugLabel.text = mItem.DisplayString;
            }
        }

        public static UI_DebugItem Create(UIGrid grid, string n, string k) 
        {
            GameObject prefab = AssetsMgr.Load(SiegeConfig.UIPrefab_DebugItem) as GameObject;
            GameObject o = NGUITools.AddChild(grid.gameObject, prefab);
            o.name = prefab.name;
            grid.AddChild(o.transform);
            // Lets the grid lay out the new row.
            grid.repositionNow = true;

            UI_DebugItem item = o.GetComponent<UI_DebugItem>();
            item.mItem = new DebugItem(n, k, 0);
            return item;
        }
    }

    public class DebugItem
    {
        public string name = string.Empty;
        public string key = string.Empty;
        public int value = 0;

        public DebugItem(string n, string k, int v = 0)
        {
            name = n;
            key = k;
            value = v;
        }

        /// <summary>
        /// For example, a name "a", value 3 and key "b" give "a[3]", a newline, then "b".
        /// </summary>
        public string DisplayString
        {
            get
            {
                return name + "[" + value + "]" + "\n" + key;
            }
        }
    }
}
