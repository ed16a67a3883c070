/*
 * Tracks one cell of a layered tile grid in a territory game: a bitmask of up to four edge bits,
 * the faction that owns the cell, and per-faction counts of the origins registered on it.
 * addChunkIndex and subChunkIndex change the mask and redraw the cell through actionShow.
 * actionShow clamps the mask to a 0..15 index, recomputes the border state, and writes a tile into
 * the owning faction's tile map layer. Border and weakness flags are registered with the
 * WarOfChunkSys singleton, and listeners are told when the owner or the border state changes.
 * Origin counts decide weakness: a cell left with no origin of its own faction becomes weak.
 */
using UnityEngine;

using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

public class ChunkMessage
{
    /// <summary>
    /// Each member is a sum of the bits 2, 4, 8 and 16, so the values range from 0 (CT_0) to 30
    /// (CT_15) and are always even.
    /// </summary>
    public enum ChunkType
    {
        CT_0 = 0 << 1,
        CT_1 = 1 << 1,
        CT_2 = 1 << 2,
        CT_4 = 1 << 3,
        CT_8 = 1 << 4,
        CT_3 = (1 << 1) + (1 << 2),
        CT_5 = (1 << 1) + (1 << 3),
        CT_6 = (1 << 2) + (1 << 3),
        CT_7 = (1 << 1) + (1 << 2) + (1 << 3),
        CT_9 = (1 << 1) + (1 << 4),
        CT_10 = (1 << 2) + (1 << 4),
        CT_11 = (1 << 1) + (1 << 2) + (1 << 4),
        CT_12 = (1 << 3) + (1 << 4),
        CT_13 = (1 << 1) + (1 << 3) + (1 << 4),
        CT_14 = (1 << 2) + (1 << 3) + (1 << 4),
        CT_15 = (1 << 1) + (1 << 2) + (1 << 3) + (1 << 4),
    };
    public delegate void actionChangePlayerTag(WarOfChunkSys.WarOfChunkType playerTag);
    public delegate void actionSide(ChunkMessage msg);
    //------------------------------------------------------
    private int chunkType = 0;
    /// <summary>
    /// The drawn index. actionShow sets it to chunkType clamped to 0..15, and getCornerType
    /// switches on it.
    /// </summary>
    public int m_index = 0;
    public tk2dTileMap m_WarOfChunkTileMapUnion;
    public tk2dTileMap m_WarOfChunkTileMapAlien;
    public tk2dTileMap m_warOfChunkTileMapPoison;
    private TextMesh m_txt = null;
    public int m_x = 0;
    public int m_y = 0;
    public int m_iLayer = 0;
    /// <summary>
    /// The cell on the layer below. When this cell's mask drops to zero, actionShow redraws that
    /// cell instead of writing a tile here.
    /// </summary>
    public ChunkMessage m_underChunkMessage = null;
    WarOfChunkSys.WarOfChunkType m_chunkType = WarOfChunkSys.WarOfChunkType.Neutral;

    private tk2dRuntime.TileMap.Layer m_warLayerPlayer = null;
    private tk2dRuntime.TileMap.Layer m_warLayerPlayerAI = null;
    private tk2dRuntime.TileMap.Layer m_warLayerPoision = null;

    /// <summary>
    /// Holds the cell's coordinates and ID; getChunkIndex rebuilds it from m_x and m_y on each
    /// call.
    /// </summary>
    private ChunkIndex m_chunkIndex = new ChunkIndex();
    /// <summary>
    /// These count the origins per faction that were added by addChunkOrigin and not yet removed;
    /// canBeGrow only tests whether the count is above zero.
    /// </summary>
    private int m_ChunkOriginCountUnion = 0;
    private int m_ChunkOriginCountAlien = 0;
    private int m_ChunkOriginCountPoision = 0;

    public bool m_bQuiteSide = false;//被包围不可被占领的格子
    /// <summary>
    /// Called by executeListener when the border state changes; origins subscribe and unsubscribe
    /// through addChunkOrigin and removeChunkOrigin.
    /// </summary>
    public actionSide actionSideListener = null;
    actionChangePlayerTag actionChangePlayerTagListener = null;

