/*
 * Moves one unit across the map and keeps its facing, speed and progress in step with that
 * movement. Ground units ask the seeker for a DynamicPath and then follow its waypoints, once
 * OnPathComplete has flattened and measured it. Sky units fly straight at the target with
 * accelerating and braking speed. Every step ends in the RVO controller's Move. A move begins with
 * MoveTo, which resets per-move state through initMoveData and then starts pathing. After that,
 * the public step methods (updatePathing, updatePathingSky, checkMoveState and the distance
 * updaters) advance it. RealUpdate handles locking and the floating bob, and RealLateUpdate turns
 * the unit toward m_TargetRotation.
 */
using UnityEngine;
using Pathfinding.RVO.Sampled;
using Pathfinding;

namespace valriren {
	public class MovePath : PvpBehaviour
	{
		private MovePathTileManager m_MovePathTileMgr;
		/// <summary>
		/// updateAroundNeighboursDir and getMoveAroundDir read the side; turnAroundType cycles it
		/// from None to Left, then alternates between Left and Right.
		/// </summary>
		public enum AroundType
		{
			AT_None = 0,
			AT_Left,
			AT_Right,
		}
		/// <summary>
		/// -1 means this component is not registered with the tile manager yet;
		/// registerTileListener registers once and keeps the id across later enables.
		/// </summary>
		private int ID=-1;
		private bool m_isActive = false;
		/// <summary>
		/// Reported moving state, changed only through changActivityState, which raises the start
		/// and stop events.
		/// </summary>
		private bool m_bActivity = false;
		/// <summary>
		/// When false, switchRVOCollider takes its closed branch even when asked to open.
		/// </summary>
		public bool m_bUseRvo = true;
		[SerializeField]
		private bool m_bLandFlotage = false;
		public bool m_bExternalStop = false;
		[SerializeField]
		private float m_fFlotageRange = 1f;
		/// <summary>
		/// Acceleration used by the inertial movement, set in init as speed * 1.8 *
		/// m_fAddSpeedParam; for example 100 * 1.8 * 1 = 180 per second squared.
		/// </summary>
		private float m_fAddSpeed = 0f;
		[SerializeField]
		private float m_fAddSpeedParam = 1f;
		/// <summary>
		/// Snapshot of the group's commandID taken at the start of each move; it feeds controlID.
		/// </summary>
		private int m_iCurrentTeamCommandID = -1;
		/// <summary>
		/// Random phase between 0 and 2π, so each floating unit's bob sine starts at a different
		/// point.
		/// </summary>
		private float m_fFloatageBeginTime = 0f;
		private float m_fVerticalDistancePath=0f;
		/// <summary>
		/// Seconds spent touching obstacles during the current move; above 3, updateReMoveState
		/// calls reMove, and initMoveData zeroes it again.
		/// </summary>
		private float m_fReMoveScore = 0;
		/// <summary>
		/// Set by OnChange or cutChangeMark and cleared whenever a new move starts.
		/// </summary>
		private bool m_changeMark = false;
		private Vector3 m_VerticalCenter;
		private float m_fKeepWalkTime = 0f;
		private bool m_leftAroundOffer = true;

		/// <summary>
		/// Public steering inputs. In this class, only updateTargetForce writes
		/// m_targetAgainstForce, m_targetAgainstTouchForce and m_iTargetTarchCount; the around
		/// fields are only read here.
		/// </summary>
		public Vector3 m_targetAgainstForce = Vector3.zero;
		public Vector3 m_targetAgainstTouchForce=Vector3.zero;
		public int m_iTargetTarchCount=0;
		public int m_iTargetDirCount = 0;
		public Vector3 m_aroundAgainstForce = Vector3.zero;
		public Vector3 m_aroundTouchAgainstForce = Vector3.zero;
		public int m_iAroundTouchCount = 0;
		public int m_iAroundDirCount = 0;
		private AroundType m_currentAroundType = AroundType.AT_None;
		public float m_fHardAroundPath=0;
		public int m_iHardAroundCount = 0;
		private int m_turnAroundCount = 0;

		/// <summary>
		/// The path currently held through Claim; OnPathComplete releases the old one before
		/// storing a new one.
		/// </summary>
		public DynamicPath path;
		public float speed = 100f;
		private float m_teamSpeedFactor=1f;

		/// <summary>
		/// Completion flag for sky units only; ground units signal completion through a negative
		/// m_iCurrentTargetIndex instead.
		/// </summary>
		private bool m_bSkyPathCompleted = true;
		/// <summary>
		/// Inertial speed for floating movement, kept between 0 and the requested cap by
		/// updatePathingInertia; checkLocked zeroes it for sky units that cannot be pushed.
		/// </summary>
		private float m_fCurrentSpeed=0f;

		private Vector3 m_targetScreenMoveDir = Vector3.right;
		private float m_fCurrentPathRate=1;

		[SerializeField]
		private float m_fTurnAroundSpeed = 1;

		/// <summary>
		/// Vertical bob added to the transform's y; m_FloatagePosBase subtracts it again to give
		/// the resting position.
		/// </summary>
		private float m_fFloatageOffset = 0;

		protected float m_originSpeed = 0;
		public BuffFactor speedBuffPercentFactor = new BuffFactor(BuffFactorType.Add, 1.0f);
		/// <summary>
		/// Summed length of the path segments already passed, grown by checkGrowWayPoint.
		/// </summary>
		private float m_fPassedWayPointDistance = 0f;
		/// <summary>
		/// Starts at 1 instead of 0; OnPathComplete replaces it with the real length of the path.
		/// </summary>
		private float m_fTotalPathDistance = 1;
		/// <summary>
		/// RVO radius captured in init and restored by normalRvoRadius.
		/// </summary>
		private float m_fInitRaidus = 0f;
		private float m_fLastTargetPathTime = 0f;
		protected MovePathTileManager movePathTileManager
		{
			get {
				if(null == m_MovePathTileMgr)
				{
					m_MovePathTileMgr = AstarUtil.GetTileManager();
				}
				return m_MovePathTileMgr;
			}
		}
		
		public bool isActive
		{
			get {
				return m_isActive;
			}
		}
		
		protected void registerTileListener ()
		{
			m_isActive = true;
			if (ID == -1) {
				ID = movePathTileManager.addListener(this);
			}
		}
		
		/// <summary>
		/// Only clears the active flag; the id obtained from the tile manager stays registered.
		/// </summary>
		protected void deregisterTileListener ()
		{
			m_isActive = false;
		}

		public void OnChange()
		{
			cutChangeMark();
		}

