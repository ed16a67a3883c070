/*
 * Gathers every unit registered under the tag named after the chosen camp and calls Die on each
 * unit's battle component, then ends. The info line shows the camp in green.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using NodeCanvas.Variables;
using System.Collections.Generic;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/Unit")]
    [Name("Kill Units By Camp")]
    public class Action_KillUnitsByCamp : ActionTask {

        public SiegeCamp camp = SiegeCamp.PlayerAI;
        public bool OnlyInScreen = false;

        public Action_KillUnitsByCamp() { }

        protected override string OnInit() {
            return base.OnInit();
        }
        protected override string info {
            get {
                return string.Concat("Kill Units [ <color=#00ff00ff>", camp, "</color> ]");
            }
        }
        protected override void OnExecute() {
            List<BaseUnit> units = new List<BaseUnit>();
            // The camp enum's name serves as the tag, so camp names must match the tags units are
            // registered with. For example, PlayerAI looks up the tag "PlayerAI".
            UnitManager.GetUnitsByTag<BaseUnit>(camp.ToString(), ref units);
            for (int i = 0; i < units.Count; i++) {
                BaseUnit u = units[i];
                if (u) {
                    BattleComponent battle = u.GetComponent<BattleComponent>();
                    if (battle) {
                        // Die is called without setting destroyOnDead, unlike the timed kill
                        // actions.
                        battle.Die();
                        battle = null;
                    }
                }
            }
            EndAction();
        }
    }
}