    //---------------------------------------------
    bool m_bIsSide = false;
    GameObject m_AttachGizmo = null;
    private WarOfChunkSys m_ChunkSystem = null;
    Vector3 m_chunkPosition;
    public bool m_isWeaknessSide = false;
    /// <summary>
    /// Only layer 0 of each of the three tile maps is used, and the world position comes from the
    /// player tile map alone.
    /// </summary>
    public ChunkMessage(tk2dTileMap tileMapPlayer, tk2dTileMap tileMapPlayerAI, tk2dTileMap tileMapPoision, int x, int y)
    {
        m_WarOfChunkTileMapUnion = tileMapPlayer;
        m_WarOfChunkTileMapAlien = tileMapPlayerAI;
        m_warOfChunkTileMapPoison = tileMapPoision;
        m_x = x;
        m_y = y;
        m_warLayerPlayer = tileMapPlayer.Layers[0];
        m_warLayerPlayerAI = tileMapPlayerAI.Layers[0];
        m_warLayerPoision = tileMapPoision.Layers[0];
        // WarOfChunkSys must already exist as a level singleton when a cell is constructed,
        // because updateWeaknessSide uses this cached reference.
        m_ChunkSystem = LevelSingleton<WarOfChunkSys>.Instance;
        m_chunkPosition = tileMapPlayer.GetTilePosition(x, y);
        m_chunkIndex.x = x; m_chunkIndex.y = y;
        m_chunkIndex.ID = 0;
        m_chunkIndex.initIndexID(x, y);
    }

    public int getID()
    {
        return m_chunkIndex.ID;
    }
    //-----------
    public WarOfChunkSys.WarOfChunkType playerTag
    {
        get { return m_chunkType; }
        // The listener fires on every assignment, even when the value does not change.
        set
        {
            m_chunkType = value;
            if (null != actionChangePlayerTagListener)
            {
                actionChangePlayerTagListener(m_chunkType);
            }
        }
    }

    public GameObject attachGizmo
    {
        get { return m_AttachGizmo; }
    }

    public Vector3 chunkPosition
    {
        get { return m_chunkPosition; }
    }
    //============方格阵营属性
    /// <summary>
    /// 判断是否是一个据点中的格子
    /// </summary>
    public bool bIsSide
    {
        get { return m_bIsSide; }
        // Repeating the same value is a no-op, so the registry calls and listeners run only on
        // real transitions.
        set
        {
            if (m_bIsSide == value)
            {
                return;
            }
            m_bIsSide = value;
            if (m_bIsSide)
            {
                // 加入该该层的据点集合中
                LevelSingleton<WarOfChunkSys>.Instance.addSide(m_iLayer, getID());
            }
            else
            {   // 从该层的据点集合中剔除
                LevelSingleton<WarOfChunkSys>.Instance.removeSide(m_iLayer, getID());

                // A cell that stops being a border because it emptied also loses its weakness
                // flag; a cell that became full keeps it.
                if (isEmpty())
                {
                    bIsWeakness = false;
                }
            }
            // This runs after the registry update, so the weakness registry sees the new border
            // value before listeners are called.
            updateWeaknessSide();
            executeListener();
        }
    }

