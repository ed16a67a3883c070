/*
 * Heals the blackboard target and every object in the target list once, using the agent unit's
 * battle data as the source, then succeeds.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
namespace valriren
{
    [Name("HealOnce")]
    [Category("#Siege.Skill")]
    public class Action_HealOnce : UnitActionTask
    {
        public BBGameObject target = new BBGameObject();
        public BBGameObjectList targetList = new BBGameObjectList();
        protected override string info
        {
            get  {
                if (target != null && !string.IsNullOrEmpty(target.dataName))  {
                    return string.Format("Heal [{0}]", target.dataName);
                }
                if (targetList != null && targetList.value != null) {
                    return string.Format("Heal [{0}]", targetList.dataName);
                }
                return "Heal Null";
            }
        }

        /// <summary>
        /// One HitInfo is reused for every heal and is set up again with source and receiver before
        /// each call.
        /// </summary>
        private HitInfo hitinfo = new HitInfo();

        protected override void OnExecute()
        {
            if (target!=null && target.value!=null) {
                Heal(target.value);
            }
            // The single target and the list are both processed, so an object present in both is
            // healed twice.
            if (targetList!=null && targetList.value!=null) {
                foreach(GameObject g in targetList.value) {
                    Heal(g);
                }
            }
            EndAction(true);
        }
        protected void Heal(GameObject go) {
            Unit u = UnitManager.GetUnit(go) as Unit;
            // Objects without a valid Unit or without battle data are skipped without notice.
            if (!UtilGO.isValid(u) || u.battle==null){
                return;
            }
            hitinfo.InitParam(agentUnit.battle, u.battle);
            u.battle.GetHeal(hitinfo);
        }
    }


}
