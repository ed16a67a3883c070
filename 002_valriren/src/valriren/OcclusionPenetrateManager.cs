/*
 * Keeps a grid over a world rectangle that counts how many occluding bounds cover each cell, with
 * square cells of OcclusionGridSize. refreshInfo must run first: it sets the column and row
 * counts, centers maskRect on the given rectangle and allocates a zeroed MaskList. addBoundsMask
 * adds 1 to every cell a bounds overlaps, and getMask reads a cell's count, where 0 means nothing
 * covers it. Cells are stored row by row, at index x + width * y, and the helpers convert between
 * world positions, cell coordinates and that flat index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 遮挡穿透 管理器
    /// </summary>
    public class OcclusionPenetrateManager : LevelSingleton<OcclusionPenetrateManager>
    {
        /// <summary>
        /// 大小42
        /// </summary>
        public static readonly float OcclusionGridSize = 42f;

        /// <summary>
        /// Reused for every getRectangleList call, which clears it first, so a caller needs to copy
        /// the result before the next call.
        /// </summary>
        private List<int> listTool = new List<int>();

        /// <summary>
        /// 显示 用
        /// </summary>
        public List<Bounds> testBoundsList = new List<Bounds>();

        /// <summary>
        /// One cover count per cell, stored row by row; refreshInfo replaces it with a zeroed
        /// array.
        /// </summary>
        [HideInInspector]
        public ushort[] MaskList;
        [HideInInspector]
        public int width;
        [HideInInspector]
        public int height;
        /// <summary>
        /// The grid's world rectangle, rounded up to whole cells and centered on the rectangle
        /// given to refreshInfo.
        /// </summary>
        [HideInInspector]
        public Rect maskRect;

        /// <summary>
        /// 刷新 信息 和 清除mask数据 ！！
        /// </summary>
        public void refreshInfo(Rect rect)
        {
            // Example: a rectangle 100 wide gives CeilToInt(100 / 42) = 3 columns, so the mask is
            // 126 wide and reaches 13 units past each side of the rectangle.
            width = Mathf.CeilToInt(rect.width / OcclusionGridSize);
            height = Mathf.CeilToInt(rect.height / OcclusionGridSize);
            maskRect.width = OcclusionGridSize * width;
            maskRect.height = OcclusionGridSize * height;
            maskRect.center = rect.center;
            MaskList = new ushort[width * height];
        }

        /// <summary>
        /// 获得mask点的索引
        /// </summary>
        public int getMaskIndex(Vector2 pos)
        {
            return getMaskIndex(new Vector3(pos.x, pos.y));
        }

        /// <summary>
        /// No range check; the index must be between 0 and MaskList.Length - 1.
        /// </summary>
        public ushort getMask(int index)
        {
            return MaskList[index];
        }

        /// <summary>
        /// 获取某格子 是否显示 的信息 - 可以显示 返回0 其他 返回 遮挡物个数
        /// </summary>
        public ushort getMask(Vector3 pos)
        {
            // Positions outside the grid are clamped to the nearest edge cell, so once refreshInfo
            // has run this reads an existing cell.
            return getMask(getIndex(pos));
        }

        /// <summary>
        /// Distance from the grid's left edge, limited to the range 0 to maskRect.width.
        /// </summary>
        float clampOffsetX(float worldX)
        {
            return Mathf.Max(0, Mathf.Min(worldX - maskRect.xMin, maskRect.width));
        }
        float clampOffsetY(float worldY)
        {
            return Mathf.Max(0, Mathf.Min(worldY - maskRect.yMin, maskRect.height));
        }

        /// <summary>
        /// 获得mask点的索引
        /// </summary>
        public int getMaskIndex(Vector3 pos)
        {
            // Unlike getIndex(Vector3), this returns -1 for a point outside the grid instead of
            // clamping it; Rect.Contains uses only x and y.
            if (!maskRect.Contains(pos)) return -1;

            float offsetX = clampOffsetX(pos.x);
            float offsetY = clampOffsetY(pos.y);
            int ix = Mathf.FloorToInt(offsetX / OcclusionGridSize);
            int iy = Mathf.FloorToInt(offsetY / OcclusionGridSize);

            return getIndex(ix, iy);
        }

        /// <summary>
        /// 获得世界坐标  的 在mask中的 索引 xy
        /// </summary>
        public void getIndex(Vector2 pos, out int x, out int y)
        {
            Vector2 outsidePos = pos;
            if (!maskRect.Contains(outsidePos))
            {
                // A point outside the grid is first pulled onto its border.
                outsidePos.x = Mathf.Clamp(pos.x, maskRect.xMin, maskRect.xMax);
                outsidePos.y = Mathf.Clamp(pos.y, maskRect.yMin, maskRect.yMax);
            }

            float offsetX = clampOffsetX(outsidePos.x);
            float offsetY = clampOffsetY(outsidePos.y);
            x = Mathf.FloorToInt(offsetX / OcclusionGridSize);
            y = Mathf.FloorToInt(offsetY / OcclusionGridSize);
            // A point exactly on the right or top edge floors to width or height. Example: an
            // offset of 126 on a 3-column grid gives 3, which is clamped to 2.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);

        }
        public void getIndex(Vector3 pos, out int x, out int y)
        {
            getIndex(new Vector2(pos.x, pos.y), out x, out y);
        }
        /// <summary>
        ///获得坐标 联合 为一维数组索引
        /// </summary>
        public int getIndex(int x, int y)
        {
            // Row-major: with width 3, cell (2, 1) is 2 + 3 * 1 = 5.
            return width * y + x;
        }

        /// <summary>
        ///获得mask点的在一维数组的索引
        /// </summary>
        public int getIndex(Vector3 pos)
        {
            int x = -1;
            int y = -1;

            getIndex(pos, out x, out y);

            return getIndex(x, y);
        }

        /// <summary>
        /// 获得大索引 的 世界坐标
        /// </summary>
        public Vector3 getPos(int index)
        {
            // Returns the center of the cell, or Vector3.zero when the index is outside MaskList.
            int x = -1;
            int y = -1;
            getIndex(index, out x, out y);
            if (x == -1 || y == -1)
            {
                return Vector3.zero;
            }
            else
            {
                // Example: x = 1 gives 1 * 42 + 21 = 63 past the grid's left edge.
                float offsetX = x * OcclusionGridSize + OcclusionGridSize / 2;
                float offsetY = y * OcclusionGridSize + OcclusionGridSize / 2;
                return new Vector3(maskRect.xMin + offsetX, maskRect.yMin + offsetY);
            }
        }

        /// <summary>
        /// 获得大索引 的 屏幕坐标
        /// </summary>
        public void getIndex(int index, out int x, out int y)
        {
            // Turns a flat index back into column and row; an index outside MaskList gives (-1,
            // -1).
            if (MaskList.Length <= index || 0 > index)
            {
                x = -1;
                y = -1;
            }
            else
            {
                // Index 5 with width 3 gives y = 1 and x = 5 - 3 = 2.
                y = Mathf.FloorToInt(index / width);
                x = index - y * width;
            }

        }

        /// <summary>
        /// 屏幕矩形 占的 格子列表 
        /// </summary>
        public List<int> getRectangleList(Rect rect)
        {
            //左上
            int xStart = -1;
            int yStart = -1;
            // The corners go through the clamping getIndex, so a rectangle partly outside the grid
            // is cut to the grid's edge cells, and the loops cover the inclusive range between the
            // two corner cells.
            getIndex(rect.min, out xStart, out yStart);
            if (xStart == -1) xStart = 0;
            if (yStart == -1) yStart = 0;

            //右下
            int xEnd = -1;
            int yEnd = -1;
            getIndex(rect.max, out xEnd, out yEnd);
            if (xEnd == -1) xEnd = width - 1;
            if (yEnd == -1) yEnd = height - 1;
            listTool.Clear();
            for (int i = yStart; i <= yEnd; i++)
            {
                for (int j = xStart; j <= xEnd; j++)
                {
                    listTool.Add(getIndex(j, i));
                }
            }

            return listTool;
        }

        /// <summary>
        /// Only x and y of the bounds are used; each cell the box overlaps, edge cells included,
        /// gains 1 for every call.
        /// </summary>
        public void addBoundsMask(Bounds bounds)
        {
            List<int> maskList = getRectangleList(new Rect(new Vector2(bounds.min.x, bounds.min.y), new Vector2(bounds.size.x, bounds.size.y)));
            for (int i = 0; i < maskList.Count; i++)
            {
                MaskList[maskList[i]] = (ushort)(MaskList[maskList[i]] + 1);
            }
        }

        /// <summary>
        /// Draws a translucent cube for each covered cell, then the test bounds. MaskList must
        /// already be allocated by refreshInfo.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.white * 0.9f;
            //画 mask 总数组
            for (int i = 0; i < MaskList.Length; i++)
            {
                Vector3 pos = getPos(i);
                Gizmos.color = Color.blue * 0.3f;
                if (MaskList[i] > 0)
                {
                    Gizmos.DrawCube(pos, Vector3.one * OcclusionGridSize);
                }
            }

            //画 测试数据 - 显示
            for (int i = 0; i < testBoundsList.Count; i++)
            {
                Gizmos.color = Color.white * 0.8f;
                Bounds bounds = testBoundsList[i];
                Gizmos.DrawCube(bounds.center, testBoundsList[i].size);
            }
        }
    }
}
