/*
 * Handles touch input on the defense map: selecting, dragging and snapping buildings to tiles,
 * tapping ruins, collecting resources, and placing or cancelling new builds. A bool grid,
 * mCellFlag, marks blocked or occupied tiles, and every placement check reads it. Selecting a unit
 * clears its own footprint so it can move freely, and deselecting writes the footprint back, which
 * makes the CurrentUnit setter the hub of most state changes. Init loads scene data through
 * DefenseManager, and the InitScene callback then builds the camera anchor, the terrain flags, the
 * buildings, the ruins and the transport ships, in that order.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;
using valriren.UI.Framework;
using valriren.Guide;

namespace valriren
{
	public class UI_TouchOnDefense : UI_TouchBase
	{
		/// <summary>
		/// The values are cast to int for PlaySound, so collectRes is 0 and buildingMoved is 1;
		/// reordering the members changes the value passed.
		/// </summary>
		public enum AudioType
		{
			collectRes,
			buildingMoved
		}
		public UI_DefenseArrow m_arrow;

		private CameraController camerahandler;

		private RhombusGridGraph mGraph;

		/// <summary>
		/// Assigned in Awake, so the instance whose Awake ran last is the one returned.
		/// </summary>
		private static UI_TouchOnDefense mInstance;

		public static UI_TouchOnDefense Instance {
			get { return mInstance; }
		}

		/// <summary>
		/// Makes the guide check run once. Update sets it when the camera adapter is ready, and
		/// Init also runs the check if that has already happened.
		/// </summary>
		private bool bCamInited = false;
		/// <summary>
		/// Set when a long tap starts and cleared by HandleOnResetTouch. While it is set, a drag
		/// may start even if the drag's start point does not hit the selected unit.
		/// </summary>
		private bool mLongTap = false;
		/// <summary>
		/// Defaults to an empty lambda so OnDragEnd can invoke it without a null check.
		/// </summary>
		public System.Action<BaseUnit> OnBuildingMoved = (BaseUnit b) => { };

		#region LIFE PHASE

		void Awake ()
		{
			mInstance = this;
		}

		protected override void Init ()
		{
			base.Init ();

			camerahandler = CameraController.instance;

            LevelSingleton<WarOfChunkSys>.Instance.warOfChunkActive = false;

			// Must run before LoadSceneData, because InitScene reads mTileMap and writes
			// mCellFlag.
			InitTileMapData ();

			mCacheMainCam = Camera.main;
			mDefenseUI = UI_Defense.Instance;
			if (mDefenseUI) {
				mBuildConfirmUI = mDefenseUI.m_buildConfirm;
				mProgressUI = mDefenseUI.m_progress;
                mDefenseUI.m_buildingListPanel.OnBuildingsPanelShow += HandleOnBuildingsPanelShow;
			}

			// The build root stays hidden until ToBuild attaches a pending building to it.
			m_buildRoot.gameObject.SetActive (false);
			DefenseManager.Instance.LoadSceneData(InitScene);

			if (bCamInited)
			{
				GuideController.Instance.CheckDefenseGuide();
			}
		}

		/// <summary>
		/// Removes the panel handler added in Init so the panel no longer calls into this object
		/// after it terminates.
		/// </summary>
		protected override void Terminate ()
		{
			if (mDefenseUI) {
                mDefenseUI.m_buildingListPanel.OnBuildingsPanelShow -= HandleOnBuildingsPanelShow;
			}

			base.Terminate ();
		}

		/// <summary>
		/// Polls every frame until the camera reports isAdapterOnPhone, runs the guide check once,
		/// and then returns immediately on every later frame.
		/// </summary>
		void Update ()
		{
			if (bCamInited)
				return;

			if (camerahandler.isAdapterOnPhone) {
				GuideController.Instance.CheckDefenseGuide();
				bCamInited = true;
			}
		}

		/// <summary>
		/// Opening the building panel deselects the current unit, and through the CurrentUnit
		/// setter that writes its footprint back to the grid.
		/// </summary>
		void HandleOnBuildingsPanelShow (bool b, DefenseBuildingType type)
		{
			if (b)
				CurrentUnit = null;
		}

		#endregion

		#region TOUCH EVENTS

		protected override void AddTouchEvents ()
		{
			UI_EasyTouchDelegate instance = UI_EasyTouchDelegate.Instance;
			if (instance) {
				instance.addTarget (this, EasyTouch.EventName.On_LongTapStart, TouchPriority.Unit);
				instance.addTarget (this, EasyTouch.EventName.On_DragStart, TouchPriority.Unit);	
				instance.addTarget (this, EasyTouch.EventName.On_Drag, TouchPriority.Unit);	
				instance.addTarget (this, EasyTouch.EventName.On_DragEnd, TouchPriority.Unit);	
				instance.addTarget (this, EasyTouch.EventName.On_SwipeStart, TouchPriority.Unit);
				instance.addTarget (this, EasyTouch.EventName.On_Swipe, TouchPriority.Unit);
				instance.addTarget (this, EasyTouch.EventName.On_SwipeEnd, TouchPriority.Unit);
				instance.addTarget (this, EasyTouch.EventName.On_SimpleTap, TouchPriority.Unit);
				instance.addTarget (this, EasyTouch.EventName.On_TouchUp, TouchPriority.Unit);
			}
		}

		/// <summary>
		/// Clears both gesture states. It runs through OnResetTouch on touch up and at the end of a
		/// drag.
		/// </summary>
		protected override void HandleOnResetTouch ()
		{
			mLongTap = false;
			mDragMe = false;
		}
		
		protected override bool OnTouchUp (Gesture gesture)
		{
			OnResetTouch ();
			return false;
		}

		/// <summary>
		/// Repeated long-tap events are ignored until the touch resets. A pending, unconfirmed
		/// build keeps the selection. The != check matters because assigning the already-selected
		/// unit to CurrentUnit would toggle it off, so a long tap on the selected unit leaves it
		/// selected and ready to drag.
		/// </summary>
		protected override bool OnLongTapStart (Gesture gesture)
		{
			if (mLongTap)
				return true;

			mLongTap = true;

            BaseUnit u = null;
            var bRuin = IsTouchOnRuin(gesture, out u);
            if (bRuin) return true;

            if (mUnit && !mUnit.HasInstantiated) {
                return true;
            }

            if (u && !u.HasInstantiated) {
                return false;
            }

            if (u != CurrentUnit) {
                CurrentUnit = u;
            }

			return true;
		}

		/// <summary>
		/// Checks run in priority order: a pending build, a ruin, a collectable resource building,
		/// a transport, an unplaced unit, and finally selection. Assigning the unit that is already
		/// selected toggles it off.
		/// </summary>
		protected override bool OnSimpleTap (Gesture gesture)
		{
            if (mUnit && !mUnit.HasInstantiated) {
                return true;
            }

            BaseUnit u = null;
            var bRuin = IsTouchOnRuin(gesture, out u);
            if (bRuin) return true;

            // CollectResource returns false for a building that cannot be collected yet, so the
            // tap falls through and selects the building instead.
            if (u is ResourceBuilding) {
                if (CollectResource(u as ResourceBuilding)) {
                    return true;
                }
            }

            if (u is Unit_Transport) {
                Unit_Transport t = u as Unit_Transport;
                t.CollectResource();
                return true;
            }

            if (u && !u.HasInstantiated) {
                return false;
            }

			// Example: unit A sits on an invalid tile and A is tapped again. The first assignment
			// snaps A back to mDragFromPos and deselects it, so the second assignment selects A
			// again rather than toggling it off.
			if (mUnit && !IsValidPosition(mUnit)) {
				CurrentUnit = null;
			}

			CurrentUnit = u;

			return true;
		}

		/// <summary>
		/// Runs only for a drag that OnDragStart accepted.
		/// </summary>
		protected override bool OnDragEnd (Gesture gesture)
		{
			if (!mDragMe)
				return false;

			if (mUnit == null) {
				UniLog.LogError ("OnDragEnd: mUnit is NULL.");
			} else {
				// On an invalid drop the unit stays where it was released and stays selected.
				// Deselecting it later snaps it back to mDragFromPos.
				if (IsValidPosition(mUnit)) {
					PlaySound((int)AudioType.buildingMoved);

					// The accepted position becomes the new home, so a later deselect keeps the
					// unit here instead of snapping it back.
					mDragFromPos = mUnit.transform.position;
					FocusOnUnit(mUnit);

					ShowCellAreaUI (false);

                    int tx, ty;
                    GetTileAtPosition(mUnit.transform.position, out tx, out ty);
					DefenseManager.Instance.MoveBuildingRequest (mUnit, tx, ty);

                    OnBuildingMoved(mUnit);
				}
			}
			ShowCellMapUI (false);

			OnResetTouch();

            return true;
		}
        
        protected override bool OnDrag (Gesture gesture)
		{
			if (!mDragMe)
				return false;

			// The unit snaps to the touched tile, and the grid overlay follows the finger.
			Vector3 pos = Util2D.touchPositionOnMapX(gesture.position);
			UpdateUnitPosition (pos);
			m_cellMap.Center = pos;

			return true;
		}

		/// <summary>
		/// Without an active long tap, the drag must start on the selected unit itself, picked with
		/// a tolerance of 30. Otherwise the method returns false and leaves the gesture unhandled
		/// here.
		/// </summary>
		protected override bool OnDragStart (Gesture gesture)
		{
			if (mDragMe)
				return true;

			mDragMe = false;
			if (mUnit == null)
				return false;

            if (!mLongTap) {
                var u = Util2D.PickExactlyAndEasily<BaseUnit>(gesture.startPosition, SiegeConfig.UnitLayerMask, 30);
			    if (mUnit != u) {
				    return false;
			    }
            }

			Vector3 pos = Util2D.touchPositionOnMapX (gesture.position);
			UpdateUnitPosition (pos);
			ShowCellMapUI (true);
			ShowCellAreaUI (true);
			HideFocusUI (mUnit);

			mDragMe = true;
			return true;
		}

        /// <summary>
        /// Returns true only when the pick hits a ruin, and in that case it also deselects the
        /// current unit and notifies the ruin. Otherwise u receives the hit object's BaseUnit
        /// component, or null when nothing is hit.
        /// </summary>
        private bool IsTouchOnRuin(Gesture gesture, out BaseUnit u) {
            var go = Util2D.PickExactlyAndEasily(gesture.position, SiegeConfig.DefenseLayerMask, 30);
            if (!go) {
                u = null;
                return false;
            }

            var ruin = go.GetComponent<LevelElement_Ruin>();
            if (ruin) {
                if (mUnit) CurrentUnit = null;
                ruin.OnSelected();
                
                u = null;
                return true;
            }

            u = go.GetComponent<BaseUnit>();
            return false;
        }

		/// <summary>
		/// Requires mUnit to be non-null. Work happens only when the tile changes: with the unit at
		/// tile (5,5), a touch on (5,5) does nothing, while (6,5) moves the unit and re-evaluates
		/// validity. The selected unit's own footprint is already cleared, so it never collides
		/// with itself.
		/// </summary>
		private void UpdateUnitPosition(Vector3 pos)
		{
			int tx0, ty0;
			GetTileAtPosition (mUnit.transform.position, out tx0, out ty0);

            int tx, ty;
			GetTileAtPosition (pos, out tx, out ty);
			if (tx0 != tx || ty0 != ty)
			{
				Vector3 tpos = mTileMap.GetTilePosition(tx, ty);
				tpos.z = 0;
				mUnit.transform.position = tpos;
				m_cellArea.transform.position = tpos;

				bool b = IsValidPosition(mUnit);
				m_cellArea.Enable = b;
				mBuildConfirmUI.UpdateUI (b);
				mDefenseUI.UpdateFocusUI (b);
			}
		}

		/// <summary>
		/// A position counts as valid when none of the footprint tiles around mUnit are flagged. A
		/// null argument logs an error and is treated as valid.
		/// </summary>
		private bool IsValidPosition(BaseUnit u)
		{
			if (u == null) {
				UniLog.LogError ("IsValidPosition: unit is NULL.");
				return true;
			}

			return !CheckTilesFilled (mUnit);
		}

        private bool CollectResource(ResourceBuilding rb) {
            if (rb && rb.isCollectable) {
                CurrentUnit = null;
                rb.CollectResource();
                PlaySound((int)AudioType.collectRes);
                return true;
            }
            return false;
        }

		#endregion	END - TOUCH EVENTS

		#region BUILDING HANDLE

		/// <summary>
		/// The selected unit. While it is selected, its footprint flags are cleared.
		/// </summary>
		BaseUnit mUnit = null;
		/// <summary>
		/// The last accepted position of the selected unit, used to snap it back.
		/// </summary>
		Vector3 mDragFromPos;
		bool mDragMe = false;
		/// <summary>
		/// The setter first hides all selection UI for the old unit. Assigning the same unit
		/// deselects it: its footprint is written back only if its current position is valid.
		/// Switching units re-flags the old unit, snapping it back first if it sits on an invalid
		/// position. It then records the new unit's home and clears its footprint.
		/// </summary>
		public BaseUnit CurrentUnit {
			get { return mUnit; }
			set {
				if (mUnit)
				{
					ShowCellMapUI(false);
					ShowCellAreaUI(false);
					m_buildRoot.gameObject.SetActive (false);
					m_arrow.Hide();
					LostFocus(mUnit);
				}

				if (mUnit == value)
				{
					if (mUnit)
					{
						if (IsValidPosition(mUnit)) {
							UpdateUnitPosition(mDragFromPos);
							SetFlag(mUnit, true);
						}
						mUnit = null;
					}
					return;
				}

				if (mUnit)
				{
					if (IsValidPosition(mUnit)) {
						SetFlag(mUnit, true);
					} else {
						UpdateUnitPosition(mDragFromPos);
						SetFlag(mUnit, true);
					}
				}

				if (value)
				{
					ShowFocusInfo(value);
					
					mDragFromPos = value.transform.position;
					SetFlag(value, false);
				}
				
				mUnit = value;
			}
		}

		/// <summary>
		/// Centers the unit on tile (x,y) with z set to 0 and flags its square footprint of radius
		/// gridRadius.
		/// </summary>
		void SetBuildingAtPosition(BaseUnit b, int x, int y)
		{
			Vector3 tpos = mTileMap.GetTilePosition(x, y);
			tpos.z = 0;
			b.transform.position = tpos;

			SetFlag(x, y, b.gridRadius, true);
		}

		#endregion

		#region BUILDING SAVE + LOAD

        /// <summary>
        /// Falls back to the command center while nothing is focused. ToBuild places new buildings
        /// beside this unit.
        /// </summary>
        private BaseUnit CurrentFocusBuilding {
            get {
                if (mLastFocusBuilding == null) {
                    mLastFocusBuilding = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_CommandCenter);
                }
                return mLastFocusBuilding;
            }
            set {
                if (mLastFocusBuilding != value) {
                    mLastFocusBuilding = value;
                }
            }
        }

		/// <summary>
		/// Created in InitBuildings and still null before that runs.
		/// </summary>
		List<BaseUnit> mBuildings;
        public List<BaseUnit> AllBuildings { 
            get { return mBuildings; } 
        }

        BaseUnit mLastFocusBuilding;

		void InitScene(CachedSceneData sceneData)
		{
			UniLog.Log ("UI_TouchOnDefense.InitScene...");
            // The raw value is stored even when it is null, before the default config replaces it
            // locally.
            DefenseManager.Instance.SceneData = sceneData;
            if (sceneData == null)
            {
                UniLog.Log("no data found on server, init with local data.");
                sceneData = DefenseManager.LoadDefaultConfig();
            }

            mDefenseUI.SetPlayerUIEnable(true);

			var buildings = sceneData.buildings;
			// On empty data the scene is not built, and mBuildings stays unassigned.
			if (buildings == null || buildings.Count <= 0)
			{
				UniLog.Log ("buildings is empty, FAIL...");
				UniLog.LogError ("UI_TouchOnDefense.InitScene fail : buildings is empty.");
                UIAlert.ShowTip("load config fail", "no data found in this scene config.json", AlertStyle.Normal);
				return;
			}
			
			UniLog.Log("init scene with scene data...");
			// InitCamera must come before InitTilesFlag because it sets mCommandCenterPos, the
			// origin used for the reachability test.
			InitCamera (sceneData.buildings);
			InitTilesFlag ();
			InitBuildings (sceneData.buildings, sceneData.teams);
			InitRuins(sceneData.ruins);
			InitTransportShip();
		}

		/// <summary>
		/// Rebuilds the saved buildings at their saved tiles, and any unit that fails to be created
		/// is skipped. HasInstantiated marks each one as placed rather than pending. Buildings that
		/// were building or upgrading get their total time restored and their progress bar shown;
		/// the others start their behaviour.
		/// </summary>
		void InitBuildings(List<CachedBuilding> buildings, List<OutpostTeam> teams)
		{
			mBuildings = new List<BaseUnit> ();
			for (int i = 0, icnt = buildings.Count; i < icnt; i++) {
				CachedBuilding c = buildings [i];
				BaseUnit b = UtilUnit.Create (c.id, PlayerTag.Player.ToString ());
				if (b)
				{
                    b.cacheData = c;
					
					Vector3 tpos = mTileMap.GetTilePosition (c.x, c.y);
					tpos.z = 0;
					b.transform.position = tpos;
                    
                    b.DefenseData = DefenseManager.Instance.GetDefenseData(b);

					AddBuilding (b);
                    b.HasInstantiated = true;

                    SetFlag(b, true);
                    if (b.cacheData.state == DefenseBuildingState.Building)
                    {
                        b.cacheData.totaltime = b.BuildTime;
                        b.RaiseUnitEvent(UnitEvent.BuildProcessing);
                        mProgressUI.Show(b);
                    }
                    else if (b.cacheData.state == DefenseBuildingState.Upgrading)
                    {
                        b.cacheData.totaltime = b.UpgradeTime;
                        b.RaiseUnitEvent(UnitEvent.Upgrading);
                        mProgressUI.Show(b, false);
                    }
                    else
                    {
                        b.BehaviourEnabled = true;
                    }

					if (b.unitID == UnitIDEnum.US_Outpost)
					{
						// find track and settle unit
						b.cacheData.outpost = DefenseSceneManager.FindOutpostTeam(teams, b.unitID, b.cacheData.index);
						b.InitDefense ();
						DefenseManager.Instance.SetOuputTeam(b.cacheData.outpost.teamLeaderId, b as Building);
					}
					else
					{
						b.InitDefense ();
					}

                    GuideController.Instance.RecorrectGuideState(b);
				}
			}
			
            CurrentFocusBuilding = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_CommandCenter);
			DefenseManager.Instance.ResetBuildingNumber ();
		}

        /// <summary>
        /// The duplicate check protects both the local list and the event subscription.
        /// DefenseManager.AddBuilding is still called every time.
        /// </summary>
        void AddBuilding(BaseUnit b) {
            if (b) {
                if (!mBuildings.Contains(b)) {
                    mBuildings.Add(b);
                    if (b is ResourceBuilding) {
                        b.UnitEventCallback += HandleOnUnitEventCallback;
                    }
                }

                DefenseManager.Instance.AddBuilding(b);
            }
        }

		void SaveBuilding(BaseUnit b)
		{
			if (!b)
				return;
            AddBuilding(b);
			SaveBuildings();
		}

		/// <summary>
		/// Saves right away, so a removal persists even without a later Save call.
		/// </summary>
		void RemoveBuilding(BaseUnit b)
		{
			if (!b)
				return;
			
            if (mBuildings.Contains(b)) {
                mBuildings.Remove(b);
                if (b is ResourceBuilding) {
                    b.UnitEventCallback -= HandleOnUnitEventCallback;
                }
            }

            DefenseManager.Instance.RemoveBuilding(b);

            SaveBuildings();
		}
        
        public void SaveBuildings() {
            DefenseManager.Instance.SaveBuildings(mBuildings);
        }

        /// <summary>
        /// Deselecting first puts the selected unit back at a valid home with its flags set, before
        /// the data is saved.
        /// </summary>
        public void Save() {
            CurrentUnit = null;
            SaveBuildings();
            SaveRuins();

            GuideController.Instance.CheckBuildDone();
        }

        /// <summary>
        /// eventData[0] is read as the collected amount. The else branch runs when UI_Defense or
        /// its UserInfo is absent.
        /// </summary>
        void HandleOnUnitEventCallback(UnitEventInfo info) {
            if (info.unitEvent == UnitEvent.ResourceCollected) {
                var rc = info.sender as IResourceCollect;
                if (rc != null && info.eventData.Length > 0) {
                    if (UI_Defense.Instance && UI_Defense.Instance.UserInfo) {
                        UI_Defense.Instance.UserInfo.ShowCollectResource(rc.resourceType, rc.collectPosition, (int)info.eventData[0]);
                    } else {
                        UniLog.LogErrorFormat("{0} error: UnitEvent.ResourceCollected has no params.", info.sender);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns one pooled transport at the origin for each collectable resource land type. It
        /// returns without spawning any if the prefab is missing.
        /// </summary>
        void InitTransportShip() {
            UniLog.Log("InitTransportShip");
            
            var prefab = PrefabsManager.GetPrefab(UnitIDEnum.UU_Transport) as Unit_Transport;
            if (prefab == null) {
                return;
            }

			List<ResourceType> resLandTypes = GameMgr.Data.userLevels.GetCollectableResourceLandType();
			for (int i = 0; i < resLandTypes.Count; ++i)
            {
                ResourceType resLandType = resLandTypes[i];
                Unit_Transport transport = PoolUtil.InstantiateWithPool(prefab, Vector3.zero);
                if (transport) {
                    transport.resourceType = resLandType;
                    transport.gameObject.SetActive(true);
                    transport.UnitEventCallback += HandleOnUnitEventCallback;
                }
            }
        }

        /// <summary>
        /// A null list is replaced by the default config's ruins. An empty list returns before
        /// mRuins or the ruin root is created.
        /// </summary>
        void InitRuins(List<CachedRuinInfo> list) {
            if (list == null)
            {
                UniLog.Log("ruin is null, load from config...");
                CachedSceneData sceneData = DefenseManager.LoadDefaultConfig();
                if (sceneData == null) {
                    UniLog.LogError("UI_TouchOnDefense.InitRuins ERROR: load default config fail.");
                    return;
                }
                list = sceneData.ruins;
            }

            if (list == null || list.Count <= 0)
            {
                UniLog.Log("buildings is empty, all clear?...");
                return;
            }

            mRuins = new Dictionary<RuinIDEnum, List<LevelElement_Ruin>>();

            GameObject go = UtilGO.NewGameObject("Ruins");
            mRuinRoot = go.transform;

            for (int i = 0, icnt = list.Count; i < icnt; i++)
            {
                if (list[i] != null)
                {
                    AddRuin(list[i]);
                }
            }
        }

        /// <summary>
        /// A ruin's tile flags are written only here, when the ruin raises OnRuinChanged. A false
        /// flag means the ruin is gone, so it is removed and saved.
        /// </summary>
        void HandleOnRuinChanged(LevelElement_Ruin ruin, bool flag)
        {
            SetFlag(ruin.x, ruin.y, ruin.r, flag);
            if (flag == false)
                RemoveRuin (ruin);
        }

        /// <summary>
        /// Ruins are grouped by ID and parented under the "Ruins" object.
        /// </summary>
        void AddRuin(CachedRuinInfo info) {
            if (info == null)
                return;

            var ruin = LevelElement_Ruin.Load();
            if (ruin) {
                ruin.ID = info.id;
                ruin.x = info.x;
                ruin.y = info.y;

                var pos = mTileMap.GetTilePosition(info.x, info.y);
                ruin.transform.position = pos;
                ruin.transform.parent = mRuinRoot;
                ruin.OnRuinChanged += HandleOnRuinChanged;

                if (!mRuins.ContainsKey(ruin.ID)) {
                    mRuins.Add(ruin.ID, new List<LevelElement_Ruin>());
                }

                mRuins[ruin.ID].Add(ruin);
            }
        }

        /// <summary>
        /// Unsubscribes the ruin first, so a removed ruin raises no further change events here.
        /// </summary>
        void RemoveRuin(LevelElement_Ruin ruin) {
            if (ruin == null)
                return;

            ruin.OnRuinChanged -= HandleOnRuinChanged;
            if (mRuins.ContainsKey(ruin.ID)) {
                int index = mRuins[ruin.ID].IndexOf(ruin);
                if (index >= 0 && index < mRuins[ruin.ID].Count) {
                    mRuins[ruin.ID].RemoveAt(index);
                }
            }

            SaveRuins();
        }

        public void SaveRuins() {
            DefenseManager.Instance.SaveRuins(mRuins);
        }

		#endregion

		#region BUILDING ACTION
        
		/// <summary>
		/// Allocates a width by height grid with every tile false. If there is no tile map,
		/// mCellFlag stays null.
		/// </summary>
		void InitTileMapData ()
		{
			mTileMap = Util2D.GetTileMap ();
			if (mTileMap == null)
			{
				UniLog.LogError ("UI_TouchOnDefense.mTileMap is NULL.");
				return;
			}

			mCellFlag = new bool[mTileMap.width, mTileMap.height];
		}

		/// <summary>
		/// Terrain pass: a tile is blocked if it lies outside the camera rect, is unreachable from
		/// the command center on the rhombus graph, or carries an obstacle or build-obstacle bit.
		/// Tiles already flagged are skipped. If the graph is null, no flags are written.
		/// </summary>
		void InitTilesFlag()
		{
			int width = mTileMap.width;
			int height = mTileMap.height;

			// The overlay mesh is square, with its side equal to the larger map dimension.
			m_cellMap.CreateMesh(Mathf.Max(width, height));
			m_cellMap.Position = Vector3.zero;

            Rect cameraRect = CameraController.instance.CameraRect;
            Vector3 ccPos = mCommandCenterPos;
            mGraph = AstarUtil.GetRhomGraph();
            if (mGraph != null)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        if (CheckTileFilled(i, j))
                        {
                            continue;
                        }

                        Vector2 tpos = mTileMap.GetTilePosition(i, j);
                        if (!cameraRect.Contains(tpos))
                        {
                            SetFlag(i, j, true);
                        }
                        else if (!mGraph.isReachable(ccPos, tpos))
                        {
                            SetFlag(i, j, true);
                        }
                        else
                        {
                            tk2dTileMap.TileState ts = mTileMap.GetObstacleMsg(i, j);
                            if (CheckObstacleMask(ts, tk2dTileMap.TileState.OM_BuildObstacle)
                                || CheckObstacleMask(ts, tk2dTileMap.TileState.OM_Obstacle))
                            {
                                SetFlag(i, j, true);
                            }
                            else
                            {
                                SetFlag(i, j, false);
                            }
                        }
                    }
                }
            }

			m_cellMap.MeshDatas = mCellFlag;
			m_cellMap.gameObject.SetActive (false);
			m_cellArea.gameObject.SetActive (false);
		}

        /// <summary>
        /// Bitwise test: true if any bit of mask is set in state.
        /// </summary>
        public bool CheckObstacleMask(tk2dTileMap.TileState state, tk2dTileMap.TileState mask) {
            return ((int)state & (int)mask) > 0;
        }

		/// <summary>
		/// Flags a (2r+1) square clamped to the map. For example, r=1 at (0,0) covers x 0..1 and y
		/// 0..1, which is 4 tiles instead of 9.
		/// </summary>
		void SetFlag(int x, int y, int r, bool b)
		{
			int xMin, xMax, yMin, yMax;
			ClampTile(x, y, r, out xMin, out xMax, out yMin, out yMax);
			for (int i = xMin; i <= xMax; i++)
			{
				for (int j = yMin; j <= yMax; j++)
				{
					SetFlag(i, j, b);
				}
			}
		}

		/// <summary>
		/// There is no bounds check here; every caller passes clamped coordinates.
		/// </summary>
		void SetFlag(int x, int y, bool b)
		{
			mCellFlag [x, y] = b;
		}

		void SetFlag(BaseUnit unit, bool b)
		{
			SetFlag(unit.transform.position, unit.gridRadius, b);
		}

		void SetFlag(Vector3 pos, int r, bool b)
		{
			int x, y;
			GetTileAtPosition (pos, out x, out y);
			SetFlag (x, y, r, b);
		}

		bool CheckTileFilled(int x, int y)
		{
			return mCellFlag[x, y];
		}

		/// <summary>
		/// True if any tile in the clamped square is flagged. Parts of the square that fall off the
		/// map are not checked.
		/// </summary>
		bool CheckTilesFilled(int x, int y, int r)
		{
			int xMin, xMax, yMin, yMax;
			ClampTile(x, y, r, out xMin, out xMax, out yMin, out yMax);
			for (int i = xMin; i <= xMax; i++)
			{
				for (int j = yMin; j <= yMax; j++)
				{
					if (CheckTileFilled(i, j))
					{
						return true;
					}
				}
			}
			return false;
		}

		bool CheckTilesFilled (BaseUnit unit)
		{
			if (unit == null)
			{
				UniLog.LogError ("CheckTilesFilled: unit is NULL.");
				return false;
			}

			int x, y;
			GetTileAtPosition (unit.transform.position, out x, out y);

			return CheckTilesFilled (x, y, unit.gridRadius);
		}

		/// <summary>
		/// Example: with width 10, x=9 and r=2 give xMin 7 and xMax 9.
		/// </summary>
		void ClampTile(int x, int y, int r, out int xMin, out int xMax, out int yMin, out int yMax)
		{
			xMin = Mathf.Clamp(x - r, 0, mTileMap.width - 1);
			xMax = Mathf.Clamp(x + r, 0, mTileMap.width - 1);
			yMin = Mathf.Clamp(y - r, 0, mTileMap.height - 1);
			yMax = Mathf.Clamp(y + r, 0, mTileMap.height - 1);
		}

		/// <summary>
		/// Searches outward in square rings around the anchor tile, starting at the anchor's radius
		/// r, for a center where a footprint of radius tr fits. If CheckRangeOut reports that the
		/// ring passed the map, the anchor tile itself is returned.
		/// </summary>
		void FindTilePos(Vector3 pos, int r, int tr, out int tx, out int ty)
		{
			int cx, cy;
			GetTileAtPosition (pos, out cx, out cy);

			int i = r;
			while (true)
			{
				if (CheckRangeOut(cx, cy, i))
				{
					tx = cx;
					ty = cy;
					break;
				}

				if (!CheckRingFilled(cx, cy, i, tr, out tx, out ty)) {
					break;
				}
				i++;
			}
		}

		/// <summary>
		/// The ring's candidate centers lie at distance cr+r from the center, so a new footprint of
		/// radius r just clears the anchor. Edges are checked right, top, left, bottom, and the
		/// first free center is returned through x and y with a result of false.
		/// </summary>
		bool CheckRingFilled(int cx, int cy, int cr, int r, out int x, out int y)
		{
			int yMin = cy - cr - r;
			int yMax = cy + cr + r;
			int xMin = cx - cr - r;
			int xMax = cx + cr + r;
			
			// right
			if (!CheckLineFilled (xMax, xMax, yMin, yMax, r, out x, out y))
			{
				return false;
			}

			// top
			if (!CheckLineFilled (xMin, xMax, yMax, yMax, r, out x, out y))
			{
				return false;
			}
			
			// left
			if (!CheckLineFilled (xMin, xMin, yMin, yMax, r, out x, out y))
			{
				return false;
			}
			
			// bottom
			if (!CheckLineFilled (xMin, xMax, yMin, yMin, r, out x, out y))
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// If every candidate is filled, x and y keep the start corner and the result is true.
		/// </summary>
		bool CheckLineFilled(int xMin, int xMax, int yMin, int yMax, int r, out int x, out int y)
		{
			x = xMin;
			y = yMin;

			for (int i = xMin; i <= xMax; i++)
			{
				for (int j = yMin; j <= yMax; j++)
				{
					if (!CheckTilesFilled(i, j, r))
					{
						x = i;
						y = j;
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// All four conditions must hold at once. Example: on a 20x20 map with center (10,10), r=11
		/// gives -1&lt;0 and 21&gt;20 on both axes, so the result is true.
		/// </summary>
		bool CheckRangeOut(int x, int y, int r)
		{
			return (x - r < 0) && (x + r > mTileMap.width) && (y - r < 0) && (y + r > mTileMap.height);
		}

        public bool CheckTileFilled(Vector3 pos) {
            int x, y;
            GetTileAtPosition(pos, out x, out y);
            return CheckTileFilled(x, y);
        }

        /// <summary>
        /// Clamping makes any world position map to a valid index, so positions off the map resolve
        /// to edge tiles.
        /// </summary>
        public void GetTileAtPosition(Vector3 position, out int x, out int y) {
			mTileMap.GetTileAtPosition (position, out x, out y);
			x = Mathf.Clamp (x, 0, mTileMap.width - 1);
			y = Mathf.Clamp (y, 0, mTileMap.height - 1);
		}

		/// <summary>
		/// Creates a pending building next to the focused building, selects it, and opens the
		/// confirm UI. The building is moved under m_buildRoot, and its former parent is kept in
		/// mUnitRoot so StartBuild can restore it.
		/// </summary>
		public void ToBuild(DefenseUnitData data)
		{
			var b = UtilUnit.Create (data.id, PlayerTag.Player.ToString ());
			if (b == null)
			{
				UniLog.LogError (data.id + " 's prefab NOT FOUND !!!");
				return;
			}

            b.cacheData = new CachedBuilding();
			b.DefenseData = data;

			int tx, ty;
			FindTilePos (CurrentFocusBuilding.transform.position, CurrentFocusBuilding.gridRadius, b.gridRadius, out tx, out ty);
			
			SetBuildingAtPosition (b, tx, ty);
			b.InitDefense ();

			// Selecting the building clears the footprint that SetBuildingAtPosition just flagged,
			// so it can be dragged, and records its placement as mDragFromPos.
			CurrentUnit = b;
			
			if (mBuildConfirmUI)
				mBuildConfirmUI.Show(b, OnBuildConfirm);

			m_arrow.ShowBuildUI(b);
			camerahandler.MoveTo (b.transform.position, 0.2f);

			b.BehaviourEnabled = false;
			mUnitRoot = b.transform.parent;

			m_buildRoot.transform.position = Vector3.zero;
			b.transform.parent = m_buildRoot;

			m_buildRoot.gameObject.SetActive (true);
		}

		void OnBuildConfirm(BaseUnit b, bool bYes)
		{
			if (bYes)
			{
				StartBuild(b);
			}
			else
			{
				StopBuild (b);
			}
		}

		/// <summary>
		/// Deselecting first snaps the building back if it was left invalid. Costs come from
		/// cacheData. A zero or negative build time finishes the build immediately. The footprint
		/// is flagged again and saved, and the guide may select the building again.
		/// </summary>
		void StartBuild(BaseUnit b)
		{
			CurrentUnit = null;

			if (b)
			{
				b.HasInstantiated = true;
				
				m_buildRoot.transform.position = Vector3.zero;
				b.transform.parent = mUnitRoot;

                b.cacheData.id = b.unitID;
                GameMgr.Data.userAsset.CostRes(b.cacheData.cost);
                GameMgr.Data.userAsset.CostDiamond(b.cacheData.diamond);

				int buildtime = b.BuildTime;
				if (buildtime > 0)
				{
					b.StartBuild(buildtime);
					mProgressUI.Show (b);
				}
				else
				{
					b.BuildDone ();
				}

                SetFlag(b, true);
                SaveBuilding(b);

                CurrentFocusBuilding = b;
                CurrentUnit = null;

				DefenseManager.Instance.StartBuild(b, buildtime <= 0);

                if (GuideController.Instance.NeedBuildInstant(b.unitID)) {
                    CurrentUnit = b;
                }
            }
		}

		/// <summary>
		/// The pending building was never added to mBuildings, so there is nothing to save.
		/// </summary>
		void StopBuild(BaseUnit b)
		{
			CurrentUnit = null;
			SetFlag(b, false);
			Destroy(b.gameObject);
		}

        /// <summary>
        /// RemoveBuilding has already saved, and Save then saves again along with the ruins. Focus
        /// returns to the command center because the cancelled building may have been the focus.
        /// </summary>
        public void CancelBuild(BaseUnit b) {
            CurrentUnit = null;
            RemoveBuilding(b);
            SetFlag(b, false);
			Destroy(b.gameObject);
            
            Save();
            CurrentFocusBuilding = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_CommandCenter);
        }

		void ShowFocusInfo(BaseUnit u)
		{
			m_arrow.ShowMoveUI(u);
			// The area mesh is 2r+1 tiles wide; r=1 gives 3.
			m_cellArea.CreateMesh(u.gridRadius * 2 + 1);

			FocusOnUnit (u);
		}

		/// <summary>
		/// Acts only on placed units. Normal-state units use the defense focus panel, and units
		/// still in progress use the progress panel. Units of type Unit have their behaviour
		/// disabled until LostFocus runs.
		/// </summary>
		void FocusOnUnit(BaseUnit u)
		{
			if (u.HasInstantiated)
			{
				if (u.cacheData.state == DefenseBuildingState.Normal)
				{
					mDefenseUI.FocusOnUnit(u);
				}
				else if (mProgressUI)
				{
					mProgressUI.FocusOnUnit(u);
				}
				
				FitCamera (u);
				
				if (u is Unit)
				{
					u.BehaviourEnabled = false;
				}

                CurrentFocusBuilding = u;
			}
		}

		void LostFocus(BaseUnit u)
		{
			if (u.HasInstantiated)
			{
				mDefenseUI.HideFocus();
				if (mProgressUI)
				{
					mProgressUI.LostFocus(u);
				}
				if (u is Unit)
				{
					u.BehaviourEnabled = true;
				}
			}
		}

		/// <summary>
		/// Hides the panels during a drag without re-enabling the unit's behaviour.
		/// </summary>
		void HideFocusUI(BaseUnit u)
		{
			if (u.HasInstantiated)
			{
				mDefenseUI.HideFocus ();
				if (mProgressUI)
				{
					mProgressUI.HideFocus(u);
				}
			}
		}

		#endregion
		
		#region SCENE HANDLE

		void ShowCellMapUI(bool toShow)
		{
			m_cellMap.gameObject.SetActive (toShow);
			if (toShow)
			{
				// Reassigns the flags each time the overlay is shown, so it reflects any changes
				// made while it was hidden.
				m_cellMap.MeshDatas = mCellFlag;
			}
		}

		void ShowCellAreaUI(bool toShow)
		{
			m_cellArea.gameObject.SetActive (toShow);
		}

		#endregion
		
		#region SCENE INIT

		public BuildingBackGround m_cellArea;
		public BuildingMapMesh m_cellMap;
		
		/// <summary>
		/// Indexed [x,y]; true means the tile is blocked or occupied.
		/// </summary>
		bool [,]mCellFlag;
		
		tk2dTileMap mTileMap;

        Dictionary<RuinIDEnum, List<LevelElement_Ruin>> mRuins;
        Transform mRuinRoot;

		/// <summary>
		/// Stays zero if the scene data has no command center.
		/// </summary>
		Vector3 mCommandCenterPos;

		UI_Defense mDefenseUI;
		UI_DB_BuildConfirm mBuildConfirmUI;
		UI_DB_Progress mProgressUI;

		public Transform m_buildRoot;
		Transform mUnitRoot;

		Camera mCacheMainCam;
		
		/// <summary>
		/// Uses the first command center found and sets the camera's starting position to it.
		/// </summary>
		void InitCamera(List<CachedBuilding> buildings)
		{
			for (int i = 0, icnt = buildings.Count; i < icnt; i++) {
				CachedBuilding cb = buildings [i];
				if (cb != null && cb.id == UnitIDEnum.US_CommandCenter)
				{
					Vector3 tpos = mTileMap.GetTilePosition (cb.x, cb.y);
					mCommandCenterPos = tpos;
					camerahandler.firstPosition = tpos;
					break;
				}
			}
		}
		
		/// <summary>
		/// Keeps a 600x600 box, scaled by zoom and centered 200 above the unit, inside the view,
		/// using corner 0 (bottom-left) and corner 2 (top-right). Example: if the view's left edge
		/// is at x=100 and the box's min x is 50, to.x is -50, and the camera pans left over 0.2s.
		/// </summary>
		void FitCamera(BaseUnit u)
		{
			Vector3[] wcs = NGUITools.GetWorldCorners(mCacheMainCam);
            Bounds bc = new Bounds();
            bc.center = u.unitTransform.position + new Vector3(0, 200 * camerahandler.ZoomFactor, 0);
            bc.size = new Vector2(600, 600) * camerahandler.ZoomFactor;
			
			Vector3 to = Vector3.zero;
			if (wcs[0].x > bc.min.x)
			{
                to.x = bc.min.x - wcs[0].x;
			}
			else if (wcs[2].x < bc.max.x)
			{
                to.x = bc.max.x - wcs[2].x;
			}
			if (wcs[0].y > bc.min.y)
			{
                to.y = bc.min.y - wcs[0].y;
			}
			else if (wcs[2].y < bc.max.y)
			{
				to.y = bc.max.y - wcs[2].y;
			}

			if (!to.Equals (Vector3.zero))
			{
				camerahandler.MoveBy (to, 0.2f);
			}
		}

		#endregion
	}
}
