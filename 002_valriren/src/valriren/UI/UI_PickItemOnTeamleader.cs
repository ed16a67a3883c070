/*
 * A list cell for the team-leader pick list that stores the string bound to it. The static Prefab,
 * Width and Height members are read by UI_PickListOnTeamleader to build its cells.
 */
namespace valriren.UI
{
    using UnityEngine;

    public class UI_PickItemOnTeamleader : UI_PickItem
    {
        private string mData;

        public override string ToString()
        {
            return string.Format("[UI_PickItemOnTeamleader: {0}]", this.mData);
        }

        public override void BindData(object data, UI_PickList pickList, int realIndex)
        {
            base.BindData(data, pickList, realIndex);
            // The cast requires the data to be a string or null; any other type throws
            // InvalidCastException. UI_PickListOnTeamleader supplies strings.
            this.mData = (string) data;
        }

        public static GameObject Prefab
        {
            get
            {
                // Loads the asset on every read. The as cast yields null if the loaded asset is
                // not a GameObject.
                return (AssetsMgr.Load("UI/Battle/PickTeamLeaderItem") as GameObject);
            }
        }

        public static int Width
        {
            get
            {
                return 200;
            }
        }

        public static int Height
        {
            get
            {
                return 200;
            }
        }
    }
}
