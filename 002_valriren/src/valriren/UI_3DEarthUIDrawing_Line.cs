/*
 * Draws one flat rectangle in the graphic's color, with opposite corners corner1 and corner2 in
 * local UI units. OnPopulateMesh builds the four vertices through _OnFillVBO and hands them to a
 * VertexHelper as one quad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace valriren
{
    public class UI_3DEarthUIDrawing_Line : Graphic
    {
        /// <summary>
        /// With the defaults both corners have x 0, so the rectangle has zero width. Setting
        /// corner1 (0, 0) and corner2 (100, 2) gives a 100 by 2 strip.
        /// </summary>
        public Vector2 corner1 = new Vector2(0, 1);
        public Vector2 corner2 = new Vector2(0, 0);

        protected void _OnFillVBO(List<UIVertex> vbo)
        {
            vbo.Clear();
            var vert = UIVertex.simpleVert;
            // left-bottom
            vert.position = new Vector2(corner1.x, corner1.y);
            vert.color = color;
            vbo.Add(vert);
            // left-top
            vert.position = new Vector2(corner1.x, corner2.y);
            vert.color = color;
            vbo.Add(vert);
            // right-top
            vert.position = new Vector2(corner2.x, corner2.y);
            vert.color = color;
            vbo.Add(vert);
            // right-bottom
            vert.position = new Vector2(corner2.x, corner1.y);
            vert.color = color;
            vbo.Add(vert);
        }

        protected override void OnPopulateMesh(Mesh toFill)
        {
            var vbo = new List<UIVertex>();
            _OnFillVBO(vbo);
            using (var helper = new VertexHelper())
            {
                UIVertex[] temp = new UIVertex[4];
                // Vertices are taken four at a time; _OnFillVBO supplies exactly four, so one quad
                // is added.
                for (int i = 0; i < vbo.Count; i += 4)
                {
                    vbo.CopyTo(i, temp, 0, 4);
                    helper.AddUIVertexQuad(temp);
                }
                helper.FillMesh(toFill);
            }
        }
    }
}
