/*
 * Shuffles the world positions of a list of transforms by swapping each entry with a randomly
 * chosen one. The same index swaps are applied to every list in relativeTransformList, so linked
 * objects move in step. The index comes from Unity's random when IsLocal is true and from
 * PseudoRandom otherwise.
 */
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/Game")]
    [Name("Shuffle")]
    public class Action_Shuffle : ActionTask {

        public List<Transform> transformList = new List<Transform>();

        public List<List<Transform>> relativeTransformList = new List<List<Transform>>();

        public Action_Shuffle() { }

        protected override string info { get { return "Shuffle Transforms:" + transformList.Count; } }

        protected override void OnExecute() {
            ShuffleAll();
            EndAction();
        }

        void ShuffleAll() {
            // i holds the count, and each index is paired with a random index in [0, count), which
            // may be itself and then swaps nothing. For example, with 3 transforms, index 0 might
            // swap with 2, then index 1 with 0.
            for (int i = transformList.Count, index = 0; index < i; index++) {
                if (transformList[index] == null) { continue; }
                int random;
                if (IsLocal) {
                    random = UnityEngine.Random.Range(0, i);
                } else {
                    random = PseudoRandom.Range(0, i);
                }
                // A null at either end skips the step for the companion lists too, which keeps
                // them aligned with the main list.
                if (transformList[random] == null) { continue; }
                //当前的 和其他的交换坐标
                SwapPosition(transformList[index], transformList[random]);
                foreach (var trs in relativeTransformList) {
                    // Each companion list needs at least as many entries as transformList, or this
                    // indexing throws.
                    SwapPosition(trs[index], trs[random]);
                }
            }

        }

        void SwapPosition(Transform t1, Transform t2) {
            // Only world positions are exchanged; rotation and scale stay with each transform.
            Vector3 pos = t1.position;
            t1.position = t2.position;
            t2.position = pos;
        }


    }
}