		public bool activity
		{
			get{return m_bActivity;}
		}

		public bool changeMark
		{
			get{return m_changeMark;}
		}
		
		public void cutChangeMark()
		{
			m_changeMark = true;
		}


		public float verticalDistancePath
		{
			get
			{
				return m_fVerticalDistancePath;
			}
		}

		public Vector3 VerticalCenter
		{
			get
			{
				return m_VerticalCenter;
			}
		}

		public bool m_bEnableRotation = true;
		/// <summary>
		/// Sky units always float; ground units float only when m_bLandFlotage is set.
		/// </summary>
		public bool isFloatage
		{
			get
			{
				if(isSkyUnit)
				{
					return true;
				}

				return m_bLandFlotage;
			}
		}

		public bool isSkyUnit
		{
			get
			{
				return m_unitBase.isFlyUnit;
			}
		}

		public bool aroundLeftOffer
		{
			get {return m_leftAroundOffer;}
			set {m_leftAroundOffer = value;}
		}


		public int turnAroundCount
		{
			get {return m_turnAroundCount;}
			set {m_turnAroundCount = value;}
		}


		public AroundType aroundType
		{
			get {return m_currentAroundType;}
			set {m_currentAroundType = value;}
		}



		/// <summary>
		/// Returns the cached rate, which is refreshed only when movePathPosition is assigned.
		/// </summary>
		public float currentPathRate()
		{
			return m_fCurrentPathRate;
		}


		public bool turnAroundCompleted
		{
			get {return !isRotating;}
		}


		/// <summary>
		/// Position without the bob. For example, with a transform y of 30 and an offset of 10.5,
		/// the getter gives 19.5, and the setter adds the offset back.
		/// </summary>
		private Vector3 m_FloatagePosBase
		{
			get
			{
				Vector3 pos = transCom.position;
				pos.y -= m_fFloatageOffset;
				return pos;
			}
			set
			{
				Vector3 pos = value;
				pos.y += m_fFloatageOffset;
				transCom.position = pos;
			}
		}

		public float lastTargetPathTime
		{
			get {return m_fLastTargetPathTime;}
			set {m_fLastTargetPathTime = value;}
		}


		/// <summary>
		/// Uses the base speed, not finalSpeed; for example, 500 remaining over speed 100 gives 5
		/// seconds.
		/// </summary>
		public float currentTargetPathTime()
		{
			if(path == null)
				return 0f;

			float pathDistance = m_fCurrentToTargetDistance;
			return spendTime(pathDistance);
		}

		public void normalRvoRadius()
		{
			if(null ==  m_RVOController)
			{
				return ;
			}
			m_RVOController.radius = m_fInitRaidus;
		}
		
		/// <summary>
		/// A completed move reports 1. Sky units report remaining distance divided by the straight
		/// start-to-target length. Ground units report 0 while the seeker is busy or before the
		/// first waypoint, and otherwise 1 - remaining/total, floored at 0; for example, 100
		/// remaining of 400 gives 0.75.
		/// </summary>
		private void updateCurrentPathRate()
		{
			if(isCompletedPath())
			{
				m_fCurrentPathRate = 1f;
				return;
			}

			if(isSkyUnit)
			{
				m_fCurrentPathRate = m_fCurrentToTargetDistance / (m_targetPos - m_startPos).magnitude;
				return;
			}
			if (!m_Seeker.IsDone() || 0 >= currentWaypoint) {
				m_fCurrentPathRate = 0f;
				return;
			}
			
			float rate = 1f - m_fCurrentToTargetDistance / m_fTotalPathDistance;
			m_fCurrentPathRate = Mathf.Max (0f, rate);
		}

		public bool isMoving
		{
			get {
				return !isCompletedPath();
			}
		}

		/// <summary>
		/// Floating units read and write the position without the bob; assigning it also recomputes
		/// the path rate.
		/// </summary>
		public Vector3 movePathPosition {
			get {
				if(isFloatage)
				{
					return m_FloatagePosBase;
				}
				
				return transCom.position;
			}
			set {
				if(isFloatage)
				{
					m_FloatagePosBase = value;
				}else{
					transCom.position = value;
				}
				updateCurrentPathRate();
			}
		}

		private MovePathSeeker m_SeekerComponent;
		/// <summary>
		/// Adds the seeker component on first access if the object lacks one.
		/// </summary>
		public MovePathSeeker m_Seeker
		{
			get
			{
				if(null == m_SeekerComponent)
				{
					m_SeekerComponent = NGUITools.AddMissingComponent<MovePathSeeker>(gameObject);
				}
				return m_SeekerComponent;
			}
		}

		public float teamSpeedFactor
		{
			get {return m_teamSpeedFactor;}
			set {m_teamSpeedFactor = value;}
		}

		public float finalSpeed
		{
			get {return buffSpeed * teamSpeedFactor;}
		}

		/// <summary>
		/// The buff factor is floored at 0 and only logs a warning above 1000. Control-immune units
		/// are never slowed below factor 1. For example, speed 100 with factor 0.5 gives 50, or 100
		/// if immune, and factor -0.2 gives 0.
		/// </summary>
		public float buffSpeed
		{
			get {
				if (1000f < speedBuffPercentFactor.value) {
					UniLog.LogWarning ("finalSpeed speedBuffPercentFactor too fast: " + speedBuffPercentFactor.value);
				}
				float speedbuffFactor = 0 > speedBuffPercentFactor.value ? 0 : speedBuffPercentFactor.value;
				if (speedbuffFactor < 1f && null != m_unitComponent && m_unitComponent.isControlImmnue) {
					speedbuffFactor = 1f;
				}
				return speed * speedbuffFactor;
			}
		}

		public float originSpeed
		{
			get {return m_originSpeed;}
		}

		/// <summary>
		/// Ratio of current RVO velocity to base speed, for example 50 / 100 = 0.5. The local speed
		/// hides the field, so this.speed is needed.
		/// </summary>
		public float getSpeedParam()
		{
			float speed = m_RVOController.velocity.magnitude;
			if(0 == speed)
				return 0;
			float param = speed / this.speed;
			return param;
		}

		/// <summary>
		/// Waypoint acceptance distance, recomputed in init from speed.
		/// </summary>
		private float nextWaypointDistance = 15f;
		/// <summary>
		/// How far the target object must drift from m_TargetObjPos before checkTargetPosChange
		/// reports a change.
		/// </summary>
		private float targetOffsetDistance = 20f;
		/// <summary>
		/// Index into path.vectorPath; -1 while a path is pending or after a stop, and 1 once
		/// OnPathComplete runs, because index 0 is the start.
		/// </summary>
		private int currentWaypoint = 0;
		/// <summary>
		/// Negative means a ground unit has no move in progress; initMoveData sets 0 and
		/// StopMovingImp sets -1.
		/// </summary>
		private int m_iCurrentTargetIndex = -1;
		private Transform m_transform = null;

