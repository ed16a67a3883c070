/*
 * Buckets every active unit into a grid cell taken from the A* node nearest its position, so range
 * queries only scan nearby cells. The instance is created lazily and sizes its grid from the
 * scene's tk2d tile map. It sizes the grid again after each level load. Each update clears every
 * bucket and refills it from the unit manager, so searches see positions as of the latest rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using valriren;

public class UnitSearchEx : PvpBehaviour
{
	public static UnitSearchEx _instance;
	public static float GRID_SIZE = 35.777f;

	// Get grid x and y from world position
	public static bool Position2LogicPosition(Vector3 pos, ref int x, ref int y)
	{
		// Get from astar grid
		var grn = AstarPath.active.GetNearest(pos, NNConstraint.None);
		// Splits the node index row by row: with 50 columns, index 123 gives y 2 and x 23. When no
		// node is found, x and y are left untouched and false is returned.
		if (grn.node != null) {
			var index = grn.node.NodeIndex;
			y = index / columns;
			x = index - columns * y;
			return true;
		}
		return false;
	}

	// Range from world to logic
	public static float RangeW2L(float range)
	{
		// Divides by 40, so a world range of 200 becomes 5 cells.
		return range / 40f;
	}

	private static int rows, columns;
	private List<valriren.BaseUnit>[,] grids;

	public static UnitSearchEx instance {
		get {
			if (_instance == null) {
				var go = new GameObject("UnitSearchEx");
				_instance = go.AddComponent<UnitSearchEx>();
				_instance.Init();
			}
			return _instance;
		}
	}

	// Search around unit within range
	public List<valriren.BaseUnit> SearchInRange(Vector3 position, float range)
	{
		// Expand min search range a little
		range += 0.0001f;

		// Because range was padded above, a cell exactly range away, such as offset (3,4) for
		// range 5, still passes the squared test. When no node is found, an empty list is
		// returned.
		var grn = AstarPath.active.GetNearest(position, NNConstraint.None);
		List<valriren.BaseUnit> retVal = new List<valriren.BaseUnit>();
		if (grn.node != null) {
			var index = grn.node.NodeIndex;
			int posy = index / columns;
			int posx = index - columns * posy;
			retVal = SearchInRange(posx, posy, range);
		}
		return retVal;
	}

	// Search around unit within range from grid position
	public List<valriren.BaseUnit> SearchInRange(int gridx, int gridy, float range)
	{
		// Scans a square of (int)range cells on each side of the center and keeps the buckets
		// within the circle, so range 2 scans 5×5 cells but drops the corners at (2,2).
		List<valriren.BaseUnit> units = new List<valriren.BaseUnit>();
		for (int i = gridx - (int)range; i <= gridx + (int)range; i++) {
			for (int j = gridy - (int)range; j <= gridy + (int)range; j++) {
				if (i > 0 && i < columns && j > 0 && j < rows) {
					var gridunits = grids[i, j];
					if (gridunits != null) {
						if ((i - gridx) * (i - gridx) + (j - gridy) * (j - gridy) <= range * range) {
							units.AddRange(grids[i, j]);
						}
					}
				}
			}
		}
		return units;
	}

	void Init()
	{
		// The grid is indexed [x, y]. Without a tile map, the sizes and the grid keep their
		// previous values.
		var tm = GameObject.FindObjectOfType<tk2dTileMap>();
		if (tm != null) {
			rows = tm.height;
			columns = tm.width;
			grids = new List<valriren.BaseUnit>[columns, rows];
		}
	}

	void OnLevelWasLoaded(int level)
	{
		// Get map size
		Init();
	}

	protected override void RealAwake ()
	{
		_instance = this;
		ObjectExtend.DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start ()
	{
		// Get map size
		if (rows * columns == 0) {
			Init();
		}
	}
	
	// Update is called once per frame
	protected override void RealUpdate ()
	{
		// Get map size
		if (rows * columns == 0) {
			// Tries again each frame until a tile map gives a size. Nothing is bucketed while the
			// size is zero.
			OnLevelWasLoaded(0);
			if (rows * columns == 0) {
				return;
			}
		}

		// Clear
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				if (grids[i, j] != null) {
					grids[i, j].Clear();
				}
			}
		}

		// Insert units
		foreach (var u in valriren.UnitManager.allUnits) {
			// Null and inactive units are left out, so searches never return them.
			if (u == null || !u.gameObject.activeSelf) {
				continue;
			}
			int px = 0, py = 0;
			if (Position2LogicPosition(u.transform.position, ref px, ref py)) {
				if (grids[px, py] == null) {
					grids[px, py] = new List<valriren.BaseUnit>();
				}
				grids[px, py].Add(u);
			}
		}
	}
}
