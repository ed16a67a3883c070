/*
 * Creates, binds and recycles per-unit selection, HP and skill-tip widgets in response to unit
 * lifecycle events. Awake subscribes to UnitManager's global event. On create or owner change,
 * each unit gets selection, skill-tip and HP handlers. On destroy or death, those handlers are
 * removed and the unit's bound widgets are hidden and returned to their pools. Each widget is
 * found through the unit's selectUI, hpUI or skillTipUI field, so an existing widget is rebound
 * rather than a second one being created.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UI_UnitUIManager : MonoBehaviour
    {
        /// <summary>
        /// Wraps one prefab path: the prefab is loaded on the first Create and kept, and instances
        /// come from and go back to PoolUtil.
        /// </summary>
        class UIPool<T>
            where T : UnityEngine.Component
        {
            public UIPool(string path)
            {
                this.path = path;
            }

            public T Create()
            {
                if (prefab == null)
                {
                    prefab = UtilGO.LoadPrefab(path) as GameObject;

                }

                GameObject go = PoolUtil.InstantiateWithPool(prefab);
                // Returns the T component of the pooled instance, or null when the instance has
                // none.
                return go.GetComponent<T>();
            }

            public void Destroy(GameObject go)
            {
                PoolUtil.DestroyWithPool(go);
            }

            UnityEngine.GameObject prefab;
            string path;
        }

        UIPool<UI_UnitSelect> mSelectUIPool;
        UIPool<UI_UnitHp> mHpUIPool;
        UIPool<UI_UnitSkillTip> mSkillTipUIPool;

        public UI_UnitUIManager()
        {
            mHpUIPool = new UIPool<UI_UnitHp>(SiegeConfig.UIPrefab_UnitHp);
            mSkillTipUIPool = new UIPool<UI_UnitSkillTip>(SiegeConfig.UIPrefab_UnitSkillTip);
            mSelectUIPool = new UIPool<UI_UnitSelect>(SiegeConfig.UIPrefab_UnitSelect);
        }


        void Awake()
        {
            UnitManager.OnUnitEventCallback += HandleOnUnitEvent;
        }

        void OnDestroy()
        {
            UnitManager.OnUnitEventCallback -= HandleOnUnitEvent;
            mSelectUIPool = null;
        }

        void HandleOnSelectedStateChanged(BaseUnit u, bool bSel)
        {
            // Reads u.isSelected rather than the bSel argument to choose between binding and
            // releasing.
            if (u.isSelected)
            {
                UI_UnitSelect ui = u.selectUI;
                if (ui == null)
                {
                    ui = mSelectUIPool.Create();
                }
                ui.BindUnit(u);
            }
            else
            {
                CancelSelect(u);
            }
        }

        void CancelSelect(BaseUnit u)
        {
            if (u.selectUI)
            {
                UI_UnitSelect ui = u.selectUI;
                ui.Hide();
                mSelectUIPool.Destroy(ui.gameObject);
            }
        }

        void HandleOnUnitEvent(UnitEventInfo info)
        {

            if (info.unitEvent == UnitEvent.UnitCreate
                || info.unitEvent == UnitEvent.PlayerOwnerChange)
            {
                BaseUnit u = info.sender;
                if (u)
                {
                    // Removing before adding keeps one subscription per handler when a unit sends
                    // a create event and later owner-change events.
                    u.OnSelectedStateChanged -= HandleOnSelectedStateChanged;
                    u.OnShowSkillTip -= HandleOnSkillButtonPressed;

                    if(u.battle)
                        u.battle.OnHpChanged -= HandleOnHpChanged;

                    u.OnSelectedStateChanged += HandleOnSelectedStateChanged;
                    u.OnShowSkillTip += HandleOnSkillButtonPressed;

                    if (u.battle)
                        u.battle.OnHpChanged += HandleOnHpChanged;

                    // Only units owned by the local player keep a line widget. One is loaded when
                    // missing, and one left from an earlier owner is destroyed outright rather
                    // than pooled.
                    if (u.lineUI == null && u.playerOwner && u.playerOwner.isLocalPlayer)
                    {
                        UI_UnitLine.LoadFromPrefab(u);
                    }

                    if (u.lineUI && u.playerOwner && !u.playerOwner.isLocalPlayer)
                    {
                        GameObject.Destroy(u.lineUI.gameObject);
                        u.lineUI = null;
                    }

                }
            }
            else if (info.unitEvent == UnitEvent.UnitDestroy
                    || info.unitEvent == UnitEvent.UnitDead)
            {
                BaseUnit u = info.sender;
                if (u)
                {
                    u.OnSelectedStateChanged -= HandleOnSelectedStateChanged;
                    u.OnShowSkillTip -= HandleOnSkillButtonPressed;

                    if (u.battle)
                        u.battle.OnHpChanged -= HandleOnHpChanged;

                    CancelSelect(u);

                    CancelSkillTip(u);

                    CancelHp(u);
                }
            }
        }

        void HandleOnHpChanged(BaseUnit u, float hp)
        {
            // The handler unsubscribes itself, so the HP widget is bound on the first HP change
            // after a create or owner-change event and is not rebound on later ones.
            if (u.battle)
                u.battle.OnHpChanged -= HandleOnHpChanged;

            if (u)
            {
                UI_UnitHp ui = u.hpUI;
                if (ui == null)
                {
                    ui = mHpUIPool.Create();
                }
                ui.BindUnit(u);
            }
        }

        void CancelHp(BaseUnit u)
        {
            if (u.hpUI)
            {
                UI_UnitHp ui = u.hpUI;
                ui.Hide();
                mHpUIPool.Destroy(ui.gameObject);
            }
        }

        void HandleOnSkillButtonPressed(BaseUnit u, PlayerSkill skill, bool toShow)
        {
            if (!toShow)
            {
                CancelSkillTip(u, skill);
                return;
            }

            // A tip is shown only when the skill can target the unit's owner and the unit is
            // visible; otherwise any tip held for this skill is released.
            if (skill.IsTarget(u.playerOwner) && u.IsVisible)
            {
                ShowSkillTip(u, skill);
            }
            else
            {
                CancelSkillTip(u, skill);
            }
        }

        void CancelSkillTip(BaseUnit u, PlayerSkill skill)
        {
            // The tip goes back to the pool only when Hide(skill) released it from the unit; it
            // stays when another skill owns it.
            if (u.skillTipUI)
            {
                UI_UnitSkillTip ui = u.skillTipUI;
                ui.Hide(skill);
                if (u.skillTipUI != ui)
                    mSkillTipUIPool.Destroy(ui.gameObject);
            }
        }

        void CancelSkillTip(BaseUnit u)
        {
            // Releases the tip whatever skill owns it; used when the unit is destroyed or dies.
            if (u.skillTipUI)
            {
                UI_UnitSkillTip ui = u.skillTipUI;
                ui.Hide();
                mSkillTipUIPool.Destroy(ui.gameObject);
            }
        }

        void ShowSkillTip(BaseUnit u, PlayerSkill skill)
        {
            UI_UnitSkillTip ui = u.skillTipUI;
            if (ui == null)
            {
                ui = mSkillTipUIPool.Create();
            }
            ui.BindUnit(u, skill);
        }
    }
}
