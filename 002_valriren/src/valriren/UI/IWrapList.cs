/*
 * List adaptation timing, plus two list-source interfaces. IUIList supplies a count and builds
 * items; IWrapList supplies the prefab, item size, cell count and hooks for item update, move and
 * click.
 */
using UnityEngine;
namespace valriren.UI
{
    public enum AdapteMode
    {
        OnAwake,
        OnStart,
    }
} // namespace valriren.UI
namespace valriren.UI.Framework
{
    public interface IUIList
    {
        int Count();
        GameObject AddItem(GameObject parent, int index, int realIndex);
    }



    public interface IWrapList
    {
        GameObject ItemPrefab();
        int ItemWidth();
        int ItemHeight();
        int CellNumber();
        int Count();
        /// <summary>
        /// Both indices are passed, wrapIndex and realIndex, so an implementer can tell a reused
        /// item's slot from its position in the data.
        /// </summary>
        void UpdateItem(GameObject go, int wrapIndex, int realIndex);
        void OnMove();
        void OnItemClick(object item);
        bool isAdapteContent();
    }
} // namespace valriren.UI.Framework
