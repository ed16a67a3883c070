// Stand-in for Unity's UIVertex: one vertex of a UI mesh.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        /// <summary>A white vertex at the origin.</summary>
        public static UIVertex simpleVert
        {
            get
            {
                var v = new UIVertex();
                v.color = new Color32(255, 255, 255, 255);
                return v;
            }
        }
    }
}
