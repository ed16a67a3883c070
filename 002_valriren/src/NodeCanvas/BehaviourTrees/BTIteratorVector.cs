/*
 * Decorator that runs its child once per element of a blackboard vector list, writing the element
 * to `current` before each run. Each finished child run moves the index on by one and reports
 * Running, until the last element or the maxIteration cap is reached; then the child's status is
 * passed through. FirstSuccess and FirstFailure end the loop early with that status. currentIndex
 * is kept across resets unless resetIndex is set or the loop had reached its end.
 */
using NodeCanvas.Variables;
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using NodeCanvas;

namespace NodeCanvas.BehaviourTrees
{
	[Name("Iterate Vectors")]
	[Category("Decorators")]
	[Description("Iterate a game object list and execute the child node for each object in the list. Keeps iterating until the Termination Condition is met or the whole list is iterated and return the child node status")]
	[AddComponentMenu("")]
	[Icon("List")]
	public class BTIteratorVector : BTDecorator {

		public enum TerminationConditions { FirstSuccess, FirstFailure, None }

		public TerminationConditions terminationCondition = TerminationConditions.None;
		public bool resetIndex = true;
		public BBVectorList list = new BBVectorList();
		public BBVector current = new BBVector();
		public BBInt maxIteration = new BBInt();

		int currentIndex;

		protected override Status OnExecute(Component agent, Blackboard blackboard){

			if (decoratedConnection == null){
				return Status.Resting;
			}	

            if(list.value == null || list.value.Count == 0)
            {
                return Status.Failure;
            }

            current.value = list.value[currentIndex];

			status = decoratedConnection.Execute(agent, blackboard);
			if (status == Status.Success && terminationCondition == TerminationConditions.FirstSuccess) {
				return Status.Success;
			}

			if (status == Status.Failure && terminationCondition == TerminationConditions.FirstFailure ) {
				return Status.Failure;
			}

			if (status != Status.Running){

				// With a 5-element list and maxIteration 3, the child runs for indices 0, 1 and 2,
				// and the status from index 2 is returned. A maxIteration of 0 or below never
				// matches, so only the list length ends the loop.
				if (currentIndex == list.value.Count-1 || currentIndex == maxIteration.value - 1){
					return status;
				} else {
					// The child connection is reset so it starts fresh on the next element, and
					// Running makes the tree come back for that element.
					decoratedConnection.ResetConnection();
					currentIndex ++;
					return Status.Running;				
				}

			}

			return status;
		}

		protected override void OnReset(){
            if (list.value == null || list.value.Count == 0) {
                return ;
            }
            // With resetIndex off, an interrupted or early-terminated loop resumes at the element
            // it stopped on, while a finished pass still rewinds to 0.
            if (resetIndex || currentIndex == list.value.Count - 1 || currentIndex == maxIteration.value - 1) {
                currentIndex = 0;
            }
		}
	}
}//END NAMESPACE
