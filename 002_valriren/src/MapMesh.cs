/*
 * Builds one Unity mesh for a square isometric grid of diamond tiles, and turns tiles on or off by
 * reshaping their vertices. SetMapSize must run first. It lays the tiles out in a serpentine
 * order, stores four vertices and two triangles per tile in shared arrays, and creates the mesh.
 * GetDatas and SetDatas convert between that serpentine linear order and a row/column grid.
 * SetBaseDatas rewrites the vertex positions from the flags and uploads them again.
 */
using UnityEngine;

public class MapMesh : MonoBehaviour
{	
	public const float m_width = 64f;
	public const float m_height = 32f;
	
	/// <summary>
	/// Geometry of one tile: a diamond given as four corners (top, right, bottom, left), the
	/// matching UV corners, and two triangles fanned from the top corner.
	/// </summary>
	public class MapData
	{
		public Vector3[] verts = new Vector3[4];
		public Vector2[] uvs = new Vector2[4] 
			{
				new Vector2(0, 0),
				new Vector2(1, 0),
				new Vector2(1, 1),
				new Vector2(0, 1)
		};
		public int[] m_triangles = new int[6]
			{
				0, 1, 2, 
				0, 2, 3
		};

		/// <summary>
		/// Writes the corners with position as the top corner. Position (0,0) gives (0,0),
		/// (32,-16), (0,-32) and (-32,-16), a diamond 64 wide and 32 tall.
		/// </summary>
		public static void InitData(Vector2 position, ref Vector3[] datas)
		{
			datas[0] = new Vector3(position.x, position.y, 0f);
			datas[1] = new Vector3(position.x + m_height, position.y - m_width/4, 0f);
			datas[2] = new Vector3(position.x, position.y - m_height, 0f);
			datas[3] = new Vector3(position.x - m_height, position.y - m_width/4, 0f);
		}

		public void Init(Vector2 position)
		{
			InitData(position, ref verts);
		}
	}
	public MeshFilter m_mesh;
	private Vector3[] m_vertices;
	private Vector2[] m_uv;
	private int[] m_triangles;

	private bool[] m_datas;
	private int m_size;

	public void SetMapSize(int size)
	{
		// size must be at least 1, because datas[0] is written before the loop.
		var datas = new MapData[size * size];
		int nDirectional = 0;
		int nX = 0;
		float deltaX = m_height;
		float deltaY = m_width / 4;
		Vector2 lastPoint = Vector2.zero;

		Vector2 curPosition = Vector2.zero;
		datas[0] = new MapData();
		datas[0].Init(Vector2.zero);
		// Each step moves 32 in x and 16 in y, so neighbouring tiles share edges. Direction 0
		// walks size-1 tiles along (+32,-16), direction 1 takes one step to the next row along
		// (-32,-16), direction 2 walks back along (-32,+16), and direction 3 steps to the next row
		// again. For size 2 the tile tops are (0,0), (32,-16), (0,-32), (-32,-16).
		for(int i=1; i<size * size; ++i)
		{
			switch(nDirectional)
			{
				case 0:
					curPosition.x = lastPoint.x + deltaX;
					curPosition.y = lastPoint.y - deltaY;
					if(++nX == size - 1)
					{
						nX = 0;
						++ nDirectional;
					};
					break;
				case 1:
					curPosition.x = lastPoint.x - deltaX;
					curPosition.y = lastPoint.y - deltaY;
					++ nDirectional;
					break;
				case 2:
					curPosition.x = lastPoint.x - deltaX;
					curPosition.y = lastPoint.y + deltaY;
					if(++nX == size - 1)
					{
						++ nDirectional;
						nX = 0;
					};
					break;
				case 3:
					curPosition.x = lastPoint.x - deltaX;
					curPosition.y = lastPoint.y - deltaY;
					nDirectional = 0;
					break;
			};
			datas[i] = new MapData();
			datas[i].Init(curPosition);
			lastPoint = curPosition;
		}

		m_size = size;
		
		m_vertices = new Vector3[size * size * 4];
		m_uv = new Vector2[size * size * 4];
		m_triangles = new int[size * size * 6];

		m_datas = new bool[size * size];

		for(int i = 0; i < datas.Length; ++i)
		{
			for(int j = 0; j < 4; ++j)
			{
				// Lifts every vertex by size*16 so the grid is centred vertically. The tiles span
				// y from 0 down to -32*size, so for size 2 the range becomes 32 to -32.
				datas[i].verts[j].y += size * m_height /2;
				m_vertices[i * 4 + j] = datas[i].verts[j];
				m_uv[i * 4 + j] = datas[i].uvs[j];
			}
			for(int j = 0; j < 6; ++j)
			{
				// Triangle indices are offset by four per tile so they point at that tile's own
				// vertices.
				m_triangles[i * 6 + j] = datas[i].m_triangles[j] + i * 4;
			}

			m_datas[i] = true;
		}
		m_mesh.mesh = new Mesh();
		m_mesh.mesh.vertices = m_vertices;
		m_mesh.mesh.uv = m_uv;
		m_mesh.mesh.triangles = m_triangles;

	}

	/// <summary>
	/// Unfolds the serpentine order, where odd rows are stored right to left. With size 3, index 3
	/// maps to [1,2] and index 5 maps to [1,0].
	/// </summary>
	public bool[,] GetDatas()
	{
		var data = new bool[m_size, m_size];
		for(int i = 0; i < m_datas.Length; ++i)
		{
			if(i/m_size%2 == 0)
				data[i/m_size, i%m_size] = m_datas[i];
			else
				data[i/m_size, m_size - i%m_size - 1] = m_datas[i];
		}
		return data;
	}

	/// <summary>
	/// Inverse of GetDatas. datas must be at least m_size by m_size, and SetMapSize must already
	/// have run.
	/// </summary>
	public void SetDatas(bool[,] datas)
	{
		var data = new bool[m_size * m_size];
		for(int i=0; i<m_size; ++i)
		{
			for(int j=0; j<m_size; ++j)
			{
				if(i%2 == 0)
				{
					data[i * m_size + j] = datas[i, j];
				}
				else
				{
					data[i * m_size + m_size - j - 1] = datas[i, j];
				}
			}
		}

		SetBaseDatas(data);
	}

	bool[] GetBaseDatas()
	{
		return m_datas;
	}

	/// <summary>
	/// Keeps the given array itself, not a copy. A false flag rebuilds the tile's full diamond from
	/// its top corner, which this method never moves. A true flag collapses the other three corners
	/// onto the top corner, so both triangles have zero area and the tile draws nothing.
	/// </summary>
	void SetBaseDatas(bool[] datas)
	{
		m_datas = datas;
		for(int i = 0, lenI = m_datas.Length; i < lenI; ++i)
		{
			if(!m_datas[i])
			{
				m_vertices[i * 4 + 1] = new Vector3(m_vertices[i * 4].x + m_height, m_vertices[i * 4].y- m_width /4, 0f);
				m_vertices[i * 4 + 2] = new Vector3(m_vertices[i * 4].x, m_vertices[i * 4].y - m_height, 0f);
				m_vertices[i * 4 + 3] = new Vector3(m_vertices[i * 4].x - m_height, m_vertices[i * 4].y - m_width /4, 0f);
			}
			else
			{
				m_vertices[i * 4 + 1] = m_vertices[i * 4];
				m_vertices[i * 4 + 2] = m_vertices[i * 4];
				m_vertices[i * 4 + 3] = m_vertices[i * 4];
			}
		}
		m_mesh.mesh.vertices = m_vertices;
	}
	

}
