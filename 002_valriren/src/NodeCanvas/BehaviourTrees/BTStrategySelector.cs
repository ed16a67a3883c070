/*
 * Composite that picks one child at random, with a chance in proportion to its blackboard-backed
 * weight, and keeps running that child while the selection is held. childWeights stays
 * index-aligned with outConnections: a weight of 1 is inserted on each new connection and removed
 * on disconnect. Local graphs draw with Unity's Random, and other graphs draw with PseudoRandom.
 */
#pragma warning disable 414


using UnityEngine;
using System.Collections.Generic;
using NodeCanvas.Variables;


namespace NodeCanvas.BehaviourTrees{

	/// <summary>
	/// A Strategy selector is doing the same task as Probabilistic Selector, but is designed for customized and dynamic weight.
	/// </summary>
	[Name("Strategy Selector")]
	[Category("Composites")]
	[Description("Select a Strategy to execute based on it's chance to be selected ")]
	[Icon("ProbabilitySelector")]
	[AddComponentMenu("")]
	public class BTStrategySelector : BTComposite {

        [SerializeField]
		private List<BBFloat> childWeights = new List<BBFloat>();
		
		protected int selectedIndex = -1;

		protected bool hasSelected {
			// True only when selectedIndex points inside childWeights; -1 means nothing has been
			// chosen yet.
			get { return selectedIndex >= 0 && selectedIndex <= childWeights.Count - 1; }
		}

		public override string name{
			get {return string.Format("<color=#b3ff7f>{0}</color>", base.name); }
		}

		public override void OnParentConnected(int index) {
			// New children start at weight 1, bound to the graph blackboard, so an unedited set of
			// children is chosen uniformly.
			childWeights.Insert(index, new BBFloat{value = 1, bb = graphBlackboard});
			UpdateNodeBBFields(graphBlackboard);
		}

		public override void OnParentDisconnected(int index) {
			childWeights.RemoveAt(index);
		}

		protected override void OnCreate() {
			base.OnCreate();
			selectedIndex = -1;
			childWeights = new List<BBFloat>();
		}

		public override void OnGraphStarted(){
			OnReset();
		}

		protected override Status OnExecute(Component agent, Blackboard blackboard){
			// The selection is made once and reused on later ticks until selectedIndex is reset.
			if (!hasSelected) {
				selectedIndex = SelectStrategy();
			}

			if (hasSelected) {
				status =  outConnections[selectedIndex].Execute(agent, blackboard);
				return status;
			}
			return Status.Failure;
		}

        protected int SelectStrategy()
        {
            float randomPick = 0;
            float totalWeight = CalTotalWeight();
            if (graph._local)
            {
                randomPick = Random.Range(0f, totalWeight);
            }
            else
            {
                randomPick = PseudoRandom.Range(0f, totalWeight);
            }
            int selectIndex = 0;
            for (int i = 0; i < outConnections.Count; ++i)
            {
                // Walks the cumulative weights: with weights 1, 2, 1 (total 4), a pick of 2.5
                // passes child 0 (leaving 1.5) and then lands on child 1 because 1.5 < 2.
                if (randomPick >= childWeights[i].value)
                {
                    randomPick -= childWeights[i].value;
                }
                else
                {
                    selectIndex = i;
                    break;
                }
            }
            // Falls back to 0 when the pick never lands, for example when every weight is 0 and
            // the pick is 0.
            return selectIndex;
        }

        protected float CalTotalWeight()
        {
            float totalWeight = 0;
            foreach (var weight in childWeights)
            {
                totalWeight += weight.value;
            }
            return totalWeight;
        }
    }
}
