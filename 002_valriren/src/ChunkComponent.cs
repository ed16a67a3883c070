/*
 * Grows a race-tagged territory of tiles around its object on the layered chunk grid owned by the
 * shared WarOfChunkSys. When the system starts it, beginChunk finds the base tile and flood-fills
 * every reachable tile within range into an open list. It registers actionSide as a callback on
 * each of those tiles, and the callback collects the side tiles still worth painting in
 * m_GrowSideList. Each update, once a time step has passed, it first tries to paint a seed on the
 * base tile, then paints one randomly chosen side tile and asks the system to rebuild its mask.
 * Decorative gizmos may be spawned on the base tile. clear() unregisters the callbacks, despawns
 * the gizmos and empties every list, and must run while m_chunkType still holds the type the
 * callbacks were registered with.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using valriren;
using System;

///<summary>
///地块脚本
///</summary>
public class ChunkComponent : PvpBehaviour
{
    public enum ChunkName
    {
        CN_ALL = 0,
        CN_LeftTop = 4,
        CN_RightTop = 8,
        CN_LeftDown = 1,
        CN_RightDown = 2,
        CN_Top = 12,
        CN_Down = 3,
        CN_Left = 5,
        CN_Right = 10,
        CN_FillLeftTop = 10,
        CN_FillRightTop = 10,
        CN_FillLeftDown = 10,
        CN_FillRightDown = 10,
        CN_ConnectLeftRight = 10,
        CN_ConnectRightLeft = 10,
        CN_Empty = 100,
    }

    /// <summary>
    /// Counts how many growGizmos calls got past the cap check against m_LimitGizmos.
    /// </summary>
    private int m_GizmosLimitCount = 0;
    private int m_LimitGizmos = 10;

    /// <summary>
    /// m_iCenterMark and m_iSizeMark describe the square m_GrowMark grid: m_iSizeMark is its side
    /// length and m_iCenterMark is the row and column that line up with the base tile.
    /// </summary>
    [HideInInspector]
    public int m_iCenterMark = 0;
    [HideInInspector]
    public int m_iSizeMark = 0;
    /// <summary>
    /// Frame time gathered since the last growth step in updateChunkSide.
    /// </summary>
    private float m_growTime = 0f;
    private tk2dTileMap m_TileMap;

    ///<summary>
    ///是否播下种
    ///</summary>
    private bool m_bSeedScceed = false;

    ///<summary>
    ///寻路图
    ///</summary>
    private RhombusGridGraph m_pathGraph;
    ///<summary>
    ///装饰物的间距
    ///</summary>
    public int m_GizmoSpacing;

    ///<summary>
    ///每次画的范围(可以做波原力波的变化)
    ///</summary>
    [HideInInspector]
    public float m_rangeOfChunk = 6f;

    //其自身block大小
    public float m_rangeOfSelfBlock = 6f;
    //每次画的时间间隔
    public float m_growStepTime = 0.5f;
    //chunk是否初始化
    private bool m_bInitedChunkInfo = false;

    /// <summary>
    /// World position of the base tile, set in initBasePos; updateOpenChunk measures tile distances
    /// from here against m_rangeOfSelfBlock.
    /// </summary>
    private Vector3 m_chunkPositionCenter;

    public int m_iLayer=0;
    [HideInInspector]
    public bool m_bUseMark = false;

    ///<summary>
    /// mask数组，如果没有就是全画(优先级没有m_chunkType好，也没有指定范围播画line)
    ///</summary>
    [HideInInspector]
    public bool[] m_GrowMark = new bool[0];

    /// <summary>
    /// 播画完成的列表,key=List index,value ChunkMessage
    /// </summary>
    private Dictionary<int, ChunkMessage> m_closeList = new Dictionary<int, ChunkMessage>();
    /// <summary>
    /// 播画关闭列表,播种待播画列表,key=ID,value ChunkMessage
    /// </summary>
    private Dictionary<int, ChunkMessage> m_openList = new Dictionary<int, ChunkMessage>();
    /// <summary>
    /// ///播画gizmos列表
    /// 防止overide,key=ID,value Gizmos,（ID包含了m_iLayer）
    /// </summary>
    private Dictionary<int,GameObject> m_GizmoGrowedList = new Dictionary<int,GameObject>();
    /// <summary>
    /// //播画顺序列表 index
    /// </summary>
    private List<int> m_openOrderList = new List<int>(); 
    /// <summary>
    /// 播画的边框的列表
    /// </summary>
    private Dictionary<int, ChunkMessage> m_GrowSideList = new Dictionary<int,ChunkMessage>();
    /// <summary>
    /// 忽略的地块列表，其自身范围内的地块查询完毕(优先级没有m_chunkType好，也没有指定范围播画line)
    /// </summary>
    private Dictionary<int, ChunkMessage> m_IgnoreChunkList = new Dictionary<int, ChunkMessage>();
    /// <summary>
    /// 播种的范围列表
    /// </summary>
    private Dictionary<int, ChunkMessage> m_rangeSideList = new Dictionary<int, ChunkMessage>();

    //建筑物的chunk索引（主点）
    private ChunkIndex m_BuildingBaseIndex = new ChunkIndex();

    /// <summary>
    /// updateChunkSide does nothing while this is false.
    /// </summary>
    private bool m_bChunkEnable = true;

    ///<summary>
    ///Gizmos装饰物
    ///</summary>
    public List<GameObject> m_gizmos = new List<GameObject>();
    public List<GameObject> m_gizmosPlayer = new List<GameObject>();
    /// <summary>
    /// Race tag used for every paint and callback. beginChunk replaces Unknown with the owner's
    /// race, and a Neutral type stops initialization.
    /// </summary>
    [SerializeField]
    private WarOfChunkSys.WarOfChunkType m_chunkType = WarOfChunkSys.WarOfChunkType.Unknown;

    /// <summary>
    /// True only during the first CHUNK_INIT_FRAME_BAG frames. With 3, frameCount 0, 1 and 2 return
    /// true and frame 3 onward returns false, so fillInitArea paints its whole side list at once
    /// only at level start.
    /// </summary>
    private bool FillInit()
    {
        if (CHUNK_INIT_FRAME_BAG > PvpTime.frameCount)
        {
            return true;
        }

        return false;
    }

    private const int CHUNK_INIT_FRAME_BAG = 3;

    // Chunk logic work
    public bool ChunkEnable
    {
        get { return m_bChunkEnable; }
        set { }
    }

    public WarOfChunkSys.WarOfChunkType chunkType
    {
        get { return m_chunkType; }
        // Unlike changeRace, this setter does not call clear(), so callbacks already registered
        // keep the old type.
        set
        {
            m_chunkType = value;
        }
    }

    public void setChunkEnable(bool enabled)
    {
        ChunkEnable = enabled;
    }



    /// <summary>
    /// Hooks pool events so a reused instance registers again on spawn and drops its callbacks and
    /// gizmos on despawn.
    /// </summary>
    protected override void RealAwake()
    {
        PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
        PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
    }

    void Start()
    {
        // Start, OnEnable, OnSpawned and changeRace all register this component with WarOfChunkSys
        // through registerInit.
        LevelSingleton<WarOfChunkSys>.Instance.registerInit(this);
    }

    public void beginChunk()
    {
        //通过owner设置owner类型
        valriren.Player owner = valriren.UtilGO.GetPlayerOwner(this.gameObject);
        // An Unknown type is filled in from the owner's race; a type that was set explicitly is
        // kept.
        if (null!=owner && m_chunkType == WarOfChunkSys.WarOfChunkType.Unknown)
        {
            m_chunkType = WarOfChunkSys.convertType(owner.race);
        }

        if (m_chunkType == WarOfChunkSys.WarOfChunkType.Neutral)
        {
            return;
        }

        // Repeated starts return here, so the grid is not flood-filled twice; clear() resets the
        // flag.
        if (m_bInitedChunkInfo)
        {
            return;
        }
        m_bInitedChunkInfo = true;
        // updateOpenChunk queries isGrowable on this graph, so the first A* graph must be a
        // RhombusGridGraph.
        m_pathGraph = AstarPath.active.graphs[0] as RhombusGridGraph;

        if (LevelSingleton<WarOfChunkSys>.Instance != null)
        {
            m_TileMap = LevelSingleton<WarOfChunkSys>.Instance.tileMap;
        }
        else
        {
            return;
        }

        //播下种
        initBasePos();
        //播边
        initArea();
    }

    //启动
    void OnSpawned()
    {
        LevelSingleton<WarOfChunkSys>.Instance.registerInit(this);
		// When the config flag is set, chunk objects that have no BaseUnit are hidden in the
		// hierarchy.
		if (SiegeConfig.hideChunkObjectInHierarchy) {
	    	BaseUnit u = UnitManager.GetUnit (gameObject);
			if(u==null)
			    gameObject.hideFlags = HideFlags.HideInHierarchy;
		}
    }

   

    public void changeRace(WarOfChunkSys.WarOfChunkType currentPlayerTag)
    {
        // clear() must run before the type changes, because it unregisters the callbacks using the
        // current m_chunkType.
        clear();
        m_chunkType = currentPlayerTag;
        LevelSingleton<WarOfChunkSys>.Instance.registerInit(this);
    }

    //关闭
    void OnDespawned()
    {
        clear();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        init();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        clear();
    }

    ///<summary>
    ///每次通过buildingtype创建，校验其是否有地块产生能力。
    ///如果在版图内但无法扩展chunk，则会报错
    ///</summary>
    public void checkColliderInfo()
    {

        // Measures the collider's reach for the self block. With no collider the value stays 0, so
        // no tile is inside the self block.
        m_rangeOfSelfBlock = 0f;
        Collider col = GetComponent<Collider>();
        if (null == col)
        {
            return;
        }

        BoxCollider box = col as BoxCollider;
        if (null != box)
        {
            // Uses half the box diagonal in the XY plane. For example, size (40, 20, 10) gives
            // half extents (20, 10, 0), so the range is about 22.36 + 32 = 54.36.
            Vector3 size = box.size / 2f;
            size.z = 0f;
            m_rangeOfSelfBlock = size.magnitude + 32f;
            return;
        }

        SphereCollider sphere = col as SphereCollider;
        if (null != sphere)
        {
            m_rangeOfSelfBlock = sphere.radius + 32f;
            return;
        }
    }

    private bool trySowSeed()
    {
        // Paints the base tile. The result decides whether updateChunkSide keeps retrying the seed
        // or moves on to growing sides.
        ChunkIndex chunkIndex;
        chunkIndex.x = 0;
        chunkIndex.y = 0;
        chunkIndex.ID = 0;
        chunkIndex.initIndexID(m_BuildingBaseIndex.x, m_BuildingBaseIndex.y);
        ChunkMessage cm = LevelSingleton<WarOfChunkSys>.Instance.warChunkLayers[m_iLayer, chunkIndex.ID];
        // If the base cube lies outside the grid, seeding is marked done so growth can proceed,
        // but false is still returned.
        if (!LevelSingleton<WarOfChunkSys>.Instance.isInRangeCube(m_iLayer, m_BuildingBaseIndex.x, m_BuildingBaseIndex.y, cm.getCornerType(true)))
        {
            m_bSeedScceed = true;
            return false;
        }
        // If the race cannot paint here, the flag stays false and updateChunkSide retries on every
        // step.
        if (!LevelSingleton<WarOfChunkSys>.Instance.isCanBePaintRaceCube(m_iLayer, m_BuildingBaseIndex.x, m_BuildingBaseIndex.y, cm.getCornerType(true),m_chunkType))
        {
            m_bSeedScceed = false;
            return false;
        }

        m_bSeedScceed = LevelSingleton<WarOfChunkSys>.Instance.paintCubeBrush(m_iLayer, m_BuildingBaseIndex.x, m_BuildingBaseIndex.y,m_chunkType);
        return m_bSeedScceed;
    }

    public void fillInitArea()
    {
        //init center
        ChunkIndex centerIndex = new ChunkIndex();
        centerIndex.x = m_BuildingBaseIndex.x;
        centerIndex.y = m_BuildingBaseIndex.y;
        if (!trySowSeed())
        {
            return;
        }

        if (!FillInit()) return;

        Dictionary<int, ChunkMessage> crossList = new Dictionary<int, ChunkMessage>();
        // Each pass takes the first entry. An entry that is out of range, blocked by race or fails
        // to paint is removed. A successful paint leaves its entry here; within this class, only
        // actionSide removes it.
        while (m_GrowSideList.Count != 0)
        {
            // A new enumerator is taken on each pass because Remove invalidates the previous one.
            var va = m_GrowSideList.GetEnumerator();
            if (!va.MoveNext())
            {
                break;
            }

            int iLayer = va.Current.Value.m_iLayer;
            int x = va.Current.Value.m_x;
            int y = va.Current.Value.m_y;
            int cornerType = va.Current.Value.getCornerType(true);

            if (!LevelSingleton<WarOfChunkSys>.Instance.isInRangeCube(iLayer, x, y, cornerType))
            {
                m_GrowSideList.Remove(va.Current.Value.getID());
                continue;
            }
            if (!LevelSingleton<WarOfChunkSys>.Instance.isCanBePaintRaceCube(iLayer, x, y, cornerType, m_chunkType))
            {
                m_GrowSideList.Remove(va.Current.Value.getID());
                // Tiles blocked by another race are set aside and added back after the loop, so
                // updateChunkSide can retry them later.
                crossList.Add(va.Current.Key, va.Current.Value);
                continue;
            }
            if (!LevelSingleton<WarOfChunkSys>.Instance.paintCubeBrush(
                       m_iLayer, va.Current.Value.m_x, va.Current.Value.m_y, m_chunkType))
            {
                m_GrowSideList.Remove(va.Current.Key);
                continue;
            }

        }

        var vb = crossList.GetEnumerator();
        while (vb.MoveNext())
        {
            m_GrowSideList.Add(vb.Current.Key, vb.Current.Value);
        }
    }

    ///<summary>
    ///是否还有需要播画的边
    ///</summary>
    public bool needGrowSide()
    {
        return 0 != m_GrowSideList.Count;
    }
    
    protected override void RealUpdate()
    {
        // A true result means a tile was painted this step, which triggers a mask rebuild.
        if (this.updateChunkSide(PvpTime.deltaTime))
        {
            LevelSingleton<WarOfChunkSys>.Instance.maskBuild();
        }
        //他的原则是先随机播画一个地块，播画完成后则删除播画的listItem之后不会重新播画。
        //随机时采用 m_GrowSideList.Count比例
    }

    /// <summary>
    /// 画地块块，并且检查是不是需要删除。(播种的抽奖规则)
    /// </summary>
    /// <param name="deltaTime"></param>
    /// <returns> 是否有播画地块事件 </returns>
    public bool updateChunkSide(float deltaTime)
    {
        if (!m_bChunkEnable)
        {
            return false;
        }

        // A positive deltaTime must add up to m_growStepTime before a step runs. With 0.5 and
        // frames of 0.2, totals of 0.2 and 0.4 return false, 0.6 runs the step and resets the
        // total to 0, dropping the extra 0.1. A deltaTime of 0 or less runs the step at once.
        if (0f < deltaTime)
        {
            m_growTime += deltaTime;
            if (m_growStepTime > m_growTime)
            {
                return false;
            }
            m_growTime = 0f;
        }

        // Growth waits until trySowSeed has marked the seed done.
        if (!m_bSeedScceed)
        {
            return trySowSeed();
        }

        int Count = 0;
        var vb = m_GrowSideList.GetEnumerator();
        while (vb.MoveNext())
        {
            // An entry is tried only when the draw is 0; the other entries are skipped for this
            // step.
            if (PseudoRandom.Range(0, 10) != 0)
            {
                Count++;
                continue;
            }

            int x = vb.Current.Value.m_x;
            int y = vb.Current.Value.m_y;
            int iLayer = vb.Current.Value.m_iLayer;
            int cornerType = vb.Current.Value.getCornerType(true);


            // After a Remove the method returns right away, so the enumerator is never advanced
            // over a changed dictionary.
            if (!LevelSingleton<WarOfChunkSys>.Instance.isInRangeCube(iLayer, x, y, cornerType))
            {
                m_GrowSideList.Remove(vb.Current.Value.getID());
                return false;
            }
            // A race-blocked tile stays in the list for later steps, and the scan moves on.
            if (!LevelSingleton<WarOfChunkSys>.Instance.isCanBePaintRaceCube(iLayer, x, y, cornerType,m_chunkType))
            {
                continue;
            }
            if (!LevelSingleton<WarOfChunkSys>.Instance.paintCubeBrush(iLayer, x, y, m_chunkType))
            {
                m_GrowSideList.Remove(vb.Current.Value.getID());
                return false;
            }
            // At most one tile is painted per step.
            return true;
        }

        return false;
    }

    private void initBasePos()
    {
        // m_TileMap is reassigned here from AstarUtil, replacing the value taken from
        // WarOfChunkSys.
        m_TileMap = AstarUtil.GetTileMap();
        if (null == m_TileMap)
        {
            return;
        }

        int x;
        int y;
        Vector3 pos = this.transform.position;
        // The lookup uses the map's own z, so only x and y decide the tile.
        pos.z = m_TileMap.transform.position.z;
        // If the position is off the map, the base index and center keep their previous values.
        if (!m_TileMap.GetTileAtPosition(pos, out x, out y))
        {
            return;
        }
        m_BuildingBaseIndex.x = x;
        m_BuildingBaseIndex.y = y;
        m_BuildingBaseIndex.initIndexID(x, y);
        m_chunkPositionCenter = m_TileMap.GetTilePosition(m_BuildingBaseIndex.x, m_BuildingBaseIndex.y);
    }

    private void initArea()
    {
        // Breadth-first flood fill starting from the base tile. updateOpenChunk queues tiles, and
        // each updateGrowArea call handles one queued tile. The empty do-while runs until the
        // queue is empty.
        updateOpenChunk(m_BuildingBaseIndex.x, m_BuildingBaseIndex.y);
        do
        {
        } while (updateGrowArea());
    }

    private bool updateGrowArea()
    {
        if (0 >= m_openOrderList.Count)
        {
            return false;
        }

        // Takes the oldest queued tile, registers the callback on it and queues its four edge
        // neighbours.
        int openIndex = m_openOrderList[0];
        ChunkMessage msg = LevelSingleton<WarOfChunkSys>.Instance.warChunkLayers[m_iLayer, openIndex];
        registerMessageOriginBase(msg.m_x, msg.m_y);
        updateAroundOpenChunck(msg.m_x, msg.m_y);
        // Only the order queue shrinks; m_openList keeps every tile ever queued, which
        // checkRangeSide later relies on.
        m_openOrderList.RemoveAt(0);
        return true;
    }

    /// <summary>
    /// 保存周围4个点坐标
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    private void updateAroundOpenChunck(int x, int y)
    {
        updateOpenChunk(x + 1, y);
        updateOpenChunk(x - 1, y);
        updateOpenChunk(x, y + 1);
        updateOpenChunk(x, y - 1);
    }

    ///<summary>
    ///定位x、y,查OpenList是否有该坐标的Key,
    ///没有则添加key到OpenList和OpenOrderList
    ///</summary>
    private void updateOpenChunk(int x, int y)
    {
        // Coordinates outside the tile map are dropped before any lookup.
        if (0 > x || 0 > y)
        {
            return;
        }
        if (m_TileMap.width <= x || m_TileMap.height <= y)
        {
            return;
        }

        Vector2 pos = new Vector2(x, y);

        ChunkIndex index;
        index.x = 0;
        index.y = 0;
        index.ID = 0;
        index.initIndexID(x, y);

        Vector3 toPos = m_TileMap.GetTilePosition(x, y);
        float len = Vector3.Distance(m_chunkPositionCenter, toPos);
        // Tiles whose world distance from the base tile is under m_rangeOfSelfBlock count as the
        // object's own footprint.
        bool ignoreIndex = m_rangeOfSelfBlock > len;

        ChunkMessage msg = LevelSingleton<WarOfChunkSys>.Instance.warChunkLayers[m_iLayer, index.ID];
        // Footprint tiles are recorded before the growable test, and that test is skipped for
        // them.
        if (ignoreIndex && !m_IgnoreChunkList.ContainsKey(index.ID))
        {
            m_IgnoreChunkList.Add(index.ID, msg);
        }

        if (!m_pathGraph.isGrowable(x, y) && !ignoreIndex)
        {
            return;
        }

        if (m_closeList.ContainsKey(index.ID))
        {
            return;
        }

        // isInRange uses the tile-distance limit m_rangeOfChunk.
        if (!isInRange(pos))
        {
            return;
        }

        if (m_bUseMark)
        {
            // Maps the offset from the base tile to a mask cell. With m_iSizeMark 5 and
            // m_iCenterMark 2, tile (base.x+1, base.y-1) gives xi 3 and yi 1, which is index 3*5+1
            // = 16. m_GrowMark must cover every offset that m_rangeOfChunk allows.
            int xg = x - m_BuildingBaseIndex.x;
            int yg = y - m_BuildingBaseIndex.y;
            int xi = m_iCenterMark + xg;
            int yi = m_iCenterMark + yg;
            if (!m_GrowMark[xi * m_iSizeMark + yi])
            {
                return;
            }
        }

        // Each tile is queued at most once.
        if (m_openList.ContainsKey(index.ID))
        {
            return;
        }

        m_openList.Add(index.ID, msg);
        m_openOrderList.Add(index.ID);
    }

    ///<summary>
    ///坐标与建筑物主点的距离超过m_rangeOfChunk
    ///则无法播种
    ///</summary>
    private bool isInRange(Vector2 pos)
    {
        // Distance is in tile units. With range 6, an offset of (4, 4) is about 5.66 and passes,
        // while (5, 4) is about 6.40 and is rejected.
        if (m_rangeOfChunk < Vector2.Distance(pos, new Vector2(m_BuildingBaseIndex.x, m_BuildingBaseIndex.y)))
        {
            return false;
        }
        return true;
    }

    private bool checkRangeSide(ChunkMessage msg)
    {
        int x;
        int y;
        ChunkIndex index;
        index.x = 0;
        index.y = 0;
        index.ID = 0;
        bool backValue = false;
        // Returns true as soon as one of the four corner neighbours, given by getCornerIndex for
        // this tile's corner type, is off the grid or was never queued. That means the tile
        // touches the edge of this object's area.
        for (int i = 0; i < 4; i++)
        {
            x = msg.m_x;
            y = msg.m_y;
            LevelSingleton<WarOfChunkSys>.Instance.getCornerIndex(ref x, ref y, msg.getCornerType(true), i);
            index.initIndexID(x, y);

            if (index.isOutOfRange())
            {
                backValue = true;
                break;
            }
            if (!m_openList.ContainsKey(index.ID))
            {
                backValue = true;
                break;
            }
        }

        return backValue;
    }
    /// <summary>
    /// 展示Chunk有那些点可以播种。
    /// </summary>

    public void OnDrawGizmosSelected()
    {
        // Draws in logic space. Blue spheres mark pending side tiles, and purple shows either the
        // masked cells or the range circle.
        Gizmos.matrix = AstarUtil.LogicToGameMtx;
        Gizmos.color = Color.blue;
        foreach (KeyValuePair<int, ChunkMessage> v in m_GrowSideList)
        {
            Vector3 vector = m_TileMap.GetTilePosition(v.Value.m_x, v.Value.m_y);
            Vector3 vectorToPos = AstarUtil.GameToLogicPos(vector);
            Gizmos.DrawSphere(vectorToPos, 7);
        }
        if (m_bUseMark)
        {
            Gizmos.color = new Color(0.4f, 0f, 0.4f, 0.6f);
            tk2dTileMap map = AstarUtil.GetTileMap();
			Vector3 v3 = transform.position;
            v3.z = map.transform.position.z;
			int x,y;
            if (map.GetTileAtPosition(v3, out x, out y))
            {
                for (int i = 0; i < m_iSizeMark; ++i)
                {
                    for (int j = 0; j < m_iSizeMark; ++j)
                    {
                        if (!m_GrowMark[i * m_iSizeMark + j]) continue;
                        int xg = i - m_iCenterMark;
                        int yg = j - m_iCenterMark;
                        int xi = x + xg;
                        int yi = y + yg;
                        // Uses the same tile-distance cutoff as isInRange, so only cells that
                        // could actually be queued are drawn.
                        if (m_rangeOfChunk < Vector2.Distance(new Vector2(xi, yi), new Vector2(x, y)))
                        {
                            continue;
                        }
                        Vector3 draw = AstarUtil.GameToLogicPos(map.GetTilePosition(xi, yi));
                        Gizmos.DrawCube(draw, new Vector3(40, 40, 40));
                    }
                }
            }
        }
        else
        {
            Gizmos.color = new Color(0.4f, 0f, 0.4f, 1f);
            Vector3 trans = AstarUtil.GameToLogicPos(this.transform.position);
            Gizmos.DrawWireSphere(trans, m_rangeOfChunk * 42f);
        }
		
		// Restores the identity matrix so later gizmo drawing is not affected by the logic
		// transform.
		Gizmos.matrix = Matrix4x4.identity;
    }

    ///<summary>
    ///将x,y坐标的地块加入closeList，并注册地块回调
    ///closeList--再次调用时做循环条件
    ///</summary>
    private void registerMessageOriginBase(int x, int y)
    {
        ChunkIndex index;
        index.x = 0;
        index.y = 0;
        index.ID = 0;
        index.initIndexID(x, y);
        ChunkMessage msg = null;
        // An out-of-grid index is logged and skipped.
        if (ChunkIndex.isOutOfRange(x, y))
        {
            UniLog.LogError(" this is can not be happen !!! pain base index not contain: " + x + "," + y);
            return;
        }
        if (m_closeList.ContainsKey(index.ID))
        {
            return;
        }
        msg = LevelSingleton<WarOfChunkSys>.Instance.warChunkLayers[m_iLayer, index.ID];
        // Registers actionSide on the tile under the current type and records the tile in
        // m_closeList. That record lets clear() unregister the callback and stops registration
        // from happening twice.
        msg.addChunkOrigin(actionSide, m_chunkType);
        m_closeList.Add(index.ID, msg);
    }

    ///<summary>
    ///加入地块的action list
    ///</summary>
    private void actionSide(ChunkMessage msg)
    {
        // Runs when a registered tile changes; tiles whose tag does not fit this race are ignored.
        if(!msg.isTagCompatibility(m_chunkType))
        {
            return;
        }

        // Keeps m_GrowSideList in step with the tile's state: a necessary side is added once, and
        // any other tile is removed and may get a gizmo.
        if (isNecessarySide(msg))
        {
            if (!m_GrowSideList.ContainsKey(msg.getID()))
            {
                m_GrowSideList.Add(msg.getID(), msg);
            }
        }
        else
        {
            m_GrowSideList.Remove(msg.getID());
            growGizmos(msg);
        }
    }

    ///<summary>
    ///判断该地块是否必要播种
    ///</summary>
    private bool isNecessarySide(ChunkMessage msg)
    {
        //如果是边线块，并且不是quiteSide或该地块m_IgnoreChunkList中包含同样的key
        if (msg.bIsSide)
        {
            // A side tile counts only if it is not a quiet side, or if it lies in the footprint.
            // In either case all four of its corner neighbours must be inside the open area.
            if (!msg.bIsQuiteSide || m_IgnoreChunkList.ContainsKey(msg.getID()))
            {
                if (!checkRangeSide(msg))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private GameObject getRandomGizmo(List<GameObject> gizmoList)
    {
        if (gizmoList.Count == 0)
        {
            return null;
        }

        // Chooses a random prefab; an empty list gives null.
        int index = PseudoRandom.Range(0, gizmoList.Count);
        return gizmoList[index];
    }

    private void growGizmos(ChunkMessage msg)
    {
        // A gizmo is placed only on a full tile that has none yet.
        if (!msg.isFull() || null != msg.attachGizmo)
        {
            return;
        }
        if (0 == m_gizmos.Count && 0 == m_gizmosPlayer.Count)
        {
            return;
        }

        GameObject go = null;

        // Only the base tile itself gets a gizmo.
        if(0 != msg.getChunkIndex().CompareTo(m_BuildingBaseIndex))
        {
            return;
        }

        // Layer 2 returns here, before layer m_iLayer+1 is read below.
        if(2== m_iLayer)
        {
            return;
        }

        // The same tile on the next layer up must be empty.
        if(!LevelSingleton<WarOfChunkSys>.Instance.warChunkLayers[m_iLayer+1, msg.getID()].isEmpty())
        {
            return;
        }

        // With m_LimitGizmos at 10, counts 0 through 10 pass and increment, so 11 calls get
        // through. The warning below is logged on the 11th, and every later call returns here.
        if (m_LimitGizmos >= m_GizmosLimitCount)
        {
            m_GizmosLimitCount++;
        }
        else
        {
            return;
        }
        if (m_LimitGizmos < m_GizmosLimitCount)
        {
            UniLog.LogWarning(" chunk gizmos big count:" + m_GizmosLimitCount + " name:" + this.gameObject.name);
        }

		// Alien chunks use m_gizmos; every other type uses m_gizmosPlayer.
		go = getRandomGizmo(m_chunkType==WarOfChunkSys.WarOfChunkType.Alien?m_gizmos:m_gizmosPlayer);

        if (null == go)
        {
            return;
        }

        if(m_GizmoGrowedList.ContainsKey(msg.getID()))
        {
            return;
        }

        // A gizmo is recorded only if createGizmo returned an object, so clearGrowGizmos can
        // despawn it later.
        GameObject gon = msg.createGizmo(go, this, this.m_pathGraph, false);
        if (null == gon)
        {
            return;
        }
        m_GizmoGrowedList.Add(msg.getID(), gon);
    }

    private void clearGrowGizmos()
    {
        
        var vb = m_GizmoGrowedList.GetEnumerator();
        while (vb.MoveNext())
        {
            if (null != vb.Current.Value)
            {
                // Only gizmos still active in the hierarchy are returned to the pool before the
                // map is emptied.
                if (vb.Current.Value.gameObject.activeInHierarchy)
                {
                    PoolUtil.DestroyWithPool(vb.Current.Value);
                }
            }
        }
        m_GizmoGrowedList.Clear();

        m_IgnoreChunkList.Clear();
        m_openList.Clear();
        m_rangeSideList.Clear();

        //若不想做销毁可以预热对象池
    }

    private ChunkIndex getAroundIndex(int x,int y, int roundIndex)
    {
        // Gives one of the eight neighbours, circling from (x-1, y-1) through (x, y-1), (x+1,
        // y-1), (x+1, y), (x+1, y+1), (x, y+1) and (x-1, y+1) to (x-1, y). Any other roundIndex
        // returns a default ChunkIndex.
        ChunkIndex index;
        index = new ChunkIndex();
        switch (roundIndex)
        {
            case 0:
                {
                    index.x = x - 1;
                    index.y = y - 1;
                }
                break;
            case 1:
                {
                    index.x = x;
                    index.y = y - 1;
                }
                break;
            case 2:
                {
                    index.x = x + 1;
                    index.y = y - 1;
                }
                break;
            case 3:
                {
                    index.x = x + 1;
                    index.y = y;
                }
                break;
            case 4:
                {
                    index.x = x + 1;
                    index.y = y + 1;
                }
                break;
            case 5:
                {
                    index.x = x ;
                    index.y = y + 1;
                }
                break;
            case 6:
                {
                    index.x = x - 1;
                    index.y = y + 1;
                }
                break;
            case 7:
                {
                    index.x = x - 1;
                    index.y = y;
                }
                break;
        }
        return index;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        clear();
    }

    public void init()
    {
        LevelSingleton<WarOfChunkSys>.Instance.registerInit(this);
    }

    public void clear()
    {
        //逻辑
        this.m_bInitedChunkInfo = false;
        m_bSeedScceed = false;
        var va = m_closeList.GetEnumerator();
        while (va.MoveNext())
        {
            // Unregisters using the current m_chunkType, which must match the type used in
            // registerMessageOriginBase.
            va.Current.Value.removeChunkOrigin(this.actionSide, m_chunkType);
        }
        m_closeList.Clear();

        clearGrowGizmos();
        m_openList.Clear();
        m_GrowSideList.Clear();
    }
}
