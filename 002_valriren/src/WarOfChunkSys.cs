/*
 * Keeps a three-layer grid of territory cells for the level and mirrors it onto three tk2d tile
 * maps: Union, Alien and Poision. Cells are painted and erased in 2x2 blocks. Initialize finds the
 * tile maps by object name, sizes the grid from the base map, and links each cell to the cell at
 * the same ID on the layer below. ChunkComponents queue themselves with registerInit and are
 * seeded on the next RealUpdate. Weak cells registered through registerWeakNess are eroded at
 * random on a timer. When anything changes, RealUpdate rebuilds the three maps once and then
 * scrolls the noise textures. The position queries convert a world point to a tile and read only
 * the layer-0 tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using valriren;

public class WarOfChunkSys : LevelSingleton<WarOfChunkSys>
{
    /// <summary>
    /// Neutral (20) is what checkChunkTag returns for off-map positions, and Unknown is what
    /// convertType returns for races it does not map.
    /// </summary>
    public enum WarOfChunkType
    {
        Unknown = -1,
        Union = 0,
        Alien = 1,
        Poision = 2,
        Neutral = 20,
    };
    /// <summary>
    /// 该种族的 地图块，无地图块
    /// </summary>
    public static WarOfChunkType convertType(Race race)
    {
        // Only Alien and Union get a chunk type, so any other race falls to Unknown.
        switch (race)
        {
            case Race.Alien:
                {
                    return WarOfChunkType.Alien;
                }break;
            case Race.Union:
                {
                    return WarOfChunkType.Union;
                }break;
            default:
                {
                    return WarOfChunkType.Unknown;
                }
                break;
        }
    }

    /// <summary>
    /// Poision maps back to Race.Alien, so two chunk types share one race. Unknown, Neutral and any
    /// other value become Race.Neutral. Only Alien and Union round-trip through convertType.
    /// </summary>
    public static Race convertRace(WarOfChunkType type)
    {
        switch (type)
        {
            case WarOfChunkType.Alien:
                {
                    return Race.Alien;
                }
                break;
            case WarOfChunkType.Union:
                {
                    return Race.Union;
                }
                break;
            case WarOfChunkType.Poision:
                {
                    return Race.Alien;
                }
                break;
            default:
                {
                    return Race.Neutral;
                }
                break;
        }
    }

    /// <summary>
    /// Every ChunkMessage receives these three maps in its constructor, and RealUpdate rebuilds all
    /// three whenever a build is pending. matchingTileMap overwrites a field only when it finds an
    /// object with the matching name suffix.
    /// </summary>
    public tk2dTileMap m_warOfChunkUnion;
    public tk2dTileMap m_warOfChunkAlien;
    public tk2dTileMap m_warOfChunkPoision;
    /// <summary>
    /// The base map. Its width and height size the grid, and its GetTileAtPosition and
    /// isRationalTile handle every position lookup and bounds check here.
    /// </summary>
    public tk2dTileMap tileMap;

    /// <summary>
    /// Indexed as [layer, ID], where ID comes from ChunkIndex. Layer 0 is the bottom layer, and a
    /// cell on layer i holds the cell at the same ID on layer i-1.
    /// </summary>
    public ChunkMessage[,] warChunkLayers;
    /// <summary>
    /// The three per-layer dictionary arrays below are sized with a literal 3, so they must stay
    /// equal to this count.
    /// </summary>
    private int totalLayerCount = 3;
    /// <summary>
    /// Side cells keyed by ID. Dictionary.Add throws on a duplicate key, so an ID has to be removed
    /// before it is added again.
    /// </summary>
    private Dictionary<int, ChunkMessage>[] m_ChunkSideList = new Dictionary<int, ChunkMessage>[3];
    /// <summary>
    /// Weak cells per layer. Each weakness tick, updateWeakNess may erase any of them.
    /// </summary>
    private Dictionary<int, ChunkMessage>[] m_ChunkSideWeaknessList = new Dictionary<int, ChunkMessage>[3];
    /// <summary>
    /// Components waiting to be seeded, keyed by Unity instance ID and emptied on the next
    /// RealUpdate.
    /// </summary>
    private Dictionary<int, ChunkComponent>[] m_ChunkInitList = new Dictionary<int, ChunkComponent>[3];
    private float m_fPassWaitTime = 0.0f;
    /// <summary>
    /// Set by maskBuild, by seeding and by erosion, and cleared once RealUpdate has rebuilt the
    /// maps.
    /// </summary>
    private bool m_bNeedBuild = false;
    /// <summary>
    /// Seconds between weakness ticks; m_fWeaknessWaitTime accumulates frame time toward it.
    /// </summary>
    public float m_fWeaknessTime = 0.1f;
    private float m_fWeaknessWaitTime = 0f;
    /// <summary>
    /// Only its z is used: the position queries move points onto this depth before the tile lookup.
    /// </summary>
    private Vector3 m_warOfChunkRootPos = Vector3.zero;
    public int mapWidth, mapHeight;

    /// <summary>
    /// Scratch list reused for every layer and cleared after each one, so IDs never carry over to
    /// the next layer.
    /// </summary>
    private List<int> m_DePaintList = new List<int>();
    /// <summary>
    /// Fetched in Start. While it is null, the static paint check fails for layer 0.
    /// </summary>
    private valriren.RhombusGridGraph m_AStarGraph;
    /// <summary>
    /// The first material of each map's sprite collection. The Union one is reset in CleanUp, and
    /// the Alien one only gates the Alien animation loop.
    /// </summary>
    private Material m_shareMaterialUnion;
    private Material m_shareMaterialAlien;
    public bool warOfChunkActive = true;
    /// <summary>
    /// matchingTileMap must run first so that mapWidth and mapHeight come from the base map before
    /// the grid is allocated. If no base map is found, the inspector values are used.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        matchingTileMap();
        // For example, a 40x30 map gives 1200 ID slots per layer and a 3x1200 cell array.
        int totalCount = mapWidth * mapHeight;
        warChunkLayers = new ChunkMessage[totalLayerCount,totalCount];
        m_warOfChunkRootPos = m_warOfChunkUnion.transform.position;
        for (int i = 0; i < totalLayerCount; ++i)
        {
            m_ChunkSideList[i] = new Dictionary<int, ChunkMessage>();
            m_ChunkSideWeaknessList[i] = new Dictionary<int, ChunkMessage>();
            m_ChunkInitList[i] = new Dictionary<int, ChunkComponent>();
            for (int xIndex = 0; xIndex < mapWidth; ++xIndex)
            {
                for (int yIndex = 0; yIndex < mapHeight; ++yIndex)
                {
                    ChunkIndex index = new ChunkIndex();
                    index.x = xIndex;
                    index.y = yIndex;
                    index.ID = 0;
                    // initIndexID sets the ID used as the second array index, so it has to run
                    // before the cell is stored.
                    index.initIndexID(xIndex, yIndex);
                    ChunkMessage message = new ChunkMessage(m_warOfChunkUnion, m_warOfChunkAlien,
                        m_warOfChunkPoision, xIndex, yIndex);
                    message.m_iLayer = i;
                    warChunkLayers[i, index.ID] = message;
                    // Layers are filled in ascending order, so the layer i-1 cell at this ID
                    // already exists when layer i links to it. Layer 0 has no cell beneath.
                    if (0 <= i - 1)
                    {
                        message.m_underChunkMessage = warChunkLayers[i - 1, index.ID];
                    }
                    continue;
                }
            }
        }
        
        // Read after the grid is built; both the Union and Alien maps must have been found.
        m_shareMaterialUnion = m_warOfChunkUnion.SpriteCollectionInst.materials[0];
        m_shareMaterialAlien = m_warOfChunkAlien.SpriteCollectionInst.materials[0];
    }

    protected override void CleanUp()
    {
        // Only the Union shared material has its two noise offsets reset to zero before base
        // cleanup.
        if (null != m_shareMaterialUnion)
        {
            m_shareMaterialUnion.SetTextureOffset("_Noise0", Vector2.zero);
            m_shareMaterialUnion.SetTextureOffset("_Noise1", Vector2.zero);
        }
        
        base.CleanUp();
    }

    /// <summary>
    /// Registering the same component twice on a layer has no further effect. The component's
    /// m_iLayer selects the dictionary, so it must be between 0 and 2.
    /// </summary>
    public void registerInit(ChunkComponent chunkComponent)
    {
        if (m_ChunkInitList[chunkComponent.m_iLayer].ContainsKey(chunkComponent.GetInstanceID()))
        {
            return;
        }
        m_ChunkInitList[chunkComponent.m_iLayer][chunkComponent.GetInstanceID()] = chunkComponent;
    }

    /// <summary>
    /// Each layer gets two passes: every enabled component runs beginChunk, and only then does
    /// every enabled component run fillInitArea, so no fill runs before all components of that
    /// layer have begun. Returns true if any component filled, which makes RealUpdate rebuild. Null
    /// and disabled entries are skipped, but they are still cleared.
    /// </summary>
    private bool actionInitList()
    {
        bool isWarOfChunk = false;
        for(int i = 0; i < m_ChunkInitList.Length; ++i)
        {
            if (null == m_ChunkInitList[i])
            {
                continue;
            }
            var iter = m_ChunkInitList[i].GetEnumerator();
            while (iter.MoveNext())
            {
                if (null == iter.Current.Value)
                {
                    continue;
                }
                if (!iter.Current.Value.enabled)
                {
                    continue;
                }
                iter.Current.Value.beginChunk();
            }
            // A fresh enumerator is needed because the first one is exhausted.
            iter = m_ChunkInitList[i].GetEnumerator();
            while( iter.MoveNext())
            {
                if (null == iter.Current.Value)
                {
                    continue;
                }
                if (!iter.Current.Value.enabled)
                {
                    continue;
                }
                isWarOfChunk = true;
                iter.Current.Value.fillInitArea();
            }
            // Clearing means each registration seeds at most once. A disabled component is dropped
            // without being seeded.
            m_ChunkInitList[i].Clear();
        }
        return isWarOfChunk;
    }

    void Start()
    {
        // Static paint checks on layer 0 return false until this graph is set.
        m_AStarGraph = AstarUtil.GetRhomGraph();
    }

    /// <summary>
    /// Scans every tk2dTileMap in the scene. When several objects match the same suffix, the last
    /// one found wins. Without a base map, the width and height are left unchanged.
    /// </summary>
    private void matchingTileMap()
    {
        tk2dTileMap[] findObjects = GameObject.FindObjectsOfType<tk2dTileMap>();
        for (int i = 0; i < findObjects.Length; ++i)
        {
            if (findObjects[i].gameObject.name.EndsWith("TileMap"))
            {
                tileMap = findObjects[i];
            }
            else if (findObjects[i].gameObject.name.EndsWith("WarOfChunkUnion"))
            {
                m_warOfChunkUnion = findObjects[i];
            }
            else if (findObjects[i].gameObject.name.EndsWith("WarOfChunkAlien"))
            {
                m_warOfChunkAlien = findObjects[i];
            }
            else if (findObjects[i].gameObject.name.EndsWith("WarOfChunkPoision"))
            {
                m_warOfChunkPoision = findObjects[i];
            }
        }
        if (null == tileMap)
        {
            return;
        }
        mapWidth = tileMap.width;
        mapHeight = tileMap.height;
    }

    public bool isOnWarOfChunk(Vector3 position)
    {
        // True only when the layer-0 cell under the position is tagged Alien.
        return checkChunkTag(position, WarOfChunkType.Alien);
    }
    /// <summary>
    /// 检查格子是否有该族颜色
    /// </summary>
    public bool checkChunkTag(Vector3 position,WarOfChunkType tag)
    {
        // z is forced to the chunk root depth so that a point at any depth resolves on the tile
        // plane.
        position.z = m_warOfChunkRootPos.z;
        int x, y;
        if (tileMap.GetTileAtPosition(position, out x, out y))
        {
            // Only layer 0 is consulted; tags on the upper layers do not affect the answer.
            if (tag == warChunkLayers[0, ChunkIndex.makeID(x, y)].playerTag)
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 得到该位置的族颜色
    /// </summary>
    public WarOfChunkType checkChunkTag(Vector3 position)
    {
        position.z = m_warOfChunkRootPos.z;
        int x, y;
        if (tileMap.GetTileAtPosition(position, out x, out y))
        {
            // The layer-0 tag is cast straight to the enum, so an on-map cell returns whatever its
            // tag holds.
            return (WarOfChunkType)warChunkLayers[0, ChunkIndex.makeID(x, y)].playerTag;
        }
        else
        {
            return WarOfChunkType.Neutral;
        }
    }

    /// <summary>
    /// True only if the tile and all eight neighbours on layer 0 are compatible with the tag.
    /// Off-map positions return false. Neighbours off the map are skipped.
    /// </summary>
    public bool isChunkCompatibilityTag(Vector3 position, WarOfChunkType tag)
    {
        position.z = m_warOfChunkRootPos.z;
        int x, y;
        if (tileMap.GetTileAtPosition(position, out x, out y))
        {
            var message = warChunkLayers[0, ChunkIndex.makeID(x, y)];
            if (!message.isTagCompatibility(tag))
            {
                return false;
            }
            // The eight neighbour calls cover the diagonals and the orthogonals. Their order
            // changes only which check returns first, not the result.
            if (!isNeighbourCompatibility(x + 1, y + 1, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x - 1, y - 1, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x + 1, y, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x, y + 1, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x - 1, y, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x, y - 1, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x + 1, y - 1, tag))
            {
                return false;
            }
            if (!isNeighbourCompatibility(x - 1, y + 1, tag))
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    private bool isNeighbourCompatibility(int x, int y, WarOfChunkType tag)
    {
        if (!tileMap.isRationalTile(x, y))
        {
            // Treating an off-map neighbour as compatible is what lets border tiles pass on their
            // in-map neighbours alone.
            return true;
        }
        return warChunkLayers[0, ChunkIndex.makeID(x, y)].isTagCompatibility(tag);
    }

    public void maskBuild()
    {
        // Defers work to the next RealUpdate, so any number of calls in one frame causes a single
        // rebuild.
        m_bNeedBuild = true;
    }

    /// <summary>
    /// The listener is attached to the layer-0 cell only. Unlike the queries, position.z is passed
    /// through unchanged. Off-map or out-of-range positions are ignored.
    /// </summary>
    public void registerEcology(ChunkMessage.actionChangePlayerTag actionChangeTag,Vector3 position)
    {
        int x, y;
        if (!tileMap.GetTileAtPosition(position, out x, out y))
        {
            return;
        }
        if (ChunkIndex.isOutOfRange(x, y))
        {
            return;
        }
        warChunkLayers[0, ChunkIndex.makeID(x, y)].addChangeTagLister(actionChangeTag);
    }

    public void addSide(int iLayer, int ID)
    {
        ChunkMessage message = warChunkLayers[iLayer, ID];
        // Full cells never enter the side list.
        if (message.isFull())
        {
            return;
        }
        m_ChunkSideList[iLayer].Add(ID, message);
    }

    public void removeSide(int iLayer, int ID)
    {
        m_ChunkSideList[iLayer].Remove(ID);
    }

    public void registerWeakNess(int iLayer,int ID, ChunkMessage msg)
    {
        // Like addSide, this throws if the ID is already registered on that layer.
        m_ChunkSideWeaknessList[iLayer].Add(ID, msg);
    }

    public void deregisterWeakNess(int iLayer,int ID)
    {
        m_ChunkSideWeaknessList[iLayer].Remove(ID);
    }

    /// <summary>
    /// Runs in a fixed order: seeding, then erosion, then at most one rebuild of all three maps,
    /// then the noise animation. When warOfChunkActive is false, all of these are skipped,
    /// including the animation.
    /// </summary>
    protected override void RealUpdate()
    {
        if(warOfChunkActive == false)
        {
            return;
        }
        bool isNeedBuild = actionInitList();
        // A pending request from maskBuild stays set; otherwise the seeding result decides. This
        // is a logical OR.
        m_bNeedBuild = (m_bNeedBuild == true ? true : isNeedBuild);

        if( updateWeakNess(PvpTime.deltaTime))
        {
            m_bNeedBuild = true;
        }

        this.m_fPassWaitTime += PvpTime.deltaTime;
        if (m_bNeedBuild)
        {
            m_bNeedBuild = false;
            // All three maps are rebuilt no matter which type changed.
            m_warOfChunkUnion.simpleModifyBuild();
            m_warOfChunkAlien.simpleModifyBuild();
            m_warOfChunkPoision.simpleModifyBuild();
        }
        updateChunkUVAnimation();
    }

    /// <summary>
    /// Both offsets grow linearly with level time scaled by 0.14. For example, at 10 s, time is
    /// 1.4, so Noise0 is (-0.98, 1.4) and Noise1 is (1.4, 1.4). The offsets are written to the
    /// material of each renderer on layer 0 of the Alien map (only if its shared material was
    /// found) and of the Poision map. Union chunks are not animated, and chunks without a renderer
    /// are skipped.
    /// </summary>
    private void updateChunkUVAnimation()
    {
        Vector2 noise0Offset = Vector2.zero;
        Vector2 noise1Offset = Vector2.zero;
        float time = PvpTime.timeSinceLevelLoad * 0.14f;
        noise0Offset.x = time * -0.7f;
        noise0Offset.y = time;
        noise1Offset = Vector2.one * time;
        if( null != m_shareMaterialAlien)
        {
            for (int i = 0; i < m_warOfChunkAlien.Layers[0].spriteChannel.chunks.Length; ++i)
            {
                var chunkInfo = m_warOfChunkAlien.Layers[0].spriteChannel.chunks[i];
                if (null == chunkInfo.renderer)
                {
                    continue;
                }
                chunkInfo.renderer.material.SetTextureOffset("_Noise0", noise0Offset);
                chunkInfo.renderer.material.SetTextureOffset("_Noise1", noise1Offset); 
            }
        }
        for (int i = 0; i < m_warOfChunkPoision.Layers[0].spriteChannel.chunks.Length; ++i)
        {
            var chunkInfo = m_warOfChunkPoision.Layers[0].spriteChannel.chunks[i];
            if (null == chunkInfo.renderer)
            {
                continue;
            }
            chunkInfo.renderer.material.SetTextureOffset("_Noise0", noise0Offset);
            chunkInfo.renderer.material.SetTextureOffset("_Noise1", noise1Offset);
        }
    }

    /// <summary>
    /// Fires once the accumulated time reaches m_fWeaknessTime, then resets the accumulator to
    /// zero, dropping any overshoot. Each weak cell is picked when PseudoRandom.Range(0, 10)
    /// returns 0. Selection ends before any erasure, so the dictionary is not being enumerated
    /// while cells change. Returns true if any block was erased.
    /// </summary>
    private bool updateWeakNess(float deltaTime )
    {
        m_fWeaknessWaitTime += deltaTime;
        if (m_fWeaknessTime > m_fWeaknessWaitTime)
        {
            return false;
        }
        m_fWeaknessWaitTime = 0.0f;
        bool isBuild = false;
        for (int layerIndex = 0; layerIndex < m_ChunkSideWeaknessList.Length; ++layerIndex)
        {
            var weaknessEnu = m_ChunkSideWeaknessList[layerIndex].GetEnumerator();
            while (weaknessEnu.MoveNext())
            {
                int ran = PseudoRandom.Range(0, 10);
                if (0 == ran)
                {
                    m_DePaintList.Add(weaknessEnu.Current.Key);
                }
            }
            for (int i = 0; i < m_DePaintList.Count; ++i)
            {
                int weekID = m_DePaintList[i];
                ChunkMessage message = warChunkLayers[layerIndex, weekID];
                // Erasing uses the cell's own tag, so the tag compatibility check is made against
                // the tag the cell already holds.
                if (dePaintCubeBrush(layerIndex, message.m_x, message.m_y, message.playerTag))
                {
                    isBuild = true;
                }
            }
            m_DePaintList.Clear();
        }
        return isBuild;
    }

    /// <summary>
    /// Paints the 2x2 block selected by the cell's painting corner type. All four cells must pass
    /// isCanBePaintCubeDynamic before any is touched, so a block is painted whole or not at all.
    /// The cells get corner bits 4, 8, 2 and 1 in getCornerIndex order. For example, corner type 0
    /// at (5,5) gives (4,4) bit 4, (5,4) bit 8, (5,5) bit 2 and (4,5) bit 1.
    /// </summary>
    public bool paintCubeBrush(int iLayer,int x, int y, WarOfChunkType chunkTag)
    {
        int paintX = x;
        int paintY = y;
        ChunkMessage message = warChunkLayers[iLayer,ChunkIndex.makeID(x, y)];
        int cornerType = message.getCornerType(true);
        //添加检测
        if(!isCanBePaintCubeDynamic(iLayer, x, y, cornerType, chunkTag))
        {
            return false;
        }

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 0);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        paintBase(message, 4, chunkTag);

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 1);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        paintBase(message, 8, chunkTag);

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 2);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        paintBase(message, 2, chunkTag);

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 3);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        paintBase(message, 1, chunkTag);
        return true;
    }

    /// <summary>
    /// Mirrors paintCubeBrush, using the erasing corner type from getCornerType(false) and clearing
    /// the same four bits. The whole block is checked before any bit is removed.
    /// </summary>
    public bool dePaintCubeBrush(int iLayer,int x, int y, WarOfChunkType chunkTag)
    {
        int paintX = x;
        int paintY = y;
        ChunkMessage message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        int cornerType = message.getCornerType(false);
        //添加检测
        bool isCan = isCanBeDepainCubeDynamic(iLayer,x, y, cornerType, chunkTag);
        if (!isCan)
        {
            return false;
        }

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 0);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        depaintBase(message, 4);

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 1);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        depaintBase(message, 8);

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 2);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        depaintBase(message, 2);

        paintX = x; paintY = y;
        getCornerIndex(ref paintX, ref paintY, cornerType, 3);
        message = warChunkLayers[iLayer,ChunkIndex.makeID(paintX, paintY)];
        depaintBase(message, 1);
        return true;
    }

    /// <summary>
    /// cornerType picks which 2x2 block around (x,y) is meant: 0 reaches toward -x,-y, 1 toward
    /// +x,-y, 2 toward +x,+y and 3 toward -x,+y. cornerIndex 0..3 always yields (min x, min y),
    /// (max x, min y), (max x, max y) and (min x, max y) of that block, which is why the brushes
    /// can pair each index with a fixed bit. Any other value leaves x and y unchanged.
    /// </summary>
    public void getCornerIndex(ref int x, ref int y, int cornerType, int cornerIndex)
    {
        switch (cornerType)
        {
            case 0:
                {
                    switch (cornerIndex)
                    {
                        case 0:
                            {
                                x -= 1;
                                y -= 1;
                            }
                            break;
                        case 1:
                            {
                                y -= 1;
                            }
                            break;
                        case 2:
                            {
                            }
                            break;
                        case 3:
                            {
                                x -= 1;
                            }
                            break;
                        default:
                            {
                            }
                            break;
                    }
                }
                break;
            case 1:
                {
                    switch (cornerIndex)
                    {
                        case 0:
                            {
                                y -= 1;
                            }
                            break;
                        case 1:
                            {
                                x += 1;
                                y -= 1;
                            }
                            break;
                        case 2:
                            {
                                x += 1;
                            }
                            break;
                        case 3:
                            {
                            }
                            break;
                        default:
                            {
                            }
                            break;
                    }
                }
                break;
            case 2:
                {
                    switch (cornerIndex)
                    {
                        case 0:
                            {
                            }
                            break;
                        case 1:
                            {
                                x += 1;
                            }
                            break;
                        case 2:
                            {
                                x += 1;
                                y += 1;
                            }
                            break;
                        case 3:
                            {
                                y += 1;
                            }
                            break;
                        default:
                            {
                            }
                            break;
                    }
                }
                break;
            case 3:
                {
                    switch (cornerIndex)
                    {
                        case 0:
                            {
                                x -= 1;
                            }
                            break;
                        case 1:
                            {
                            }
                            break;
                        case 2:
                            {
                                y += 1;
                            }
                            break;
                        case 3:
                            {
                                x -= 1;
                                y += 1;
                            }
                            break;
                        default:
                            {
                            }
                            break;
                    }
                }
                break;
            default:
                {
                }
                break;
        }
    }

    public bool isCanBePaintCubeStatic(ChunkMessage msg)
    {
        // Checks the block this cell would paint, on the cell's own layer.
        return isCanBePainCubeStatic(msg.m_iLayer, msg.m_x, msg.m_y, msg.getCornerType(true));
    }

    public bool isCanBePaintCubeDynamic(ChunkMessage msg)
    {
        return isCanBePaintCubeDynamic(msg.m_iLayer, msg.m_x, msg.m_y, msg.getCornerType(true),msg.playerTag);
    }

    /// <summary>
    /// Layers above 0 always pass. On layer 0, each of the four block cells must be growable in the
    /// A* graph.
    /// </summary>
    private bool isCanBePainCubeStatic(int iLayer, int x, int y, int cornerType)
    {
        if (0 != iLayer)
        {
            return true;
        }
        int tX = x;
        int tY = y;
        for (int i = 0; i < 4; ++i)
        {
            tX = x;
            tY = y;
            getCornerIndex(ref tX, ref tY, cornerType, i);
            if (!isCanBePaintStatic(iLayer,tX, tY))
            {
                return false;
            }
        }
        return true;
    }

    private bool isCanBePaintStatic(int iLayer, int x, int y)
    {
        if (null == m_AStarGraph)
        {
            return false;
        }
        return m_AStarGraph.isGrowable(x, y);
    }

    /// <summary>
    /// Every block cell must be on the map, must be growable for the tag, and must sit on a full
    /// cell in the layer below, so a layer can only grow on top of a completely filled lower layer.
    /// </summary>
    private bool isCanBePaintCubeDynamic(int iLayer, int x, int y, int cornerType, WarOfChunkType chunkTag)
    {
        int tX = x;
        int tY = y;
        for (int i = 0; i < 4; ++i)
        {
            tX = x;
            tY = y;
            getCornerIndex(ref tX, ref tY, cornerType, i);
            if (!isCanBePaintDynamic(iLayer, tX, tY, chunkTag))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Callers must pass on-map coordinates, because this method does not consult isRationalTile;
    /// isInRangeCube can be run first.
    /// </summary>
    private bool isCanBePaintRace(int iLayer, int x, int y, WarOfChunkType chunkTag)
    {
        int ID = ChunkIndex.makeID(x, y);
        ChunkMessage message = warChunkLayers[iLayer, ID];
        if (!message.isTagCompatibility(chunkTag))
        {
            return false;
        }
        return true;
    }

    public bool isInRangeCube(int iLayer,int x, int y, int cornerType)
    {
        // True only when all four cells of the block lie on the base map.
        int tX = x;
        int tY = y;
        for (int i = 0; i < 4; ++i)
        {
            tX = x;
            tY = y;
            getCornerIndex(ref tX, ref tY, cornerType, i);
            if (!tileMap.isRationalTile(tX, tY))
            {
                return false;
            }
        }
        return true;
    }

    public bool isCanBePaintRaceCube(int iLayer, int x, int y, int cornerType, WarOfChunkType chunkTag)
    {
        int tX = x;
        int tY = y;
        for (int i = 0; i < 4; ++i)
        {
            tX = x;
            tY = y;
            getCornerIndex(ref tX, ref tY, cornerType, i);
            if (!isCanBePaintRace(iLayer, tX, tY, chunkTag))
            {
                return false;
            }
        }
        return true;
    }

    private bool isCanBeDepainCubeDynamic(int iLayer, int x, int y, int cornerType,WarOfChunkType chunkTag)
    {
        int tX = x;
        int tY = y;
        for (int i = 0; i < 4; ++i)
        {
            tX = x;
            tY = y;
            getCornerIndex(ref tX, ref tY, cornerType, i);
            bool isCan = isCanBeDepaintDynamic(iLayer, tX, tY,chunkTag);
            if (!isCan)
            {
                return false;
            }
        }
        return true;
    }

    public bool isCanBePaintDynamic(int iLayer, int x, int y, WarOfChunkType chunkTag)
    {
        if (!tileMap.isRationalTile(x, y))
        {
            return false;
        }
        int ID = ChunkIndex.makeID(x, y);
        ChunkMessage message = warChunkLayers[iLayer, ID];
        if (!message.canBeGrow(chunkTag))
        {
            return false;
        }
        // Layer 0 has nothing beneath it, so only the growth rule applies there.
        int iUnderLayer = iLayer - 1;
        if (0 > iUnderLayer)
        {
            return true;
        }
        message = warChunkLayers[iUnderLayer, ID];
        if (!message.isFull())
        {
            return false;
        }
        return true;
    }

    private bool isCanBeDepaintDynamic(int iLayer, int x, int y, WarOfChunkType chunkTag)
    {
        if (!tileMap.isRationalTile(x, y))
        {
            return false;
        }
        int ID = ChunkIndex.makeID(x, y);
        ChunkMessage message = warChunkLayers[iLayer, ID];
        if (!message.isTagCompatibility(chunkTag))
        {
            return false;
        }
        // A cell can be erased only when the cell above it is empty, so layers are peeled from the
        // top down. The top layer has no cell above it.
        int iUpperLayer = iLayer + 1;
        if (totalLayerCount <= iUpperLayer)
        {
            return true;
        }
        ChunkMessage prviteMessage = warChunkLayers[iUpperLayer, ID];
        if (!prviteMessage.isEmpty())
        {
            return false;
        }
        return true;
    }

    private void paintBase(ChunkMessage msg, int baseType, WarOfChunkType chunkTag)
    {
        msg.addChunkIndex(baseType, chunkTag);
    }

    private void depaintBase(ChunkMessage msg, int indexBase)
    {
        msg.subChunkIndex(indexBase);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.gray;
        // The grid does not exist until Initialize has run.
        if (warChunkLayers == null) return;
        for (int i = 0; i < warChunkLayers.GetLength(0); ++i)
        {
            for (int j = 0; j < warChunkLayers.GetLength(1); j++)
            {
                ChunkMessage message = warChunkLayers[i, j];
                if (!message.isEmpty())
                {
                    Gizmos.color = Color.blue;
                }
                else
                {
                    continue;
                }
                int x, y;
                ChunkIndex.makeCoordinate(j, out x, out y);
                Vector3 pos = tileMap.GetTilePosition(x, y);
                pos.z = 0.0f;
            }
        }
    }
}
