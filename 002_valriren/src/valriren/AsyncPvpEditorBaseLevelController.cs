/*
 * Editor variant of the async PvP level: it disables fog of war once loaded, and its empty
 * CheckGameOver means the game never ends.
 */
using UnityEngine;

namespace valriren {
    public class AsyncPvpEditorBaseLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        public override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            LevelSingleton<FOWSystem>.Instance.isActive = false;
        }

        protected override void CheckGameOver()
        {
        }

        #endregion
    }
}
