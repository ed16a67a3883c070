/*
 * Fills a pick list with the strings "0" to "16" (0x11 entries) and lays them out with a
 * CellNumber of 2. Cells use the prefab and 200×200 size from UI_PickItemOnTeamleader. The data is
 * filled in OnAwake and loaded into the cells in OnStart.
 */
namespace valriren.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    public class UI_PickListOnTeamleader : UI_PickList
    {
        protected override void OnAwake()
        {
            base.OnAwake();
            // Replaces the empty list that base.OnAwake created.
            this.mDataList = new List<object>();
            for (int i = 0; i < 0x11; i++)
            {
                this.mDataList.Add(i.ToString());
            }
        }

        public override int CellNumber()
        {
            return 2;
        }

        public override GameObject ItemPrefab()
        {
            return UI_PickItemOnTeamleader.Prefab;
        }

        public override int ItemWidth()
        {
            return UI_PickItemOnTeamleader.Width;
        }

        public override int ItemHeight()
        {
            return UI_PickItemOnTeamleader.Height;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs after OnAwake has filled mDataList, so the first layout sees all the entries.
            this.ReloadData();
        }
    }
}