    public void executeListener()
    {
        if (null != actionSideListener)
        {
            actionSideListener(this);
        }
    }
    /// <summary>
    /// A cell counts as a weakness side only while it is both weak and a border. It registers or
    /// deregisters only when that combined value flips, so repeated calls are cheap.
    /// </summary>
    void updateWeaknessSide()
    {
        bool bIsNewWeakness = (bIsWeakness && bIsSide);
        if (bIsNewWeakness != m_isWeaknessSide)
        {
            m_isWeaknessSide = bIsNewWeakness;
            if (m_isWeaknessSide)
            {
                m_ChunkSystem.registerWeakNess(m_iLayer, getID(), this);
            }
            else
            {
                m_ChunkSystem.deregisterWeakNess(m_iLayer, getID());
            }
        }
    }
    //解决判断是否有弱点部分响应不及时的问题，tag（将会篡位的一方）属性为弱点
    bool m_bIsWeakness = false;
    public bool bIsWeakness
    {
        get { return m_bIsWeakness; }
        // Unlike bIsSide, this setter recomputes on every assignment, even when the value is the
        // same.
        set { m_bIsWeakness = value; updateWeaknessSide(); }
    }
    //---------------------
    /// <summary>
    /// 被包围！
    /// </summary>
    public bool bIsQuiteSide
    {
        get { return m_bQuiteSide; }
        set
        {
            if (m_bQuiteSide == value)
            {
                return;
            }
            m_bQuiteSide = value;
        }
    }

    public void addChangeTagLister(actionChangePlayerTag actionChangeTag)
    {
        if (null == actionChangeTag)
        {
            return;
        }
        actionChangePlayerTagListener += actionChangeTag;
        // The new listener is invoked once right away with the current tag, so it starts in sync
        // without waiting for a change.
        actionChangeTag(playerTag);
    }

    public bool isTagCompatibility(WarOfChunkSys.WarOfChunkType chunkTag)
    {
        // A neutral cell accepts any faction; otherwise only its own faction matches.
        if (playerTag == WarOfChunkSys.WarOfChunkType.Neutral) //中立
        {
            return true;
        }
        if (chunkTag == playerTag)  //阵营符合
        {
            return true;
        }
        return false;
    }

    public ChunkIndex getChunkIndex()
    {
        // The index is refreshed from the public m_x and m_y, so changes made to those fields show
        // up in the returned ID.
        m_chunkIndex.x = m_x; m_chunkIndex.y = m_y;
        m_chunkIndex.initIndexID(m_x, m_y);
        return m_chunkIndex;
    }

    public void addChunkOrigin(actionSide actionFunction, WarOfChunkSys.WarOfChunkType type)
    {

        // A Neutral or unknown type changes no count, but its listener is still subscribed.
        if (type == WarOfChunkSys.WarOfChunkType.Alien)
        {
            ++m_ChunkOriginCountAlien;
        }
        else if (type == WarOfChunkSys.WarOfChunkType.Union)
        {
            ++m_ChunkOriginCountUnion;
        }
        else if (type == WarOfChunkSys.WarOfChunkType.Poision)
        {
            ++m_ChunkOriginCountPoision;
        }
        actionSideListener += actionFunction;

        // For example, the first Union origin added to a Union cell makes canBeGrow true and
        // clears the weakness flag.
        if (canBeGrow() && type == m_chunkType)
        {
            bIsWeakness = false;
        }
    }
    public void removeChunkOrigin(actionSide actionFunction, WarOfChunkSys.WarOfChunkType type)
    {
        if (type == WarOfChunkSys.WarOfChunkType.Union)
        {
            --m_ChunkOriginCountUnion;
        }
        else if (type == WarOfChunkSys.WarOfChunkType.Alien)
        {
            --m_ChunkOriginCountAlien;
        }
        else if (type == WarOfChunkSys.WarOfChunkType.Poision)
        {
            --m_ChunkOriginCountPoision;
        }
        actionSideListener -= actionFunction;

        // When the last origin of the cell's own faction is removed, canBeGrow returns false and
        // the cell is marked weak.
        if (!canBeGrow() && type == m_chunkType)
        {
            bIsWeakness = true;
        }
    }

