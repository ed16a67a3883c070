/*
 * Kills one unit as a short camera sequence. It spawns a fog revealer at the unit, moves the
 * inherited camera there, waits for the move plus DelayToKill, and kills the unit with
 * destroyOnDead set. It then waits DelayAfterKill and ends. OnStop destroys the revealer.
 */
using System.Collections;
using NodeCanvas;
using UnityEngine;

namespace valriren {
    [Name("Kill Unit")]
    [Category("#Siege.Level/Unit")]
    public class Action_KillUnit : Action_CameraBase {

        /// <summary>
        /// Size handed to the fog revealer that is created at the unit's position.
        /// </summary>
        public Vector2 range = new Vector2(300f, 300);

        public float DelayToKill = 1.5f;

        public float DelayAfterKill = 2.0f;

        public BattleComponent unit;

        private GameObject fowGO;

        public Action_KillUnit() { }

        protected override void OnExecute() {
            if (unit) {
                StartCoroutine(process());
            }
            else {
                EndAction();
            }
        }

        IEnumerator process() {
            FowClear();
            CameraMove();

            // With the defaults and a FinalMoveTime of 1 second, the kill happens 2.5 seconds
            // after execution starts, and the action ends at 4.5 seconds.
            yield return new WaitForSeconds(FinalMoveTime + DelayToKill);
            Kill();
            yield return new WaitForSeconds(DelayAfterKill);

            EndAction();
        }

        protected override void OnStop() {
            if (fowGO) { GameObject.Destroy(fowGO); }
            base.OnStop();
        }

        /// <summary> 覆盖迷雾 </summary>
        void FowClear() {
            fowGO = UtilGO.CreateLocalFowRevealer(range);
            fowGO.transform.position = unit.transform.position;
        }

        void CameraMove() {
            if (m_camera != null) {
                m_camera.MoveTo(unit.gameObject.transform.position, FinalMoveTime);
            }
        }
        void Kill() {
            unit.destroyOnDead = true;
            unit.Die();
            // Once cleared, a later run of this same task ends at once at the null check in
            // OnExecute.
            unit = null;
        }
    }
}
