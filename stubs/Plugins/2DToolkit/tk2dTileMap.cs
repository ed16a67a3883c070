// Stand-in for 2D Toolkit's tk2dTileMap, tk2dTileMapData and tk2dRuntime.TileMap.Layer (with this project's obstacle data): keep the map's tiles and obstacle states and convert between tile and world positions; draw nothing.
using System;
using UnityEngine;

public class tk2dTileMapData
{
    public enum TileType
    {
        Rectangular,
        Isometric,
    }

    public Vector3 tileSize = Vector3.one;
    public Vector3 tileOrigin = Vector3.zero;
    public TileType tileType = TileType.Rectangular;
}

public class tk2dTileMap : MonoBehaviour
{
    /// <summary>
    /// Obstacle bits of a tile in this project's copy; a tile may carry several.
    /// </summary>
    [Flags]
    public enum TileState
    {
        None = 0,
        OM_Obstacle = 1,
        OM_BuildObstacle = 2,
    }

    public int width = 128;
    public int height = 128;
    public int partitionSizeX = 32;
    public int partitionSizeY = 32;

    public tk2dTileMapData data = new tk2dTileMapData();
    public tk2dSpriteCollectionData spriteCollection;

    [SerializeField]
    tk2dRuntime.TileMap.Layer[] layers = new tk2dRuntime.TileMap.Layer[0];

    /// <summary>
    /// The obstacle state of each tile, row by row (y * width + x).
    /// </summary>
    public TileState[] tileStates = new TileState[0];

    public tk2dRuntime.TileMap.Layer[] Layers
    {
        get { return layers; }
    }

    public tk2dSpriteCollectionData SpriteCollectionInst
    {
        get { return (spriteCollection != null) ? spriteCollection.inst : null; }
    }

    /// <summary>
    /// Whether x, y is a tile of the map.
    /// </summary>
    public bool isRationalTile(int x, int y)
    {
        return x >= 0 && x < width && y >= 0 && y < height;
    }

    /// <summary>
    /// The obstacle state of the tile; a tile off the map counts as an obstacle.
    /// </summary>
    public TileState GetObstacleMsg(int x, int y)
    {
        if (!isRationalTile(x, y))
        {
            return TileState.OM_Obstacle;
        }
        int index = y * width + x;
        return (index < tileStates.Length) ? tileStates[index] : TileState.None;
    }

    public bool IsObstacle(int x, int y)
    {
        return (GetObstacleMsg(x, y) & TileState.OM_Obstacle) != 0;
    }

    public bool IsObstacle(Vector3 position)
    {
        int x;
        int y;
        if (!GetTileAtPosition(position, out x, out y))
        {
            return true;
        }
        return IsObstacle(x, y);
    }

    /// <summary>
    /// Applies the tiles changed with Layer.SetRawTileModify; nothing is drawn, so this only clears
    /// the changes.
    /// </summary>
    public void simpleModifyBuild()
    {
        for (int i = 0; i < layers.Length; ++i)
        {
            if (layers[i] != null)
            {
                layers[i].ClearModified();
            }
        }
    }

    /// <summary>
    /// World position of the tile's origin; odd rows of an isometric map are shifted half a tile.
    /// </summary>
    public Vector3 GetTilePosition(int x, int y)
    {
        Vector3 localPosition = (data.tileType == tk2dTileMapData.TileType.Rectangular) ?
            new Vector3(x * data.tileSize.x + data.tileOrigin.x, y * data.tileSize.y + data.tileOrigin.y, 0f) :
            new Vector3((x + (((y & 1) == 0) ? 0f : 0.5f)) * data.tileSize.x + data.tileOrigin.x, y * data.tileSize.y + data.tileOrigin.y, 0f);
        return transform.TransformPoint(localPosition);
    }

    /// <summary>
    /// The tile under the world position; false when it is off the map.
    /// </summary>
    public bool GetTileAtPosition(Vector3 position, out int x, out int y)
    {
        Vector3 local = transform.InverseTransformPoint(position);
        float fx = (local.x - data.tileOrigin.x) / data.tileSize.x;
        float fy = (local.y - data.tileOrigin.y) / data.tileSize.y;
        if (data.tileType == tk2dTileMapData.TileType.Isometric)
        {
            y = Mathf.FloorToInt(fy);
            if ((y & 1) != 0)
            {
                fx -= 0.5f;
            }
        }
        else
        {
            y = Mathf.FloorToInt(fy);
        }
        x = Mathf.FloorToInt(fx);
        return isRationalTile(x, y);
    }
}

namespace tk2dRuntime.TileMap
{
    public class SpriteChunk
    {
        public GameObject gameObject;
        public Renderer renderer;
    }

    public class SpriteChannel
    {
        public SpriteChunk[] chunks = new SpriteChunk[0];
    }

    /// <summary>
    /// One layer of raw tiles (sprite id plus tk2dTileFlags), row by row.
    /// </summary>
    [Serializable]
    public class Layer
    {
        public int width;
        public int height;
        public SpriteChannel spriteChannel = new SpriteChannel();

        int[] mTiles;
        bool[] mModified;

        public Layer(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Sets the tile and marks it changed until the map's simpleModifyBuild.
        /// </summary>
        public void SetRawTileModify(int x, int y, int rawTile)
        {
            if (mTiles == null)
            {
                mTiles = new int[width * height];
                mModified = new bool[width * height];
                for (int i = 0; i < mTiles.Length; ++i)
                {
                    mTiles[i] = -1;
                }
            }
            int index = y * width + x;
            mTiles[index] = rawTile;
            mModified[index] = true;
        }

        public void ClearModified()
        {
            if (mModified != null)
            {
                Array.Clear(mModified, 0, mModified.Length);
            }
        }
    }
}
