/*
 * Moves every Renderer on this object and its children, inactive ones included, onto the
 * sortingLayerName layer at Start, but only when setSortingLayer is set.
 */
using UnityEngine;
namespace valriren
{
    public class SetSortingLayer : MonoBehaviour
    {
        public bool setSortingLayer = true;
        public string sortingLayerName = string.Empty;
		// Use this for initialization
		void Start ()
        {
            Renderer[] spriteList = GetComponentsInChildren<Renderer>(true);
            if (setSortingLayer)
                SetLayer(sortingLayerName, spriteList);
		}

        /// <summary>
        /// Null or empty arrays are ignored and null entries are skipped, so callers can pass any
        /// set of renderers.
        /// </summary>
        public void SetLayer(string sortingLayerName, Renderer[] renderers)
        {
            if (renderers == null || renderers.Length == 0)
                return;

            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                if ( r == null ) {
                    continue;
                }
                r.sortingLayerName = sortingLayerName;
            }
        }
    }
}
