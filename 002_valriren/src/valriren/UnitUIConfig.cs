/*
 * Per-unit UI layout values for the selection circle, health bar and resource icon, with the
 * outpost control excluded from EasyJson.
 */
using System;
using ZenneRex;using ZenneRex.EasyJson;
using UnityEngine;
namespace valriren
{
    [Serializable]
    public class UnitUIConfig
    {
        [EasyJsonExclude]
        public UI_DB_OutpostPoints outpostPoints; // 前哨站专用控件
        public Vector3 selectedCenter = Vector3.zero; // 选中框中心偏移
        public float selectedRadius = 50; // 选中框半径
        /// <summary>
        /// The x offset of -35 is minus half of hpSize's 70 width.
        /// </summary>
        public Vector3 hpCenter = new Vector3(-35, 64, 0); // 血条中心
        public Vector3 hpSize = new Vector3(70, 10, 0); // 血条大小
        public Vector3 resIconPos = new Vector3(0, 150, 0); // 资源图标位置
    }
}
