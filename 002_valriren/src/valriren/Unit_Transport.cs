/*
 * Drives the transport unit that collects land resources. One second after start, it teleports to
 * its start point and flies to a stay point. When the player collects, it sends a server request,
 * credits each land's resource difference, and flies to the leave point, deactivating after 8
 * seconds. The three path points are offset by resource type, so transports of different types do
 * not overlap. Collection succeeds at most once; a failed response leaves it collectable.
 */
using valriren.GameServer;
using valriren.GameServer.Models;
using valriren.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 运输机
    /// </summary>
    public class Unit_Transport : Unit, IResourceCollect
    {
        [SerializeField]
        protected ResourceType m_resourceType;
        UI_ResourceCollect resUI;

        /// <summary>
        /// Entries 0, 1 and 2 are the start, stay and leave points. With fewer than three entries,
        /// all three points resolve to zero.
        /// </summary>
        public Vector3[] movePoint = new Vector3[3];
        private bool m_isCollectable = true;

        protected bool movePointValid { get { return movePoint != null && movePoint.Length >= 3; } }

        protected Vector3 startPoint { get { return movePointValid ? (movePoint[0] + pointOffset) : Vector3.zero; } }
        protected Vector3 stayPoint { get { return movePointValid ? (movePoint[1] + pointOffset) : Vector3.zero; } }
        protected Vector3 leftPoint { get { return movePointValid ? (movePoint[2] + pointOffset) : Vector3.zero; } }

        /// <summary>
        /// Scales with the resource type index. For example, index 2 gives (-200, 100, 0).
        /// </summary>
        protected Vector3 pointOffset
        {
            get
            {
                int index = (int)resourceType;
                return new Vector3(-100 * index, 50 * index, 0);
            }
        }

        public bool isCollectable
        {
            get
            {
                return m_isCollectable;
            }
            protected set
            {
                m_isCollectable = value;
            }
        }

        public ResourceType resourceType
        {
            get
            {
                return m_resourceType;
            }

            set
            {
                m_resourceType = value;
            }
        }

        /// <summary>
        /// Uses the collect UI's position. If there is no UI, it logs an error and falls back to
        /// this unit's position.
        /// </summary>
        public Vector3 collectPosition
        {
            get
            {
                if (resUI)
                {
                    return resUI.transform.position;
                }
                UniLog.LogErrorFormat("{0} 's resUI is NULL.", gameObject);
                return transform.position;
            }
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool HasFull
        {
            get
            {
                return false;
            }
        }

        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_Transport; } }

        protected override void InitMask()
        {
            base.InitMask();
            ClearMask(UnitMask.canTactics);
            SetMask(UnitMask.canFly);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // MoveIn is scheduled one second later, while the UI is created right away.
            Invoke("MoveIn", 1);
            CreateUI();
        }

        public void MoveIn()
        {
            UniLog.Log("MoveIn");
            // Teleports first so the flight into the stay point always starts from the start
            // point.
            Teleport(startPoint);
            Move(stayPoint);
        }

        public void MoveOut()
        {
            Move(leftPoint);
            StartCoroutine(FadeOut(1));
        }

        /// <summary>
        /// Waits 8 seconds, then deactivates the object. The mode argument is not read.
        /// </summary>
        IEnumerator FadeOut(int mode)
        {
            yield return new WaitForSeconds(8);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing once a collection has succeeded.
        /// </summary>
        public void CollectResource()
        {
            if (!isCollectable)
            {
                return;
            }

            UniLog.Log("据点资源收集 Request");

            DateTime collectTime = UtilTime.Now;
            CollectLandResourceRequest cr = new CollectLandResourceRequest();
            cr.type = (int)resourceType;
            cr.time = collectTime;

            UI_AlertNetwork.ShowConnectingServer<CollectLandResourceResponse>(cr,
                response =>
                {
                    UniLog.Log("据点资源收集 response , ret = " + response.ret.ToString());
                    // Only a zero ret with at least one land entry counts as success. Anything
                    // else changes no state.
                    if (response.ret == 0 && response.landResourceInfos != null && response.landResourceInfos.Count > 0)
                    {
                        List<Land> lands = GameMgr.Data.userLevels.GetResourceLands();
                        foreach (LandResourceInfo landInfo in response.landResourceInfos)
                        {
                            // Credits amount minus storage. For example, an amount of 120 with a
                            // storage of 20 adds 100. The ResourceCollected event is raised only
                            // when this value is not negative.
                            int resNum = landInfo.amount - landInfo.storage;
                            GameMgr.Data.userAsset.AddResource(resourceType, resNum);
                            UniLog.LogFormat("据点资源收集  ,type = {0} , number = {1}", resourceType, resNum);

                            if (resNum >= 0)
                            {
                                RaiseUnitEvent(UnitEvent.ResourceCollected, resNum);
                            }

                            foreach (Land land in lands)
                            {
                                // Updates only the first land whose id matches, recording the
                                // shared request time and the server's storage.
                                if (landInfo.id == land.id)
                                {
                                    land.freeVillage.building.lastCollect = collectTime;
                                    land.storage = landInfo.storage;
                                    break;
                                }
                            }
                        }
                        isCollectable = false;
                        MoveOut();
                    }
                }, null);
        }

        protected void CreateUI()
        {
            // The UI is placed 150 units above the transport.
            resUI = UI_ResourceCollect.LoadFromPrefab(gameObject, this, new Vector3(0, 150, 0));
        }

        Vector3 gizmosCubeSize = new Vector3(10, 10, 10);

        /// <summary>
        /// Draws the three path points and the two legs between them when the object is selected in
        /// the editor.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireCube(startPoint, gizmosCubeSize);
            Gizmos.DrawWireCube(stayPoint, gizmosCubeSize);
            Gizmos.DrawWireCube(leftPoint, gizmosCubeSize);
            Gizmos.DrawLine(startPoint, stayPoint);
            Gizmos.DrawLine(stayPoint, leftPoint);
        }
    }
}