		private Transform transCom
		{
			get
			{
				if(null == m_transform)
				{
					m_transform = this.transform;
				}
				return m_transform;
			}
		}

		[System.NonSerialized] public Vector3 m_targetPos = Vector3.zero;
		private GameObject m_targetObj = null;

		private Vector3 finalTargetPos {get{return m_targetPos;}}
		private Vector3 m_startPos = Vector3.zero;
		/// <summary>
		/// m_newTargetObjPos holds the latest target sample from the updateTargetDistance
		/// overloads, while m_TargetObjPos holds the position the current move was aimed at.
		/// </summary>
		private Vector3 m_newTargetObjPos = Vector3.zero;
		private Vector3 m_TargetObjPos = Vector3.zero;
		private float  m_fCurrentToTargetDistance = 0f;
		/// <summary>
		/// Normalized flight direction, fixed once per sky move by updateSkyTargetDistance.
		/// </summary>
		private Vector3 m_FlyTargetDir = Vector3.zero;
		private RhombusGridGraph m_pathGraph=null;
		public MovePathRVOController m_RVOController;

		[HideInInspector] public AnimationComponent m_animationComponent=null;

		private Unit m_unitComponent = null;
		private BaseUnit m_unitBaseComponent = null;

		/// <summary>
		/// The sign marks completion, and external stops add 20. For example, controlID 660 during
		/// an active move gives -(6600 + 0 + 10) = -6610, and a completed, externally stopped move
		/// gives 6600 + 20 + 10 = 6630. Returns -1 without a unit or group.
		/// </summary>
		public long moveID
		{
			get
			{
				if(null == m_unitComponent)
				{
					return -1;
				}
				
				AIAreaGroup group = m_unitComponent.currentAIGroup;
				if(null == group)
				{
					return -1;
				}
				int iStop = isCompletedPath() ? 1 : -1;
				int iExternalStop = m_bExternalStop ? 20 : 0;
				long lID = (controlID * 10 + iExternalStop+10) * iStop;
				return lID;
			}
		}

		/// <summary>
		/// Needs a unit and an AI group, since neither is checked here. For example, group 2,
		/// commandID 3 and a stored command id of 3 give (60 + 3 + 3) * 10 = 660.
		/// </summary>
		public int controlID
		{
			get
			{
				AIAreaGroup group = m_unitComponent.currentAIGroup;
				return (group.m_groupID * 30 + group.commandID + m_iCurrentTeamCommandID) * 10;
			}
		}

		public long completedMoveID
		{
			get
			{
				if(!isCompletedPath())
				{
					return -1;
				}
				
				return moveID;
			}
		}
		
		/// <summary>
		/// Negative ids never count as the same team, even if equal.
		/// </summary>
		private bool sameTeamTouch(int team1ID,int team2ID)
		{
			if(0 > team1ID || 0 > team2ID)
			{
				return false;
			}
			return team1ID == team2ID;
		}

		private bool m_bLocked = false;
		/// <summary>
		/// Forwards to the RVO controller only when the value actually changes.
		/// </summary>
		private bool Locked
		{
			set
			{
				if(value == m_bLocked)
				{
					return;
				}
				if(null != m_RVOController)
				{
					m_RVOController.locked = value;
				}
				m_bLocked = value;
			}
		}

		public BaseUnit m_unitBase
		{
			get
			{
				if(null == m_unitBaseComponent)
				{
					m_unitBaseComponent = gameObject.GetComponent<BaseUnit> ();
				}
				return m_unitBaseComponent;
			}
		}

		public float closeToTargetTime { get; set; }

		public float tuchSameTargetTime { get; set; }

		protected override void RealAwake()
		{
			init ();
			PoolUtil.RegisterOnSpawnedEvent(gameObject,OnSpawned);
			PoolUtil.RegisterOnDespawnedEvent(gameObject,OnDespawned);
		}

		/// <summary>
		/// checkComponent must run first, because the RVO radius and mask are read or written right
		/// after. Floating units accept waypoints at speed * 0.02 (2 at speed 100), and others at
		/// speed * 0.2 (20). Ground units end with maxSpeed 1000 and sky units with 750.
		/// </summary>
		private void init()
		{
			m_pathGraph = AstarUtil.GetRhomGraph();

			checkComponent();
			m_fInitRaidus = m_RVOController.radius;
			m_RVOController.mask = (LayerMask)0;
			m_fFloatageBeginTime = PseudoRandom.RandomRange(0f, Mathf.PI*2);

			if(isFloatage)
			{
				m_FloatagePosBase = transCom.position;
				nextWaypointDistance = speed * 0.02f;
			}else{
				nextWaypointDistance = speed * 0.2f;
			}

			if(!isSkyUnit)
			{
				m_RVOController.lockWhenNotMoving = false;
				m_RVOController.maxSpeed = Mathf.Max(30, speed * 10);
				m_RVOController.maxSpeed = 1000;
			}else{
				m_RVOController.lockWhenNotMoving = false;
				m_RVOController.maxSpeed = 750f;
			}

			m_fAddSpeed = speed * 1.8f * m_fAddSpeedParam;
			
			m_originSpeed = speed;
			switchRVOCollider(true);
		}

		protected override void OnEnable ()
		{
			base.OnEnable ();
			registerTileListener();
		}

		protected override void OnDisable ()
		{
			base.OnDisable ();
			deregisterTileListener ();
		}

		/// <summary>
		/// Adds the RVO, funnel and radius components if missing, sets the modifier priorities, and
		/// sizes both the radius modifier and the seeker to the RVO radius.
		/// </summary>
		private void checkComponent()
		{
			m_animationComponent = GetComponent<AnimationComponent>();
			m_RVOController = NGUITools.AddMissingComponent<MovePathRVOController>(gameObject);
			m_unitComponent = GetComponent<Unit>();

			FunnelModifier funnelPath = NGUITools.AddMissingComponent<FunnelModifier>(gameObject);
			funnelPath.Priority = -1;
			RadiusModifier radiusModifier = NGUITools.AddMissingComponent<RadiusModifier>(gameObject);
			radiusModifier.Priority = -2;
			radiusModifier.radius = m_RVOController.radius * 1f;
			m_Seeker.radius = m_RVOController.radius;
			m_Seeker.startEndModifier.useGraphRaycasting = true;
		}