    //是否四个方向都没有同伴
    public bool canBeGrow()
    {
        return canBeGrow(m_chunkType);
    }
    public bool canBeGrow(WarOfChunkSys.WarOfChunkType toGrowTag)
    {
        if (toGrowTag == WarOfChunkSys.WarOfChunkType.Union)
        {
            return (0 < m_ChunkOriginCountUnion);
        }
        else if (toGrowTag == WarOfChunkSys.WarOfChunkType.Alien)
        {
            return (0 < m_ChunkOriginCountAlien);
        }
        else if (toGrowTag == WarOfChunkSys.WarOfChunkType.Poision)
        {
            return (0 < m_ChunkOriginCountPoision);
        }
        // Neutral always returns false here, so a neutral cell can never clear its weakness
        // through origins.
        return false;
    }
    /// <summary>
    /// 这个点是否为空
    /// </summary>
    public bool isEmpty()
    {
        return (((int)ChunkType.CT_0) == chunkType);
    }
    /// <summary>
    /// 外争型阵地
    /// </summary>
    public bool isFull()
    {
        // The test uses chunkType and not m_index, so any mask of 15 or more counts as full; for
        // example, 2+4+8+16 = 30.
        return (15 <= chunkType);
    }
    public int getCornerType(bool isOutSide = true)
    {
        // Full and empty cells both report CCT_2 before the switch is reached.
        if ((isFull() || isEmpty()))
        {
            return (int)ChunkCornerType.CCT_2;
        }
        int retChunkType = (int)ChunkCornerType.CCT_0;
        switch (m_index)
        {
            //1
            case 1:
                {
                    retChunkType = (int)ChunkCornerType.CCT_3;
                }
                break;
            //2+1
            case 2:
                {
                    retChunkType = (int)ChunkCornerType.CCT_2;
                }
                break;
            //4+1
            case 3:
                {
                    retChunkType = (int)ChunkCornerType.CCT_2;
                }
                break;
            //8+1
            case 4:
                {
                    retChunkType = (int)ChunkCornerType.CCT_0;
                }
                break;
            //2+4
            case 5:
                {
                    retChunkType = (int)ChunkCornerType.CCT_3;
                }
                break;
            //2+8
            case 6:
                {
                    retChunkType = (int)ChunkCornerType.CCT_1;
                }
                break;
            //4+8
            //0100
            //1000
            case 7:
                {
                    retChunkType = (int)ChunkCornerType.CCT_3;
                }
                break;
            //2+4+8
            //0001
            //1000
            //0010
            case 8:
                {
                    retChunkType = (int)ChunkCornerType.CCT_2;
                }
                break;
            //2+4 + 1
            //0010
            //1100
            //0001
            //1000
            case 9:
                {
                    retChunkType = (int)ChunkCornerType.CCT_2;
                }
                break;
            //4+8+1
            //0100
            //1001
            case 10:
                {
                    retChunkType = (int)ChunkCornerType.CCT_1;
                }
                break;
            //2+4+8+1
            //0011
            //1000
            //0100
            case 11:
                {
                    retChunkType = (int)ChunkCornerType.CCT_2;
                }
                break;
            //2+8+1
            //0010
            //0101
            //1000
            case 12:
                {
                    retChunkType = (int)ChunkCornerType.CCT_1;
                }
                break;
            //2+4+1
            //0110
            //1001
            case 13:
                {
                    retChunkType = (int)ChunkCornerType.CCT_0;
                }
                break;
            //2+4+8+1
            //0110
            //0100
            //1001
            case 14:
                {
                    retChunkType = (int)ChunkCornerType.CCT_1;
                }
                break;
            // Any m_index outside 1..14 falls through here and leaves the result at CCT_0.
            default://卧槽拉伸成这样，这个类型就不见了
                {
                }
                break;

        }
        if (!isOutSide)
        {
            // For inner corners, the value is shifted by two and wrapped modulo 4.
            retChunkType = (retChunkType + 2) % 4;
        }

        return retChunkType;
    }

