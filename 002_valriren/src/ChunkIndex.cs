/// <summary>
/// A tile of the chunk map of WarOfChunkSys: its coordinates and its ID, the index of the tile in
/// the per-layer arrays (y * mapWidth + x, below mapWidth * mapHeight).
/// </summary>
public struct ChunkIndex : System.IComparable<ChunkIndex>
{
    public int x;
    public int y;
    public int ID;

    private static int MapWidth
    {
        get { return LevelSingleton<WarOfChunkSys>.Instance.mapWidth; }
    }

    private static int MapHeight
    {
        get { return LevelSingleton<WarOfChunkSys>.Instance.mapHeight; }
    }

    public static int makeID(int x, int y)
    {
        return y * MapWidth + x;
    }

    public static void makeCoordinate(int id, out int x, out int y)
    {
        int width = MapWidth;
        x = id % width;
        y = id / width;
    }

    public static bool isOutOfRange(int x, int y)
    {
        return x < 0 || y < 0 || x >= MapWidth || y >= MapHeight;
    }

    /// <summary>
    /// Sets ID to the tile at (x, y).
    /// </summary>
    public void initIndexID(int x, int y)
    {
        ID = makeID(x, y);
    }

    public bool isOutOfRange()
    {
        return isOutOfRange(x, y);
    }

    /// <summary>
    /// By ID; 0 for the same tile.
    /// </summary>
    public int CompareTo(ChunkIndex other)
    {
        return ID.CompareTo(other.ID);
    }
}
