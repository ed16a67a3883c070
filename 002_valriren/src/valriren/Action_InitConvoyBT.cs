/*
 * Stores the node list of an assigned tween path in a blackboard vector list named wayPoints. It
 * logs a message instead when no path is assigned, and it reports success either way.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using NodeCanvas.Variables;
using ZenneRex;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/BehaviourTree")]
    [Name("Init Convoy BehaviourTree")]
    public class Action_InitConvoyBT : ActionTask {

        public BBVectorList wayPoints;

        public UGTweenPath path;

        public Action_InitConvoyBT() { }

        protected override string info { get { return "Init Convoy"; } }
        protected override string OnInit() {
            return base.OnInit();
        }

        protected override void OnExecute() {
            if (null == path) {
                UniLog.Log("Init Convoy BehaviourTree Failed , Path = null");
            }
            else {
                // Later tasks that read wayPoints from the blackboard see these path nodes.
                wayPoints.value = path.nodes;
            }
            EndAction(true);
        }

    }
}
