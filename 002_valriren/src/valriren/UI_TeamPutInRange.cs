/*
 * Deploys a team at the exact tap point when the tap falls inside any child box collider. Cast
 * stores the index and subscribes to the shared UI_TouchOnSkill tap callback. A hit places the
 * team through the local player's team manager, stops waiting and raises OnActionFinished. A miss
 * shows the none arrow and keeps waiting.
 */
using UnityEngine;
using valriren;
using valriren.UI;

namespace valriren
{
    public class UI_TeamPutInRange : MonoBehaviour
    {
        public System.Action OnActionFinished = delegate {};

        Player mPlayer;
        BoxCollider[] mColliders;

        void Awake ()
        {

        }

        void Start ()
        {
            mPlayer = PlayerManager.localPlayer;
            // Colliders are cached once, so only those active when Start runs are tested.
            mColliders = GetComponentsInChildren<BoxCollider> ();
        }

        void Update ()
        {

        }

        void OnDestroy ()
        {
            if (mIsWaiting) {
                StopWaitSimpleTap ();
            }
        }

        /// <summary>
        /// Cancels only when the pending wait is for the same team index.
        /// </summary>
        public void Cancel (int index)
        {
            if (mIsWaiting && mIndex == index) {
                StopWaitSimpleTap ();
            }
        }

        int mIndex;

        public void Cast (int index)
        {
            mIndex = index;
            if (mIsWaiting) {
                StopWaitSimpleTap ();
            }
            WaitSimpleTap ();
        }

        void HandleOnTouch (Vector3 pos)
        {
            for (int i=0,c=mColliders.Length;i<c;i++)
            {
                if (mColliders[i].bounds.Contains(pos)) {
                    if (mPlayer) {
                        mPlayer.teamManager.TacticsPutInTeam (mIndex, pos);
                    }
                    StopWaitSimpleTap ();
                    OnActionFinished ();
                    return;
                }
            }
            
            MouseArrow.show(MouseArrowType.none, pos);
        }

        bool mIsWaiting;

        void StopWaitSimpleTap ()
        {		
            mIsWaiting = false;
            UI_TouchOnSkill.TouchEnabled = false;
            UI_TouchOnSkill.OnSimpleTapCallback -= HandleOnTouch;
        }

        void WaitSimpleTap ()
        {
            mIsWaiting = true;
            UI_TouchOnSkill.TouchEnabled = true;
            UI_TouchOnSkill.OnSimpleTapCallback += HandleOnTouch;
        }
    }
}
