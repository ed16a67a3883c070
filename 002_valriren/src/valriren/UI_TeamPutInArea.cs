/*
 * One drop area for deploying a team. It shows one loaded effect per status and a centred row of
 * leader heads. Active registers the area with the parent UI_TeamPutInManager and resets it to
 * Default. Mark adds a head, links the area to the leader and switches to Active. The collider is
 * enabled only in Default and Active, and IsTouched tests a point against its bounds.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;
using valriren.UI;
namespace valriren
{
    public class UI_TeamPutInArea : MonoBehaviour
    {

        private const float mScaleBase = 2.0f;

        private const float SIZE = 100f;
        public TeamPutInAreaStatus m_status;
        public bool m_beginArea = true;

        List<GameObject> mAppearences;
        BoxCollider mCollider;

        float mScale = 1f;

        int mCount = 0;
        Transform mHeadRoot;

        void Awake ()
        {
            mCollider = GetComponent<BoxCollider> ();
            // Dividing by the area's x scale keeps heads at scale 2 relative to the area's parent.
            // For example, localScale.x 4 gives mScale 0.5.
            mScale = mScaleBase / transform.localScale.x;

            GameObject wz = new GameObject ();
            wz.name = "Heads";
            mHeadRoot = wz.transform;
            mHeadRoot.parent = transform;
            mHeadRoot.localPosition = Vector3.zero;
            mHeadRoot.localScale = Vector3.one;			

            gameObject.layer = LayerMask.NameToLayer ("UI");

            mAppearences = new List<GameObject> ();
            // Attacking gets no effect, so the list index matches (int)st only for statuses
            // declared before it. UpdateStatus activates the entry at that index and hides the
            // rest.
            foreach (TeamPutInAreaStatus st in System.Enum.GetValues(typeof(TeamPutInAreaStatus))) {

                if (st == TeamPutInAreaStatus.Attacking) {
                    continue;
                }
                GameObject g = UtilGO.Load (string.Format ("Effects/UI/Common_Eff_TeamPutinArea_{0}", (int)st + 1), transform);
                mAppearences.Add (g);
            }
        }

        void Start ()
        {
            UpdateStatus (m_status);
        }

        /// <summary>
        /// Repeated values are ignored, so effects and the collider change only on an actual status
        /// change.
        /// </summary>
        TeamPutInAreaStatus AreaStatus {
            set {
                if (value == m_status) {
                    return;
                }
                m_status = value;
                UpdateStatus (m_status);
            }
        }

        void UpdateStatus (TeamPutInAreaStatus st)
        {
            int n = (int)st;
            for (int i = 0, c = mAppearences.Count; i < c; i++) {
                if (i == n) {
                    mAppearences [i].SetActive (true);
                } else {
                    mAppearences [i].SetActive (false);
                }
            }

            mCollider.enabled = (st == TeamPutInAreaStatus.Default || st == TeamPutInAreaStatus.Active);
        }

        public void Active ()
        {
            var m = GetComponentInParent<UI_TeamPutInManager> ();
            if (m) {
                m.AddArea (this);
            }
            AreaStatus = TeamPutInAreaStatus.Default;
        }

        public bool IsTouched (Vector3 pos)
        {
            if (mCollider) {
                return mCollider.bounds.Contains (pos);
            } else {
                UniLog.Log ("UI_TeamPutInArea.IsTouched mCollider = NULL !!!");
            }
            return false;
        }

        /// <summary>
        /// Heads sit at k * SIZE * mScale / 2, so this shift centres the row. For example, mScale 1
        /// and n 2 move heads at 0, 50 and 100 to -50, 0 and 50.
        /// </summary>
        private void ResetPosition (int n)
        {
            mHeadRoot.localPosition = new Vector3 (-SIZE * n * mScale / 2.0f * 0.5f, 0, 0);
        }

        public void Mark (TeamLeaderInBattle tlib)
        {
            if ((tlib == null) || tlib.teamleader == null) {
                UniLog.LogError ("TeamLeader is NULL.");
                return;
            }
            TeamLeader tl = tlib.teamleader;
            GameObject head = UtilGO.Load (SiegeConfig.UIPrefab_TeamPutInAreaHead);
            if (head) {
                tlib.HeadInArea = head;
                Transform t = head.transform;
                t.parent = mHeadRoot;
                // mCount is the new head's index and advances only when a head was loaded.
                t.localPosition = new Vector3 (SIZE * mCount * mScale / 2.0f, 0, 0);
                t.localScale = new Vector3 (mScale, mScale, 1);

                tk2dSprite sp = UtilExtern.GetComponentInChildrenByName<tk2dSprite> (head, "icon", false);
                sp.SetSprite (tl.Tk2dSpriteName);

                ResetPosition (mCount);
                mCount++;
            }
            // The link and the Active status are set even when the head prefab failed to load.
            tlib.Area = this;
            AreaStatus = TeamPutInAreaStatus.Active;
        }
    }
}