    void clearChunkIndex()
    {
        //可以先清本格的砖头
        chunkType = 0;
        // Redrawing at 0 also makes the cell non-border and may hand the redraw to
        // m_underChunkMessage.
        makeShowIndex(false);
    }
    /// <summary>
    /// 不能加砖块
    /// </summary>
    /// <param name="chunkTag">种子</param>
    public void addChunkIndex(int baseType, WarOfChunkSys.WarOfChunkType chunkTag)
    {
        //<<1 其实是不用考虑方位，结果只是个序号.......
        if (0 < (chunkType & baseType))
        {
            return;
        }
        // If any bit of baseType is already set, the whole call is ignored. Otherwise, for
        // example, 4 plus baseType 8 gives 12, the owner becomes chunkTag, and the cell is
        // redrawn.
        chunkType += baseType;
        playerTag = chunkTag;
        makeShowIndex(false);
    }
    /// <summary>
    /// 是否自己本身死..
    /// </summary>
    /// <param name="chunkIndex"></param>
    public bool subChunkIndex(int chunkIndex)
    {
        // The call returns false and does nothing when none of the given bits are set.
        if (0 == (chunkType & chunkIndex))
        {
            return false;
        }
        chunkType -= chunkIndex;
        // The redraw runs before the tag is reset to Neutral, so the empty tile 22 is still
        // written to the old owner's layer.
        makeShowIndex(false);
        if ((int)ChunkType.CT_0 == chunkType)
        {
            // The attached object is cleared only for an active gizmo on a Union cell; in other
            // cases the reference is kept.
            if (null != m_AttachGizmo && WarOfChunkSys.WarOfChunkType.Union == playerTag && m_AttachGizmo.activeSelf)//是玩家基地
            {
                m_AttachGizmo.SendMessage("clearSprite", SendMessageOptions.DontRequireReceiver);
                m_AttachGizmo = null;
            }
            // A true result tells the caller that this cell is now empty and neutral.
            playerTag = WarOfChunkSys.WarOfChunkType.Neutral;
            return true;
        }
        return false;
    }

    public void makeShowIndex(bool force = false)
    {
        actionShow(chunkType, force);
    }
    void checkQuiteSide()
    {
        // Once a cell is marked as surrounded, it stays that way; the static paint check runs only
        // while the flag is false.
        if (bIsQuiteSide)
        {
            return;
        }
        bIsQuiteSide = !LevelSingleton<WarOfChunkSys>.Instance.isCanBePaintCubeStatic(this);//是否被完全包围，不可植物
    }
    /// <summary>
    /// 修改所有数据
    /// </summary>
    void updateSideState()
    {
        checkQuiteSide();
        // A cell with some bits set but not all of them is a border; empty and full cells are not.
        if (isFull() || isEmpty())
        {
            bIsSide = false;
        }
        else
        {
            bIsSide = true;
        }
    }

    /// <summary>
    /// 根据不同的TAG值播放 不同的光效   玩家的光效十分复杂 
    /// 
    /// 上兵伐谋  
    /// </summary>
    void actionShow(int newIndex, bool force)
    {
        // An unchanged index is skipped unless force is set, which the cell above uses to redraw
        // this one.
        if (newIndex == m_index && !force)
        {
            return;
        }
        // The mask is clamped here, so a mask of 20 (4+16) is drawn as 15.
        m_index = System.Math.Max(0, System.Math.Min(newIndex, 15));//超过15则直接=15
        updateSideState();
        // The check uses the raw newIndex, and the method returns before writing a tile on this
        // layer.
        if ((0 == newIndex) && (null != m_underChunkMessage))//修改下
        {
            m_underChunkMessage.makeShowIndex(true);
            return;
        }
        int finalIndex = 22;
        if (0 != m_index)
        {
            finalIndex = m_index;
            // Index 15 uses texture slot 0 and is then shifted by layer. For example, on layer 1,
            // mask 6 gives tile 30 and mask 15 gives tile 24.
            if (15 == m_index)
            {
                finalIndex = 0;
            }
            finalIndex = getChunkTextureIndex(finalIndex);
        }
        else
        {
            // Tile 22 is written without the layer offset.
            finalIndex = 22;//经过资源
        }
        switch (playerTag)
        {
            case WarOfChunkSys.WarOfChunkType.Union:
                {
                    // 之前用来实现格子光效变化的关键点
                    // 当更新格子的显示类型时使用
                    m_warLayerPlayer.SetRawTileModify(m_x, m_y, finalIndex);
                }
                break;
            case WarOfChunkSys.WarOfChunkType.Alien:
                {
                    m_warLayerPlayerAI.SetRawTileModify(m_x, m_y, finalIndex);
                }
                break;
            case WarOfChunkSys.WarOfChunkType.Poision:
                {
                    m_warLayerPoision.SetRawTileModify(m_x, m_y, finalIndex);
                }
                break;
            // Neutral cells write no tile on any layer.
            default:
                break;
        }
    }