		public void initAround()
		{
			m_currentAroundType = AroundType.AT_None;
			m_turnAroundCount = 0;
		}
		
		private void OnSpawned()
		{
		}

		/// <summary>
		/// Velocity is the normalized direction times logicSpeed; a zero direction gives zero
		/// velocity. A zero speed resets maxSpeed to the base speed, and any other speed becomes
		/// the cap.
		/// </summary>
		public void moveDir(float logicSpeed,Vector3 moveDir)
		{
			m_targetScreenMoveDir = ScreenV3Speed(logicSpeed,moveDir);
			if(null != m_RVOController)
			{
				if(logicSpeed == 0)
				{
					m_RVOController.maxSpeed = speed;
				}else{
					m_RVOController.maxSpeed = logicSpeed;
				}
				m_RVOController.Move(m_targetScreenMoveDir);
			}
		}

		private Vector3 ScreenV3Speed(float logicSpeed,Vector3 screenMoveDir)
		{
			return screenMoveDir.normalized * logicSpeed;
		}
	
		private void OnDespawned()
		{
			StopMoving();
		}

		/// <summary>
		/// Sky units use their own flag; ground units count as done only when the target index is
		/// negative.
		/// </summary>
		public bool isCompletedPath()
		{
			if(isSkyUnit)
			{
				return m_bSkyPathCompleted;
			}else{
				if(0 > m_iCurrentTargetIndex)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 9999 stands in when there is no unit or group.
		/// </summary>
		private int teamCommandID
		{
			get
			{
				if(null == m_unitComponent)
				{
					return 9999;
				}

				if(null == m_unitComponent.currentAIGroup)
				{
					return 9999;
				}
				return m_unitComponent.currentAIGroup.commandID;
			}
		}

		/// <summary>
		/// Resets everything per move. The waypoint stays -1 until a path arrives, the target index
		/// 0 marks a ground move as running, and sky completion stays true until MoveTo clears it.
		/// The distance is straight-line, so m_targetPos must already be set.
		/// </summary>
		private void initMoveData()
		{
			currentWaypoint = -1;
			m_iCurrentTargetIndex = 0;
			m_bSkyPathCompleted = true;
			switchRVOCollider(true);
			m_targetObj = null;
			m_fTotalPathDistance = 1f;
			m_fPassedWayPointDistance = 0f;
			m_fCurrentToTargetDistance = Vector3.Distance (rvoCenter (), m_targetPos);
			m_iCurrentTeamCommandID = teamCommandID;
			m_bExternalStop = false;
			tuchSameTargetTime = 0f;
			m_fVerticalDistancePath = 0f;
			m_fReMoveScore = 0;
			m_changeMark = false;
		}

		private float spendTime(float pathDistance)
		{
			return pathDistance / speed;
		}

		public void MoveTo (GameObject movetoObj,Vector3 position)
		{
			if(null == movetoObj)
			{
				MoveTo(position);
			}else{
				MoveTo(movetoObj);
			}
		}

		/// <summary>
		/// Does nothing once the move has completed. The logic target is converted back to game
		/// space, so MoveTo re-applies its own conversion.
		/// </summary>
		public void reMove()
		{
			if(isCompletedPath())
			{
				return;
			}
			MoveTo(m_targetObj,AstarUtil.LogicToGamePos(m_targetPos));
		}

		public void resetMoveTo()
		{
			MoveTo(m_targetObj,AstarUtil.LogicToGamePos(m_targetPos));
		}

		/// <summary>
		/// True only when the setting is on, the path is done, the unit is on the last segment, and
		/// the RVO controller touched a same-id agent.
		/// </summary>
		public bool checkTouchSameTargetCode()
		{
			if(AstarUtil.TouchBuddyStop)
			{
				if(null == path)
				{
					return false;
				}
				if(!path.IsDone())
				{
					return false;
				}
				if(currentWaypoint != path.vectorPath.Count - 1)
				{
					return false;
				}
				return m_RVOController.touchedSameID;
			}
			return false;
		}

		public bool checkTouchObstacle()
		{
			if(null == path)
			{
				return false;
			}
			if(!path.IsDone())
			{
				return false;
			}
			return m_RVOController.touchedObstacle;
		}

		/// <summary>
		/// The game position is converted to a flattened logic target before initMoveData measures
		/// distance. A sky unit aimed at a point off the rhombus tile map stops after the reset and
		/// stays marked completed. Ground units get their path through the OnPathComplete callback.
		/// </summary>
		public void MoveTo (Vector3 position)
		{
			if (null == AstarPath.active) {
				return;
			}
			m_targetPos = AstarUtil.GameToLogicPos(position);
			m_targetPos = AstarUtil.Logic2DPos(m_targetPos);
			initMoveData();
			if(isSkyUnit)
			{
				if(null == m_pathGraph)
				{
					m_pathGraph = AstarUtil.GetRhomGraph();
				}
				int r,q;
				if(null == m_pathGraph || !m_pathGraph.tileMap.GetTileAtPosition(position,out r, out q))
				{
					return;
				}
				m_startPos = rvoCenter();
				m_bSkyPathCompleted = false;
				switchRVOCollider(false);
				updateSkyTargetDistance();
			}else{
				m_startPos = rvoCenter();
			}
			updateTargetDistance(position);
			if(!isSkyUnit && null != m_Seeker)
			{
				m_Seeker.StartDynamicPath (m_startPos, m_targetPos, new OnPathDelegate (OnPathComplete));
			}
		}
		
		public void MoveTo(GameObject go)
		{
			if (null == AstarPath.active) {
				return;
			}

			if(null == m_Seeker && !isSkyUnit)
			{
				return ;
			}
			if(null == go)
			{
				return;
			}
			updateTargetDistance(go);
			// Baseline later compared by checkTargetPosChange.
			m_TargetObjPos = AstarUtil.GameToLogicPos(go.transform.position);
			m_TargetObjPos = AstarUtil.Logic2DPos(m_TargetObjPos);

			m_targetPos = m_TargetObjPos;
			
			initMoveData();
			m_targetObj = go;
			//已经保证是否向地图移动
			if(9 == go.layer)
			{
				if(isSkyUnit)
				{
					m_bSkyPathCompleted = false;
					switchRVOCollider(false);
					m_startPos = m_FloatagePosBase;
					m_targetPos = AstarUtil.GameToLogicPos(m_targetObj.transform.position);
					updateSkyTargetDistance();
				}else{
					m_startPos = rvoCenter();
					m_targetPos = AstarUtil.GameToLogicPos(go.transform.position);
					m_targetPos = AstarUtil.Logic2DPos(m_targetPos);
					m_Seeker.StartDynamicPath (m_startPos, finalTargetPos, new OnPathDelegate (OnPathComplete));
				}
				return;
			}

			if(isSkyUnit)
			{
				m_bSkyPathCompleted = false;
				switchRVOCollider(false);
				m_startPos = AstarUtil.GameToLogicPos(m_FloatagePosBase);
				m_targetPos = AstarUtil.GameToLogicPos(go.transform.position);
				m_targetPos = AstarUtil.Logic2DPos(m_targetPos);
				updateSkyTargetDistance();
			}else{
				m_startPos = rvoCenter();
				m_targetPos = AstarUtil.GameToLogicPos(go.transform.position);
				m_targetPos = AstarUtil.Logic2DPos(m_targetPos);
				m_Seeker.StartDynamicPath (m_startPos, finalTargetPos, new OnPathDelegate (OnPathComplete));
			}
		}

		/// <summary>
		/// Clearing both indices marks a ground move complete, and a zero move request stops the
		/// RVO agent. Sky units also get their collider back.
		/// </summary>
		public void StopMovingImp()
		{
			currentWaypoint = -1;
			m_iCurrentTargetIndex = -1;
			moveDir(0f,Vector3.zero);
				
			if(isSkyUnit)
			{
				switchRVOCollider(true);
				m_bSkyPathCompleted = true;
			}
		}

		public void StopMoving()
		{
			m_bExternalStop = true;

			StopMovingImp();
		}

		/// <summary>
		/// Claims the new path and releases the previous one. It flattens every point and snaps the
		/// last point to the target object's current position when chasing one. It then sums the
		/// segment lengths; for example, points (0,0), (300,0) and (300,400) give 700.
		/// </summary>
		public void OnPathComplete (Path p) {

		   if (!p.error) {
		       p.Claim(this);

				// The path is checked again after Claim, since the first check ran before it.
				if(p.error)
				{
					p.Release(this);
					return;
				}
		        
		        if(null != path)
				{
					path.Release(this);
				}
				path = p as DynamicPath;
		        currentWaypoint = 1;
		        if(null == path)
				{
					m_iCurrentTargetIndex = -1;
					return;
				}
		        for (int i = 0; i < path.vectorPath.Count; i++) {
					Vector3 pos = AstarUtil.Logic2DPos(path.vectorPath[i]);
					path.vectorPath[i] = pos;
		        }
				if(null != m_targetObj)
				{
					path.vectorPath[path.vectorPath.Count-1] = AstarUtil.Logic2DPos(AstarUtil.GameToLogicPos(m_targetObj.transform.position));
				}
				m_fTotalPathDistance = 0f;
				for (int i = 0; i < path.vectorPath.Count - 1; i++) {
					m_fTotalPathDistance += (path.vectorPath[i] - path.vectorPath[i + 1]).magnitude;
				}
				m_fCurrentToTargetDistance = m_fTotalPathDistance;
		        m_targetPos = path.vectorPath[path.vectorPath.Count-1];
		    } else {
				m_iCurrentTargetIndex = -1;
		    }
		}

		protected override void RealLateUpdate()
		{
			changeDirUpdate (PvpTime.deltaTime);
		}

		protected override void RealUpdate ()
		{

			checkLocked ();
			updateFloatageMotion ();
		}

		private bool m_standRotation = false;
		/// <summary>
		/// Sky units are never locked; unpushable ones just lose their inertial speed. Ground units
		/// lock their RVO agent while they cannot be pushed.
		/// </summary>
		private void checkLocked()
		{
			if(isSkyUnit)
			{
				if(isUnitUnPushable())
				{
					m_fCurrentSpeed = 0;
				}
				return;
			}

			Locked = isUnitUnPushable ();
		}

		/// <summary>
		/// Velocity of 30 or less counts as standing still; faster ground units turn toward their
		/// velocity.
		/// </summary>
		public void checkMoveState(float deltaTime)
		{
			bool isMove = false;
			Vector3 dir = m_RVOController.velocity;
			if(30 >= dir.magnitude)
			{
				isMove = false;
			}else{
				if(!isFloatage)
				{
					changeMoveDir(dir);
				}
				isMove = true;
			}
			changActivityState(isMove,deltaTime);
		}

		/// <summary>
		/// A missing BaseUnit also counts as unpushable.
		/// </summary>
		public bool isUnitUnPushable()
		{
			return !((bool)m_unitBase && m_unitBase.IsPushable);
		}

		/// <summary>
		/// Starting to move is reported at once. Stopping is reported only after more than 0.12
		/// seconds of mismatch, or immediately for unpushable units; for example, three frames of
		/// 0.05 seconds reach 0.15 and switch on the third.
		/// </summary>
		public void changActivityState(bool isMove,float deltaTime)
		{
			if(m_bActivity != isMove)
			{
				if(m_bActivity)
				{
					m_fKeepWalkTime += deltaTime;

					if(0.12f < m_fKeepWalkTime || isUnitUnPushable())
					{
						m_bActivity = isMove;
						
						UnitEvent e = m_bActivity ? UnitEvent.UE_NAME_START_MOVE : UnitEvent.UE_NAME_STOP_MOVE;
						m_unitBase.RaiseUnitEvent(e, m_unitBase);
						m_fKeepWalkTime = 0f;
					}

				}else{
					m_bActivity = isMove;
					
					UnitEvent e = m_bActivity ? UnitEvent.UE_NAME_START_MOVE : UnitEvent.UE_NAME_STOP_MOVE;
					m_unitBase.RaiseUnitEvent(e, m_unitBase);
					m_fKeepWalkTime = 0f;
				}
			}
		}

		public void updateClosePath(float deltaTime)
		{
			updateDirectTargetMove(deltaTime);
		}

		/// <summary>
		/// Heads straight at the final target without following waypoints; floating units go
		/// through inertia.
		/// </summary>
		public void updateDirectTargetMove(float deltaTime)
		{
			Vector3 target = m_targetPos - rvoCenter();
			if(isFloatage)
			{
				updatePathingInertia(deltaTime,target,finalSpeed);
			}else{
				moveDir(finalSpeed,target);
			}
		}
		
		/// <summary>
		/// Needs a non-null path whenever currentWaypoint is 0 or more. Returns the unnormalized
		/// vector to the current waypoint with y zeroed.
		/// </summary>
		public Vector3 nearTargetDir()
		{
			if(0 > currentWaypoint)
				return Vector3.zero;
			Vector3 target = path.vectorPath[currentWaypoint];
			target.y = 0;

			Vector3 dir2 = rvoCenter();
			Vector3 dir = target - dir2;
			return dir;
		}

		/// <summary>
		/// Without a waypoint, the target forces are cleared. Otherwise, an existing force is
		/// blended with 0.6 of the neighbours' push and normalized. The sign of the cross product's
		/// z with the waypoint direction then picks the left offer.
		/// </summary>
		public void updateTargetForce()
		{
			if(0 > currentWaypoint)
			{
				m_targetAgainstForce = Vector3.zero;
				m_targetAgainstTouchForce = Vector3.zero;
				m_iTargetTarchCount = 0;
				m_leftAroundOffer = false;
				return;
			}




			Vector3 target = nearTargetDir();
			if(Vector3.zero == m_targetAgainstForce)
			{
				m_leftAroundOffer = false;
			}else{
				m_targetAgainstForce += 0.6f * checkAllNeighboursForce(false,false);
				m_targetAgainstForce.Normalize();
				Vector3 result = Vector3.Cross(target,m_targetAgainstForce);
				m_leftAroundOffer = 0 < result.z;
			}
		}

		/// <summary>
		/// A light turn switches sides without counting toward m_turnAroundCount.
		/// </summary>
		public void turnAroundType(bool lightTurn = false)
		{

			switch(aroundType)
			{
			case AroundType.AT_None:
				aroundType = AroundType.AT_Left;
				break;
			case AroundType.AT_Left:
				if(!lightTurn)
					m_turnAroundCount += 1;
				aroundType = AroundType.AT_Right;
				break;
			case AroundType.AT_Right:
				if(!lightTurn)
					m_turnAroundCount += 1;
				aroundType = AroundType.AT_Left;
				break;
			}
		}

		/// <summary>
		/// Crossing with forward or back gives a unit perpendicular to the touch force, or else the
		/// direction force. With neither count set, it falls back to the raw, unnormalized waypoint
		/// vector.
		/// </summary>
		public Vector3 getMoveAroundDir(bool isAroundLeft)
		{
			Vector3 zAxis = isAroundLeft ? Vector3.forward : Vector3.back;
			Vector3 dir;
			if(0 < m_iTargetTarchCount)
			{
				dir = m_targetAgainstTouchForce;
			}else if(0 < m_iTargetDirCount){
				dir = m_targetAgainstForce;
			}else{
				return nearTargetDir();
			}
			Vector3 aroundDir = Vector3.Cross(dir,zAxis);
			aroundDir.Normalize();
			return aroundDir;
		}

		/// <summary>
		/// Updates the around neighbours dir.
		/// </summary>
		/// <returns>The around neighbours dir.</returns>
		/// <param name="isAroundLeft">If set to <c>true</c> is around left.</param>
		public Vector3 updateAroundNeighboursDir(bool isAroundLeft)
		{
			// Negating both the force and the axis makes the left case equal Cross(force,
			// forward), which is the same side that getMoveAroundDir picks for left.
			Vector3 aroundAxis = isAroundLeft ? Vector3.back : Vector3.forward;
			Vector3 aroundDir = Vector3.Cross(-m_aroundAgainstForce.normalized,aroundAxis);
			return aroundDir.normalized;
		}

		public bool targetBodyCheck()
		{
			return (Vector3.zero != m_targetAgainstForce);
		}
		
		public bool aroundBodyCheck()
		{
			return (Vector3.zero != m_aroundAgainstForce);
		}

		/// <summary>
		/// Updates the same targets neighbours.
		/// </summary>
		public void updateSameTargetNeighbours()
		{
		}

		/// <summary>
		/// Sums unit vectors pointing away from each neighbour, weighted by combined radius over
		/// distance. For example, radii 20 + 20 at distance 80 weigh 0.5. needLock skips locked
		/// agents, needTouch keeps only overlapping ones, and the sum is normalized.
		/// </summary>
		public Vector3 checkAllNeighboursForce(bool needTouch = false,bool needLock = false)
		{
			var neighboursIt = m_RVOController.neighbours.GetEnumerator();
			Vector3 againstForce = Vector3.zero;
			Vector3 center = rvoCenter();
			while(neighboursIt.MoveNext()) {
				Agent n = neighboursIt.Current;
				Vector3 neghPos = n.InterpolatedPosition;
				Vector3 direction = center - neghPos; 
				float toOgtDis = direction.magnitude;
				float minDis = m_RVOController.radius + n.radius;
				bool isTouched = minDis >= toOgtDis;
				if(n.locked && false != needLock)
				{
					continue;
				}
				if(isTouched || !needTouch) {
				}else{
					continue;
				}
				float strength = minDis / toOgtDis;
				againstForce += direction.normalized * strength;
			}
			againstForce.Normalize();
			return againstForce;
		}

		/// <summary>
		/// Flattened logic position of the agent, or of the transform when no RVO controller
		/// exists.
		/// </summary>
		public Vector3 rvoCenter()
		{
			if (null == m_RVOController) {
				return AstarUtil.Logic2DPos(AstarUtil.GameToLogicPos(movePathPosition));
			}
			return AstarUtil.Logic2DPos(m_RVOController.position);
		}
		
		//悬浮物品动作模拟
		public void updateFloatageMotion()
		{
			if(!isFloatage)
			{
				return;
			}

			// The resting position is read before the offset changes and written back afterward,
			// so only the visible height moves, between 0 and 21 * m_fFlotageRange.
			Vector3 old = m_FloatagePosBase;
			m_fFloatageOffset = (Mathf.Sin(((PvpTime.time + m_fFloatageBeginTime)*1.3f))+1)*10.5f * m_fFlotageRange;
			m_FloatagePosBase = old;
			
			//更新阴影对位置的计算
			if(null != m_animationComponent)
			{
				m_animationComponent.shadowOffsetUpdate(m_fFloatageOffset);
			}
		}

		/// <summary>
		/// Angle from +x, measured from 0 up to 360 and increasing counterclockwise; for example,
		/// (0,-1) gives 270.
		/// </summary>
		public static float getAngleFormDir(Vector2 dir)
		{
			float angle = Vector2.Angle(dir, Vector2.right);
			if(0f > dir.y)
			{
				angle = 360 - angle;
			}
			return angle;
		}

		//开关碰撞体
		public void switchRVOCollider(bool bIsOpen)
		{
			if(null == m_RVOController)
			{
				return;
			}

			// Open ground agents collide with map obstacles and other ground units, and open sky
			// agents collide only with sky units. Closed ground agents still hit map obstacles.
			if(bIsOpen && m_bUseRvo)
			{
				if(isSkyUnit)
				{
					m_RVOController.layer = AstarUtil.SkyUnit;
					m_RVOController.collidesWith = AstarUtil.SkyUnit;
				}else{
					m_RVOController.layer = AstarUtil.TerrestrialUnit;
					m_RVOController.collidesWith = AstarUtil.MapObstacle | AstarUtil.TerrestrialUnit;
				}
			}else{

				if(isSkyUnit)
				{
					m_RVOController.layer = AstarUtil.NullUnit1;
					m_RVOController.collidesWith = AstarUtil.NullUnit2;
				}else{
					m_RVOController.layer = AstarUtil.NullUnit1;
					m_RVOController.collidesWith = AstarUtil.MapObstacle;
				}
			}
		
		}

		/// <summary>
		/// Floating units compare the remaining distance minus radius with 1.5 times the waypoint
		/// distance (3 at speed 100). Others must be within two radii of the final target.
		/// </summary>
		public bool reachTarget()
		{
			if(isFloatage)
			{
				if(nextWaypointDistance * 1.5f >= m_fCurrentToTargetDistance - m_RVOController.radius)
				{
					return true;
				}
				return false;
			}

			float dis = Vector3.Distance(rvoCenter(),finalTargetPos);
			
			if(m_RVOController.radius * 2f >= dis)
			{
				return true;
			}
			return false;
		}

		public void updatePathDistance()
		{
			if(0 >= currentWaypoint)
			{
				return;
			}

			if(!m_Seeker.IsDone())
			{
				m_fCurrentToTargetDistance = Vector3.Distance (rvoCenter (), m_targetPos);
			}

			float prePathDistance = Vector3.Distance (path.vectorPath [currentWaypoint - 1], path.vectorPath [currentWaypoint]);
			float rvoPathDistance = Vector3.Distance (rvoCenter (), path.vectorPath [currentWaypoint]);

			// Remaining equals total minus the passed segments minus progress along the current
			// segment. For example, total 700, 300 passed, a 400 segment and 100 still to go give
			// 700 - (300 + 300) = 100.
			m_fCurrentToTargetDistance = m_fTotalPathDistance - (m_fPassedWayPointDistance + (prePathDistance - rvoPathDistance));
		}

		public void updateTargetDistance()
		{
			m_fCurrentToTargetDistance = Vector3.Distance (m_targetPos, rvoCenter ());
		}

		public void updateSkyTargetDistance()
		{
			Vector3 dir = m_targetPos - rvoCenter();
			dir = AstarUtil.Logic2DPos(dir);
			m_fCurrentToTargetDistance = dir.magnitude;
			m_FlyTargetDir = dir.normalized;
		}

		public void updatePathingSky(float deltaTime)
		{
			if(m_bSkyPathCompleted)
			{
				return;
			}

			updatePathingInertia (deltaTime, m_FlyTargetDir, finalSpeed);
		}

		/// <summary>
		/// Speed grows or shrinks by one acceleration step and is clamped to [0, speed]. The unit
		/// moves along its current facing, not straight along moveTargetDir, so turning leads the
		/// motion.
		/// </summary>
		private void updatePathingInertia(float deltaTime,Vector3 moveTargetDir,float speed)
		{
			float fCurrentAddSpeed = getCurrentAddSpeed (m_fCurrentToTargetDistance, deltaTime);
			m_fCurrentSpeed = fCurrentAddSpeed + m_fCurrentSpeed;
			m_fCurrentSpeed = Mathf.Max (0,Mathf.Min (m_fCurrentSpeed, speed));

			changeMoveDir (moveTargetDir);
			moveDir (m_fCurrentSpeed, currentDir);
		}

		/// <summary>
		/// Braking distance is v² / (2a). For example, a = 180 and v = 90 give t = 0.5 and distance
		/// 22.5. Within that distance, and when braking would not overshoot zero this frame, it
		/// decelerates; otherwise it accelerates.
		/// </summary>
		private float getCurrentAddSpeed(float targetDistance,float fDeltaTime)
		{
			float time = m_fCurrentSpeed / m_fAddSpeed;
			float accelrationDistance = time * time * m_fAddSpeed / 2f;
			
			float accleration = (targetDistance <= accelrationDistance && time >= fDeltaTime) ? -m_fAddSpeed : m_fAddSpeed;
			float fCurrentAddSpeed = accleration * fDeltaTime;

			return fCurrentAddSpeed;
		}

		public bool checkGrowWayPoint()
		{
			if (reachWayPoint ()) {
				// Adds the finished segment before advancing, which keeps updatePathDistance's
				// total consistent.
				m_fPassedWayPointDistance += Vector3.Distance (path.vectorPath [currentWaypoint - 1], path.vectorPath [currentWaypoint]);
				currentWaypoint++;
				return true;
			}
			return false;
		}

		public bool reachWayPoint ()
		{
			// The last point is never accepted here; only reaching the final target ends the
			// route.
			if(0 > currentWaypoint || currentWaypoint >= path.vectorPath.Count - 1)
			{
				return false;
			}

			float dis = Vector3.Distance (rvoCenter (), path.vectorPath [currentWaypoint]);
			float distranceSearch = 0f;
			// Chasing an object accepts within 1.5 radii; fixed targets use nextWaypointDistance.
			if(m_targetObj)
			{
				distranceSearch = m_RVOController.radius * 1.5f;
			}else{
				distranceSearch = nextWaypointDistance;
			}
			if(dis < distranceSearch)
			{
				return true;
			}

			if(path.vectorPath.Count - 1 > currentWaypoint && 0 != currentWaypoint)
			{
				Vector3 center = rvoCenter();
				Vector3 pre = path.vectorPath[currentWaypoint - 1];
				Vector3 dest = path.vectorPath[currentWaypoint];
				float result = 0;
				m_VerticalCenter = AstarUtil.Logic2DPos(UtilMath.point2Line(center,pre,dest,out result));
				m_fVerticalDistancePath = Vector3.Distance(center,m_VerticalCenter);

				// A projection parameter above 1 means the unit is already past the segment's end,
				// so the waypoint counts as reached.
				if(1f < result)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The score only grows while touching and is not decayed here. The reset comes from
		/// initMoveData inside reMove.
		/// </summary>
		public void updateReMoveState(float deltaTime)
		{
			if(m_RVOController.touchedObstacle)
			{
				m_fReMoveScore += deltaTime;
			}
			if(m_fReMoveScore > 3)
			{
				reMove();return;
			}
		}

		/// <summary>
		/// Advances the waypoint if reached, then steers toward the current one. Floating units use
		/// inertia, and others set velocity directly.
		/// </summary>
		public void updatePathing(float deltaTime)
		{
			if(isCompletedPath())
			{
				return;
			}

			if (null == path) {
				return;
			}
			
			if(currentWaypoint >= path.vectorPath.Count || 0 > currentWaypoint)
			{
				return;
			}
			checkGrowWayPoint ();

			Vector3 dir = Vector3.zero;
			dir = nearTargetDir();

			float speed = finalSpeed;
			if(isFloatage)
			{
				updatePathingInertia (deltaTime,dir,speed);
			}else{
				moveDir(speed,dir);
			}
		}

		public float updateTargetDistance (GameObject targetObj)
		{
			if(null == targetObj)
			{
				return m_fCurrentToTargetDistance;
			}
			m_newTargetObjPos = UtilGO.LogicPosition(targetObj.transform);

			m_fCurrentToTargetDistance = Vector3.Distance (rvoCenter (), m_newTargetObjPos);
			return m_fCurrentToTargetDistance;
		}

		private float updateTargetDistance (Vector3 targetPos)
		{
			// Skips the distance recomputation when the same position is passed again.
			if(m_newTargetObjPos == targetPos)
			{
				return m_fCurrentToTargetDistance;
			}
			
			m_newTargetObjPos = targetPos;
			
			m_fCurrentToTargetDistance = Vector3.Distance (rvoCenter (), m_newTargetObjPos);
			return m_fCurrentToTargetDistance;
		}
		
		/// <summary>
		/// For example, a target that drifts 25 from the baseline exceeds 20, so the baseline moves
		/// and true is returned.
		/// </summary>
		public bool checkTargetPosChange ()
		{
			if(null == path && !isSkyUnit)
			{
				return false;
			}

			if(null == m_targetObj)
			{
				return false;
			}
			
			updateTargetDistance (m_targetObj);

			float offset = Vector3.Distance (m_TargetObjPos, m_newTargetObjPos);
			if (offset > targetOffsetDistance) {
				m_TargetObjPos = m_newTargetObjPos;
				return true;
			}
			return false;
		}

		private void OnDrawGizmos()
		{
		}

		private void OnDrawGizmosSelected()
		{
		}

		private void sendChangeDir(Vector3 dir)
		{
			if(null != m_unitBase)
			{
				m_unitBase.front = dir;
			}
		}

		public Vector3 currentDir
		{
			get {
				return m_currentDir;
			}
			// Assigning snaps the facing at once, ends any rotation and notifies the unit.
			protected set {
				m_isRotationCompleted = true;

				value.Normalize ();
				m_currentDir = value;
				m_CurrentRotation.SetFromToRotation (Vector3.right, value);
				sendChangeDir(AstarUtil.LogicToGamePos(currentDir));
			}
		}

		public Vector3 targetDir {
			get {
				return m_targetDir;
			}
			// The given game-space vector becomes a standing rotation in logic space.
			set {
				changeStandDir(AstarUtil.GameToLogicPos(value));
			}
		}

		public bool isRotating {
			get {
				return !m_isRotationCompleted;
			}
		}

		public void randomDir()
		{
			currentDir = new Vector3 (PseudoRandom.Range (-1.0f, 1.0f), 0, PseudoRandom.Range (-1.0f, 1.0f));
		}

		private Vector3 m_targetDir = new Vector3 (1, 0, -1).normalized;
		private Vector3 m_currentDir = new Vector3 (1, 0, -1).normalized;

		private Quaternion m_TargetRotation = Quaternion.identity;
		private Quaternion m_CurrentRotation = Quaternion.identity;
		private float m_fQualityCutoff = 1f;
		private bool m_isRotationCompleted = true;

		/// <summary>
		/// Standing turns lerp by deltaTime * speed * 5. Floating units within 300 of the target
		/// snap with factor 1. Ground units use min(1, deltaTime * speed * 3.7), for example 0.074
		/// at 0.02 seconds. Rotation ends under 1 degree of error.
		/// </summary>
		private void changeDirUpdate (float deltaTime)
		{
			if (m_isRotationCompleted || !m_bEnableRotation) {
				return;
			}


			float angSpd;
			if(m_standRotation)
			{
				m_CurrentRotation = Quaternion.Lerp (m_CurrentRotation, m_TargetRotation, deltaTime * m_fTurnAroundSpeed * 50 * 0.1f);
			}else{
				angSpd = 0;
				if(isFloatage)
				{
					if(300 > m_fCurrentToTargetDistance)
					{
						angSpd = 1f;
					}else{
						angSpd = m_fTurnAroundSpeed * 3 * PvpTime.deltaTime; 
					}
				}else{
					angSpd = Mathf.Min(1f,deltaTime * m_fTurnAroundSpeed * 3.7f); 
				}
				m_CurrentRotation = Quaternion.Lerp (m_CurrentRotation, m_TargetRotation,angSpd);
			}

			m_currentDir = (m_CurrentRotation * Vector3.right).normalized;
			Vector3 dir = AstarUtil.LogicToGamePos(currentDir);
			sendChangeDir(dir);
			if (m_fQualityCutoff > Quaternion.Angle (m_CurrentRotation, m_TargetRotation)) {
				m_isRotationCompleted = true;
			}

		}
		
		/// <summary>
		/// Ignored while the agent is locked or the unit cannot be pushed.
		/// </summary>
		private void changeMoveDir(Vector3 targetDir)
		{
			if(m_RVOController.locked)
			{
				return;
			}
			if(isUnitUnPushable())
			{
				return;
			}
			m_standRotation = false;
			changeDir(targetDir);
		}

		private void changeStandDir(Vector3 dir) {
			m_standRotation = true;
			changeDir (dir);
		}

		private void changeDir(Vector3 targetDir)
		{
			m_targetDir = targetDir.normalized;
			// A zero direction leaves the rotation state unchanged, although m_targetDir becomes
			// zero.
			if (m_targetDir == Vector3.zero) {
				return;
			}
			
			m_isRotationCompleted = false;

			m_TargetRotation.SetFromToRotation (Vector3.right, m_targetDir.normalized);
		}

		public void stopRotation()
		{
			m_isRotationCompleted = true;
		}
	}

}
