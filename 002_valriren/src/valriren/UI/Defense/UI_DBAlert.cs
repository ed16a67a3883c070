/*
 * Base for defense-building alert dialogs; on awake it caches the UI_Defense singleton in
 * mDefenseUI for subclasses.
 */
using UnityEngine;

namespace valriren.UI.Defense
{
    public class UI_DBAlert : Framework.External.UICustomAlert
    {
        protected UI_Defense mDefenseUI;
        protected BaseUnit mUnit;

        protected override void OnAwake()
        {
            base.OnAwake();

            mDefenseUI = UI_Defense.Instance;
        }
    }
}
