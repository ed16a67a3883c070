/*
 * Kills a whole list of units as a camera sequence. It spawns a fog revealer and moves the camera
 * to an optional cameraTarget, waits FinalMoveTime plus DelayToKill, and kills every non-null
 * listed unit. It then waits DelayAfterKill and ends. The list is cleared and set to null after
 * the kill and again on stop, so any later run finds nothing to kill.
 */
using System.Collections;
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/Unit")]
    [Name("Kill Units")]
    public class Action_KillUnits : Action_CameraBase {

        public Vector2 range = new Vector2(300f, 300);

        public float DelayToKill = 1.5f;

        public float DelayAfterKill = 2.0f;

        public List<BattleComponent> units = new List<BattleComponent>();

        public GameObject cameraTarget;

        private GameObject fowGO;

        public Action_KillUnits() { }

        protected override void OnExecute() {
            // Unlike the single-unit version, the coroutine starts even with an empty list; both
            // waits still run before the action ends.
            StartCoroutine(process());
        }

        IEnumerator process() {
            CreateFOWRevealer();
            CameraMove();

            yield return new WaitForSeconds(FinalMoveTime + DelayToKill);
            Kill();
            yield return new WaitForSeconds(DelayAfterKill);

            EndAction();
        }

        protected override void OnStop() {
            if (fowGO) { GameObject.Destroy(fowGO); }
            // Stopping drops the list, so a Kill step that runs after this finds null and does
            // nothing.
            if (null != units) {
                units.Clear();
                units = null;
            }
            base.OnStop();
        }

        /// <summary> 覆盖迷雾 </summary>
        void CreateFOWRevealer() {
            // With no cameraTarget, no fog is revealed and the camera stays put, but the listed
            // units are still killed.
            if (cameraTarget) {
                fowGO = UtilGO.CreateLocalFowRevealer(range);
                fowGO.transform.position = cameraTarget.transform.position;
            }
        }

        void CameraMove() {
            if (m_camera != null && cameraTarget != null) {
                m_camera.MoveTo(cameraTarget.transform.position, FinalMoveTime);
            }
        }

        void Kill() {
            if (null != units) {
                for (int i = 0; i < units.Count; i++) {
                    BattleComponent u = units[i];
                    if (u == null) { continue; }
                    // destroyOnDead is set before Die so that each death takes the destroying
                    // path.
                    u.destroyOnDead = true;
                    u.Die();
                    u = null;
                }
                units.Clear();
                units = null;
            }
        }
    }
}
