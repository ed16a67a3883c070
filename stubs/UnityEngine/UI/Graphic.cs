// Stand-in for Unity UI's Graphic: keeps its colour; no canvas draws it.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        protected virtual void OnPopulateMesh(Mesh m)
        {
        }
    }
}
