/*
 * Coordinates deploying a team into one of the child drop areas. Awake collects and hides the
 * areas. Init reactivates those tagged with the local player's tag, or all of them when there is
 * no local player. Cast either deploys at once or subscribes HandleOnTouch to the shared
 * UI_TouchOnSkill tap callback. A tap inside an area stops the waiting, deploys the team, raises
 * OnActionFinished with the index and marks the area.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;
using valriren.UI;
namespace valriren
{
    public class UI_TeamPutInManager : MonoBehaviour
    {

        public System.Action<int> OnActionFinished = delegate {};

        Player mPlayer;

        List<UI_TeamPutInArea> mAreas = new List<UI_TeamPutInArea> ();
        public List<UI_TeamPutInArea> AllAreas {
            get { return mAreas; }
        }

        UI_TeamPutInArea[] mArealist;

        /// <summary>
        /// Returns the first area tagged p that is flagged as a starting area, or logs an error and
        /// returns null.
        /// </summary>
        public UI_TeamPutInArea FirstArea(string p) {
            for (int i=0, c=mArealist.Length;i<c;i++)
            {
                if (mArealist[i] != null && mArealist[i].CompareTag(p) && mArealist[i].m_beginArea)
                    return mArealist[i];
            }
            UniLog.LogError("No UI_TeamPutInArea was FOUND !!!");
            return null;
        }

        public List<Vector3> Areas(string p)
        {
            List<Vector3> list = new List<Vector3>();
            for (int i = 0, c = mArealist.Length; i < c; i++)
            {
                if (mArealist[i] != null && mArealist[i].CompareTag(p))
                    list.Add(mArealist[i].transform.position);
            }
            return list;
        }
        public void AddArea (UI_TeamPutInArea _area)
        {            
            if (!mAreas.Contains (_area)) {
                mAreas.Add (_area);
            }
        }

        void Awake ()
        {
            // Without includeInactive, only areas active at this point are collected. They then
            // stay hidden until Init chooses which ones to show.
            this.mArealist = this.GetComponentsInChildren<UI_TeamPutInArea>();
            for (int i=0,c=mArealist.Length;i<c;i++)
            {
                mArealist[i].gameObject.SetActive(false);
            }

            gameObject.layer = LayerMask.NameToLayer ("UI");
        }

        void Start ()
        {
            Init ();
        }

        /// <summary>
        /// Unsubscribes from the static tap callback so it stops referencing this destroyed object.
        /// </summary>
        void OnDestroy ()
        {
            if (mIsWaiting) {
                StopWaitSimpleTap ();
            }
        }

        void Init ()
        {		
            // Returns early once a local player is found. While none exists, each call scans the
            // areas again.
            if (mPlayer!=null) {
                return;
            }

            mPlayer = PlayerManager.localPlayer;
            if (mPlayer) {
                string p = mPlayer.playerTagStr;
                for (int i=0,c=mArealist.Length;i<c;i++)
                {
                    UI_TeamPutInArea a = mArealist[i];
                    if (a != null && a.CompareTag(p)){
                        mAreas.Add(a);
                        a.gameObject.SetActive(true);
                    }
                }
            } else {
                for (int i=0,c=mArealist.Length;i<c;i++)
                {
                    UI_TeamPutInArea a = mArealist[i];
                    if (a != null ){
                        mAreas.Add(a);
                        a.gameObject.SetActive(true);
                    }
                }
            }
        }

        public void PutInArea (int index, UI_TeamPutInArea area)
        {
            PutInArea (index, area, true);
        }

        public void PutInArea (int index, UI_TeamPutInArea area, bool bCreateUnit)
        {
            PutInArea (index, area, area.transform.position, bCreateUnit);
        }

        void PutInArea (int index, UI_TeamPutInArea area, Vector3 pos)
        {
            PutInArea (index, area, pos, true);
        }

        /// <summary>
        /// Waiting stops before deploying, so a later tap cannot deploy this team a second time.
        /// </summary>
        void PutInArea (int index, UI_TeamPutInArea area, Vector3 pos, bool bCreateUnit)
        {
            Init ();
            StopWaitSimpleTap ();
            PutInTeam (index, pos);
            if (mPlayer) {
                area.Mark (mPlayer.GetTeamLeaderInBattle (index));
            }
			
        }

        public void Cancel (int index)
        {
            if (mIsWaiting && mIndex == index) {
                StopWaitSimpleTap ();
            }
        }

        int mIndex;

        /// <summary>
        /// A non-first cast deploys right away at Vector3.zero. A first cast stores the index and
        /// resubscribes, so the handler is not added twice.
        /// </summary>
        public void Cast (int index, bool bFirst)
        {
            if (bFirst == false) {
                PutInTeam (index, Vector3.zero);
                return;
            }
            mIndex = index;
            if (mIsWaiting) {
                StopWaitSimpleTap ();
            }
            WaitSimpleTap ();
        }

        void PutInTeam (int index, Vector3 pos)
        {
            if (mPlayer) {
                mPlayer.teamManager.TacticsPutInTeam (index, pos);
            }
            OnActionFinished (index);
        }


        /// <summary>
        /// Areas are checked in list order and the first one containing the tap is used. A miss
        /// only shows the none arrow and keeps waiting.
        /// </summary>
        void HandleOnTouch (Vector3 pos)
        {
            for (int i=0,c=mAreas.Count;i<c;i++)
            {
                UI_TeamPutInArea a = mAreas[i];
                if (a.IsTouched(pos)) {
                    StopWaitSimpleTap();
                    PutInArea(mIndex, a ,pos);
                    UI_Battle.Instance.SelectUnitButton();
                    return;
                }

            }

            MouseArrow.show(MouseArrowType.none, pos);
        }

        bool mIsWaiting;

        /// <summary>
        /// Removing a handler that is not subscribed does nothing, so this runs correctly either
        /// way. It also clears the shared TouchEnabled flag.
        /// </summary>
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
