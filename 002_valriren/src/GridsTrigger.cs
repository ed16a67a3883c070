/*
 * Keeps a static grid of linked lists, one list per cell, sized from the first tk2dTileMap found,
 * and lets each trigger find the other triggers that share its cells. Each update, RealUpdate maps
 * the transform's position to a cell through the rhombus grid graph from AstarUtil, moves the
 * trigger's entry between cell lists and marks the contained data dirty. RealLateUpdate then scans
 * the cells at the offset arrays around that cell, compares what it finds with the previous pass,
 * and sends enter, stay and exit messages to this GameObject through SendMessage. In
 * OnlyCheckContained mode the late update is skipped, and the components in those cells are copied
 * into a fixed-size array when GetFixedTriggersArray is called. Static queries return detected
 * triggers within a Manhattan cell distance of a point; the grid is built on first use and emptied
 * by ClearResource.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren;

public class GridsTrigger : PvpBehaviour
{
    /// <summary>
    /// Map width and height are divided by this to size the grid, and it is passed to
    /// GetNearestCell; with 1, each tile is one cell.
    /// </summary>
    public static int CELL_SIZE = 1;
    public static int MAX_OVERLAP = 4;
    [HideInInspector]
    public const int MAX_CONTAINED = 256;

    /// <summary>
    /// Set in Start from the overridable GetToBeContainedComponent, so it is null before Start
    /// runs, and detectors skip triggers whose value is null.
    /// </summary>
    private Component ToBeContainedComponent;
    public Component toBeContainedComponent
    {
        get { return ToBeContainedComponent; }
    }
    /// <summary>
    /// Subclasses can override this to hand out a different component to detectors; the base
    /// returns the trigger itself.
    /// </summary>
    protected virtual Component GetToBeContainedComponent()
    {
        return this;
    }

    /// <summary>
    /// Parallel arrays of cell offsets relative to the trigger's own cell; cellsx[i] pairs with
    /// cellsy[i], and the loops run over cellsx.Length, so cellsy must be at least as long.
    /// </summary>
    [HideInInspector][SerializeField] public int[] cellsx = new int[1];
    [SerializeField][HideInInspector] public int[] cellsy = new int[1];
    /// <summary>
    /// GridsTriggerTester passes this as the Manhattan radius of its query.
    /// </summary>
    [HideInInspector][SerializeField] public int range = 0;
    /// <summary>
    /// The cell of the current position, written by UpdateCellData and reused by
    /// UpdateContainedTriggers as the origin for the offsets.
    /// </summary>
    private int cx = 0;
    private int cy = 0;
    /// <summary>
    /// Must be set before Start runs, because Start is where the rotated offset arrays are
    /// allocated.
    /// </summary>
    public bool enableRotate = false;
    /// <summary>
    /// Set on every update and cleared by UpdateContainedTriggers, so GetFixedTriggersArray
    /// recomputes at most once per update.
    /// </summary>
    public bool containedDirty = false;

    /// <summary>
    /// Triggers found on the previous pass; comparing them with the current pass yields the enter,
    /// stay and exit sets.
    /// </summary>
    private HashSet<GridsTrigger> lastContainedTriggers = new HashSet<GridsTrigger>();
    private Transform m_transform;
    /// <summary>
    /// The grid cell this trigger is listed in, or -1 when it is in none; CleanUp uses it to remove
    /// the entry.
    /// </summary>
    private int cellx = -1;
    private int celly = -1;
    private Vector3 prePosition = Vector3.zero;
    /// <summary>
    /// Count of valid leading entries in the contained array in OnlyCheckContained mode.
    /// </summary>
    public int nContained = 0;
    public int[] rotatedCellsX;
    public int[] rotatedCellsY;

    void Start()
    {
        ToBeContainedComponent = GetToBeContainedComponent();
        if (enableRotate) InitRotateCellArray();
        m_transform = transform;
        prePosition = Vector3.zero;
    }

    /// <summary>
    /// While this is false, UpdateCellData leaves the grid registration untouched.
    /// </summary>
    private bool positionHasChanged
    {
        get { return m_transform.position != prePosition; }
    }

    /// <summary>
    /// Cells are refreshed here in the update, so the late-update scan already sees this frame's
    /// positions.
    /// </summary>
    protected override void RealUpdate()
    {
        UpdateCellData();
        containedDirty = true;
    }

    protected override void RealLateUpdate()
    {
        // In OnlyCheckContained mode the contained array is filled only when GetFixedTriggersArray
        // is called.
        if (!OnlyCheckContained) UpdateContainedTriggers();
    }

    protected override void OnEnable()
    {
        if (m_transform == null)
        {
            m_transform = transform;
        }
    }

    protected override void OnDisable()
    {
        // Removing the grid entry means disabled triggers are no longer returned by queries or
        // seen by detectors.
        CleanUp();
    }

    #region dectector/dectected
    /// <summary>
    /// Called only from the IsDetector setter when the value changes; it does nothing when no
    /// QueueUpdator instance exists.
    /// </summary>
    void OnDectectorChange(bool dectector)
    {
        if (LevelSingleton<QueueUpdator>.Instance == null) return;
        if (dectector)
        {
            LevelSingleton<QueueUpdator>.Instance.AddMethod(UpdateContainedTriggers, ActionGroupID.AG_GT);
        }
        else
        {
            LevelSingleton<QueueUpdator>.Instance.RemoveMethod(UpdateContainedTriggers, ActionGroupID.AG_GT);
        }
    }

    /// <summary>
    /// 获取范围内有被侦测的对象
    /// </summary>
    public static GridsTrigger[] GetDetectedInRange(Vector3 center, int range)
    {
        HashSet<GridsTrigger> result = new HashSet<GridsTrigger>();
        int cx = 0, cy = 0;
        if (Position2CellPosition(center, ref cx, ref cy))
        {
            for (int x = 0; x < MapCellsX; x++)
            {
                for (int y = 0; y < MapCellsY; y++)
                {
                    // Range is a Manhattan distance in cells: with center cell (5,5) and range 1,
                    // the cells (5,5), (4,5), (6,5), (5,4) and (5,6) match. Every map cell is
                    // tested, so the cost grows with map size rather than range.
                    if (Mathf.Abs(x - cx) + Mathf.Abs(y - cy) <= range)
                    {
                        var e = globalCells[x, y].GetEnumerator();
                        while (e.MoveNext())
                        {
                            if (e.Current.IsDetected)
                            {
                                result.Add(e.Current);
                            }
                        }
                    }
                }
            }
        }
        // When the position does not map to a cell, the set stays empty and a zero-length array is
        // returned.
        GridsTrigger[] outputArray = new GridsTrigger[result.Count];   
        result.CopyTo(outputArray);
        return outputArray;
    }

    /// <summary>
    /// Same query as above, but it clears and refills the caller's list instead of allocating an
    /// array; the Contains check keeps each trigger once.
    /// </summary>
    public static void GetDetectedInRange(Vector3 center, int range, List<GridsTrigger> result)
    {
        if (result == null)
            result = new List<GridsTrigger>();
        else
            result.Clear();

        int cx = 0, cy = 0;
        if (Position2CellPosition(center, ref cx, ref cy))
        {
            for (int x = 0; x < MapCellsX; x++)
            {
                for (int y = 0; y < MapCellsY; y++)
                {
                    if (Mathf.Abs(x - cx) + Mathf.Abs(y - cy) <= range)
                    {
                        var e = globalCells[x, y].GetEnumerator();
                        while (e.MoveNext())
                        {
                            if (e.Current.IsDetected)
                            {
                                if (!result.Contains(e.Current))
                                    result.Add(e.Current);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the trigger query into a fresh list, then keeps only the triggers whose GameObject has
    /// a BaseUnit component.
    /// </summary>
    public static void GetDetectedInRange(Vector3 center, int range, List<BaseUnit> result)
    {
        if (result == null)
            result = new List<BaseUnit>();
        else
            result.Clear();

        List<GridsTrigger> listResult = new List<GridsTrigger>();
        GetDetectedInRange(center, range, listResult);

        foreach (GridsTrigger gt in listResult)
        {
            BaseUnit unit = gt.GetComponent<BaseUnit>();
            if (unit != null)
                result.Add(unit);
        }
    }
    #endregion

    #region calculate
    protected void UpdateCellData()
    {
        // Builds the static grid lazily when it is missing.
        if ((globalCells == null) || (map == null))
        {
            Initialize();
        }
        // Rotated offsets are recomputed on every call, even when the position has not changed.
        if (enableRotate) CalculateRotatedCells();
        if (!positionHasChanged)
        {
            return;
        }
        cx = 0;
        cy = 0;
        // Registration happens only when the position maps to a cell and IsDetected is set.
        if (Position2CellPosition(transform.position, ref cx, ref cy) && IsDetected)
        {
            for (int i = 0; i < cellsx.Length; i++)
            {
                int x = cx + GetCellX(i), z = cy + GetCellY(i);
                // When the trigger is not yet in any list, it is added to the offset cell if that
                // cell lies on the map.
                if (cellx == -1 || celly == -1)
                {
                    if (x >= 0 && x < MapCellsX && z >= 0 && z < MapCellsY)
                    {
                        cellx = x;
                        celly = z;
                        globalCells[cellx, celly].AddLast(this);
                    }
                }
                else if (x != cellx || z != celly)
                {
                    // The old cell is left even when the new one is off the map, after which cellx
                    // and celly are reset so the trigger registers again when it returns.
                    globalCells[cellx, celly].Remove(this);
                    if (x >= 0 && x < MapCellsX && z >= 0 && z < MapCellsY)
                    {
                        cellx = x;
                        celly = z;
                        globalCells[cellx, celly].AddLast(this);
                    }
                    else
                    {
                        cellx = -1;
                        celly = -1;
                    }
                }
            }
        }
    }
    #endregion

    #region update contained triggers
    /// <summary>
    /// Returns the shared array; it is filled only in OnlyCheckContained mode, only the first
    /// nContained entries are valid, and it is refilled in place on the next recompute.
    /// </summary>
    public Component[] GetFixedTriggersArray()
    {
        if (containedDirty)
        {
            UpdateContainedTriggers();
        }
        return contained;
    }
    protected Component[] contained = new Component[MAX_CONTAINED];
    protected void UpdateContainedTriggers()
    {
        // The dirty flag is cleared before the IsDetector check, so non-detectors are also treated
        // as up to date.
        containedDirty = false;
        if (!IsDetector) return;

        if (OnlyCheckContained)
        {
            // 检查到包含自身的网格包含的所有TRIGGER
            nContained = 0;
            for (int i = 0; i < cellsx.Length; i ++)
            {
                int x = cx + GetCellX(i), z = cy + GetCellY(i);
                if (x >= 0 && x < MapCellsX && z >= 0 && z < MapCellsY)
                {
                    var e = globalCells[x, z].GetEnumerator();
                    while (e.MoveNext())
                    {
                        GridsTrigger gt = e.Current;
                        if (gt == this) continue;
                        // Once the array holds MAX_CONTAINED (256) components, further triggers
                        // are not recorded.
                        if (nContained >= MAX_CONTAINED) break;
                        if (gt.ToBeContainedComponent != null)
                            contained[nContained++] = gt.ToBeContainedComponent;
                    }
                    if (nContained >= MAX_CONTAINED) break;
                }
            }

            return;
        }

        // The two member sets are reused on every pass instead of being allocated each time.
        newlyContainedTriggers.Clear();
        stayingTriggers.Clear();

        for (int i = 0; i < cellsx.Length; i++)
        {
            int x = cx + GetCellX(i), z = cy + GetCellY(i);
            if (x >= 0 && x < MapCellsX && z >= 0 && z < MapCellsY)
            {
                var e = globalCells[x, z].GetEnumerator();
                while (e.MoveNext())
                {
                    GridsTrigger gt = e.Current;
                    if (gt == this) continue;
                    // Example: last pass {A,B}, cells now hold {B,C}; C goes to newly contained
                    // and B to staying.
                    if (!lastContainedTriggers.Contains(gt))
                    {
                        newlyContainedTriggers.Add(gt);
                    }
                    else
                    {
                        stayingTriggers.Add(gt);
                    }
                }
            }
        }

        // After this, lastContainedTriggers holds only the triggers seen before but not now; in
        // the example above it is {A}, the exits.
        lastContainedTriggers.ExceptWith(stayingTriggers);

        if (SendEnterMessage)
        {
            foreach (GridsTrigger gt in newlyContainedTriggers)
            {
                SendMessage("OnTriggerEnterGT", gt, SendMessageOptions.DontRequireReceiver);
            }
        }
        if (SendStayMessage)
        {
            foreach (GridsTrigger gt in stayingTriggers)
            {
                SendMessage("OnTriggerStayGT", gt, SendMessageOptions.DontRequireReceiver);
            }
        }
        if (SendExitMessage)
        {
            foreach (GridsTrigger trigger in lastContainedTriggers)
            {
                if (trigger == null) // some target be destroied this tick in collider
                    continue;
                SendMessage("OnTriggerExitGT", trigger, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The previous set is rebuilt as staying plus newly contained, ready for the next pass.
        lastContainedTriggers.Clear();
        lastContainedTriggers.UnionWith(stayingTriggers);
        lastContainedTriggers.UnionWith(newlyContainedTriggers);
    }

    /// <summary>
    /// With enableRotate set, the rotated arrays are used, which are valid only after
    /// CalculateRotatedCells has run.
    /// </summary>
    private int GetCellX(int index)
    {
        return enableRotate ? rotatedCellsX[index] : cellsx[index];
    }
    private int GetCellY(int index)
    {
        return enableRotate ? rotatedCellsY[index] : cellsy[index];
    }

    /// <summary>
    /// Both rotated arrays are reallocated together, and only when they are missing or their length
    /// no longer matches cellsx.
    /// </summary>
    private void InitRotateCellArray()
    {
        if (rotatedCellsX == null || rotatedCellsX.Length != cellsx.Length)
        {
            rotatedCellsX = new int[cellsx.Length];
            rotatedCellsY = new int[cellsy.Length];
        }
    }
    private void CalculateRotatedCells()
    {
        // Offsets are rotated by the inverse rotation and rounded to the nearest cell; for example,
        // (1, 0) turned 90 degrees gives about (0, -1) plus float error, which rounds to (0, -1).
        Quaternion inverse = Quaternion.Inverse(transform.rotation);
        Vector3 from = Vector3.zero;
        for (int i = 0; i < cellsx.Length; i++)
        {
            from.x = cellsx[i];
            from.y = cellsy[i];
            from.z = 0;
            // Only the x and y of the rotated vector are kept, so any part of a tilted rotation
            // that moves the offset into z is dropped.
            from = inverse * from;
            rotatedCellsX[i] = Mathf.RoundToInt(from.x);
            rotatedCellsY[i] = Mathf.RoundToInt(from.y);
        }
    }

    /// <summary>
    /// Gizmos are drawn green when IsDetected is set and red otherwise; in edit mode UpdateCellData
    /// does not run, so the rotated offsets are computed here.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        InitRotateCellArray();
        if (!Application.isPlaying)
            CalculateRotatedCells();

        int cx = 0, cy = 0;
        if (Position2CellPosition(transform.position, ref cx, ref cy))
        {
            for (int i = 0; i < cellsx.Length; i++)
            {
                DrawCellGizmos(CELL_SIZE, GetCellX(i) + cx, GetCellY(i) + cy,
                    IsDetected ? Color.green : Color.red);
            }
        }
    }

    /// <summary>
    /// Outlines a cell from four tile corners and skips cells off the map; with cellSize 1, cell
    /// (3,4) uses tiles (3,4), (3,5), (4,5) and (4,4), and at the last row or column the clamping
    /// pulls corners onto the edge tile.
    /// </summary>
    private void DrawCellGizmos(int cellSize, int x, int z, Color color)
    {
        if (null == map) return;

        int mapwidth = map.width;
        int mapheight = map.height;
        if (x < 0 || x >= mapwidth / cellSize
            || z < 0 || z >= mapheight / cellSize) return;

        Gizmos.color = color;
        Vector3 pos0 = map.GetTilePosition(x * cellSize, z * cellSize);
        Vector3 pos1 = map.GetTilePosition(Mathf.Clamp(x, 0, mapwidth - 1) * cellSize, Mathf.Clamp((z + 1) * cellSize, 0, mapheight - 1));
        Vector3 pos2 = map.GetTilePosition(Mathf.Clamp((x + 1) * cellSize, 0, mapwidth - 1), Mathf.Clamp((z + 1) * cellSize, 0, mapheight - 1));
        Vector3 pos3 = map.GetTilePosition(Mathf.Clamp((x + 1) * cellSize, 0, mapwidth - 1), Mathf.Clamp(z * cellSize, 0, mapheight - 1));
        Gizmos.DrawLine(pos0, pos1);
        Gizmos.DrawLine(pos1, pos2);
        Gizmos.DrawLine(pos2, pos3);
        Gizmos.DrawLine(pos3, pos0);     
    }
    #endregion

    #region static
    /// <summary>
    /// Returns false when there is no map, no active AstarPath or no rhombus graph; otherwise
    /// GetNearestCell decides, writing through x and y.
    /// </summary>
    private static bool Position2CellPosition(Vector3 pos, ref int x, ref int y)
    {
        {
            if ((globalCells == null) || (map == null))
            {
                Initialize();
            }
            if ((null == map) || (null == AstarPath.active))
            {
                return false;
            }

            RhombusGridGraph rhomGraph = AstarUtil.GetRhomGraph();
            if (rhomGraph == null)
            {
                return false;
            }

            return rhomGraph.GetNearestCell(pos, CELL_SIZE, ref x, ref y);
        }
    }
    public static tk2dTileMap map;
    /// <summary>
    /// One linked list per cell, indexed [x, y]; each trigger records the single cell it was added
    /// to in cellx and celly.
    /// </summary>
    static LinkedList<GridsTrigger>[,] globalCells;
    static int MapCellsX = 0;
    static int MapCellsY = 0;

    /// <summary>
    /// Resets the contained count and the previous set without sending exit messages, then leaves
    /// the grid cell.
    /// </summary>
    public virtual void CleanUp()
    {
        nContained = 0;
        if (this.lastContainedTriggers != null)
            lastContainedTriggers.Clear();
        if (cellx != -1 && celly != -1)
        {
            globalCells[cellx, celly].Remove(this);
            cellx = -1;
            celly = -1;
        }
    }

    /// <summary>
    /// Grid size uses integer division: a 50x40 map with CELL_SIZE 1 gives 50x40 lists, while
    /// CELL_SIZE 3 would give 16x13. If no map is found, the existing grid is left as it is.
    /// </summary>
    private static void Initialize()
    {
        map = GameObject.FindObjectOfType(typeof(tk2dTileMap)) as tk2dTileMap;
        if (null == map) return;

        MapCellsX = map.width / CELL_SIZE;
        MapCellsY = map.height / CELL_SIZE;
        globalCells = new LinkedList<GridsTrigger>[MapCellsX, MapCellsY];
        for (int x = 0; x < MapCellsX; x++)
        {
            for (int y = 0; y < MapCellsY; y++)
            {
                globalCells[x, y] = new LinkedList<GridsTrigger>();
            }
        }
    }

    /// <summary>
    /// Empties every list but keeps the array; because map becomes null, the next lookup calls
    /// Initialize and builds a new grid.
    /// </summary>
    public static void ClearResource()
    {
        map = null;
        for (int x = 0; x < MapCellsX; x++)
        {
            for (int y = 0; y < MapCellsY; y++)
            {
                globalCells[x, y].Clear();
            }
        }
    }
    #endregion

    #region public properties
    [SerializeField]
    protected bool m_IsDetector = true;
    [SerializeField]
    protected bool m_IsDetected = true;
    private HashSet<GridsTrigger> newlyContainedTriggers = new HashSet<GridsTrigger>();
    private HashSet<GridsTrigger> stayingTriggers = new HashSet<GridsTrigger>();

    /// <summary>
    /// The setter registers with QueueUpdator only when the value changes, so the serialized
    /// starting value registers nothing.
    /// </summary>
    public bool IsDetector
    {
        get { return m_IsDetector; }
        set
        {
            if (value != m_IsDetector)
            {
                m_IsDetector = value;
                OnDectectorChange(m_IsDetector);
            }
        }
    }
    /// <summary>
    /// Read by UpdateCellData when the trigger moves, by the static queries and by the gizmo color.
    /// </summary>
    public bool IsDetected
    {
        get { return m_IsDetected; }
        set
        {
            if (value != m_IsDetected)
            {
                m_IsDetected = value;
            }
        }
    }

    /// <summary>
    /// Choose which SendMessage callbacks fire; stay fires once per staying trigger on every pass.
    /// </summary>
    public bool SendEnterMessage = true;
    public bool SendStayMessage = false;
    public bool SendExitMessage = true;
    /// <summary>
    /// When set, the late update skips the enter, stay and exit scan, and the contained array is
    /// built on demand instead.
    /// </summary>
    public bool OnlyCheckContained = false;
    #endregion

}
