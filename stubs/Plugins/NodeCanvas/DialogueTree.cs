// Stand-in for NodeCanvas's dialogue trees: a dialogue tree has no statements here (graph assets are not read), so a started dialogue ends at its first update.
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    public class DialogueTree : Graph
    {
        public enum EndState
        {
            Success,
            Failure,
            Challenge
        }

        public EndState endState = EndState.Success;

        protected override void OnGraphUpdate()
        {
            StopGraph();
        }
    }

    public class DialogueActor : MonoBehaviour
    {
    }
}