    /// <summary>
    /// On a match, the offset is added only the first time, as tracked by oldAlready and
    /// newAlready. For example, with addIndexBase 24 and currentIndex 6, the first match gives 30
    /// and later matches give 24.
    /// </summary>
    bool checkBaseIndex(int baseIndex, int currentIndex, out int addFinalIndex, int addIndexBase, out bool newAlready, bool oldAlready)
    {
        newAlready = oldAlready;
        addFinalIndex = addIndexBase;
        if (baseIndex != currentIndex)
        {   //只是检查类型
            return false;
        }
        if (oldAlready)//更改
        {
            return true;
        }
        newAlready = true;
        addFinalIndex = addIndexBase + currentIndex;//为什么加偏移？
        return true;
    }
    //-----------动画接口
    int getChunkTextureIndex(int index)
    {
        // Each layer owns a block of 24 tile indices.
        return index + 24 * m_iLayer;
    }

    //---------以下函数可以删除,点击基地时候是否需要当前点的显示
    void updateTextMessage()
    {

    }

    void showTextMesh(Vector3 pos)
    {
        // The new object is kept only through m_txt.
        GameObject bs = new GameObject();
        m_txt = bs.AddComponent<TextMesh>();
        bs.transform.position = pos;
        m_txt.offsetZ = -2;
        m_txt.characterSize = 20;
        m_txt.anchor = TextAnchor.MiddleCenter;

    }
    //创建Attach
    /*
     *@basObj 附加的格子物体，一般是目标建筑物
     *@parentObj 部分组容器
     **/
    public GameObject createGizmo(GameObject basObj, ChunkComponent parentObj, valriren.RhombusGridGraph graph, bool randomPos = true)
    {
        // A cell holds at most one gizmo; a second call returns null.
        if (null != m_AttachGizmo)
        {
            return null;
        }
        Vector3 pos = LevelSingleton<WarOfChunkSys>.Instance.tileMap.GetTilePosition(m_x, m_y);
        float fHalfSpacing = parentObj.m_GizmoSpacing / 2.0f;
        if (randomPos)
        {
            // The jitter spans plus or minus half of the parent's gizmo spacing, scaled by 64 on x
            // and 32 on y.
            pos.x += PseudoRandom.Range(-fHalfSpacing, fHalfSpacing) * 64f;
            pos.y += PseudoRandom.Range(-fHalfSpacing, fHalfSpacing) * 32f;
        }
        int x, y;
        // The jittered position is mapped back to a tile, so the paint check is made on the cell
        // where the gizmo actually lands, which may be a neighbour.
        LevelSingleton<WarOfChunkSys>.Instance.tileMap.GetTileAtPosition(pos, out x, out y);
        if (LevelSingleton<WarOfChunkSys>.Instance.isCanBePaintDynamic(parentObj.m_iLayer, x, y, parentObj.chunkType))
        {
            // The z value comes from the template, so the gizmo sorts like the object it copies.
            pos.z = basObj.transform.position.z;
            GameObject pCubeObject = PoolUtil.InstantiateWithPool(basObj, pos, Quaternion.identity);
            if (null == pCubeObject)
            {
                return null;
            }
            // The reference is stored only when the pool returns an object, so a failed spawn
            // leaves the cell free for another try.
            m_AttachGizmo = pCubeObject;
            return m_AttachGizmo;
        }
        return null;
    }
}
