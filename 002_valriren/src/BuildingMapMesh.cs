/*
 * Holds a square grid of flags, splits it into four quadrant grids and hands one to each of four
 * MapMesh children placed above, right of, below and left of this object. CreateMesh must run
 * first, since it allocates the grid and sets the size that MeshDatas and Position use.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingMapMesh : MonoBehaviour {

	
	private bool[,] mesh_basedata;
	private int mesh_size;
	
	public bool[,] MeshDatas{
		set{
			for(int i=0;i<mesh_size;i++){
				for(int j=0;j<mesh_size;j++){
					// Stores the input transposed, so value must be at least mesh_size in both
					// dimensions.
					mesh_basedata[j,i] = value[i,j];
				}
			}
			// Each quadrant is half the side, so size 8 gives four 4x4 grids.
			bool[,] mesh1 = new bool[mesh_size/2,mesh_size/2];
			bool[,] mesh2 = new bool[mesh_size/2,mesh_size/2];
			bool[,] mesh3 = new bool[mesh_size/2,mesh_size/2];
			bool[,] mesh4 = new bool[mesh_size/2,mesh_size/2];

			for(int i=0;i<mesh_size/2;i++){ // 左上
				for(int j=0;j<mesh_size/2;j++){
					mesh1[i,j] = mesh_basedata[i,j];
				}
			}
			for(int i=0;i<mesh_size/2;i++){ // 右上
				for(int j=mesh_size/2;j<mesh_size;j++){
					mesh2[i, j-mesh_size/2] = mesh_basedata[i,j];
		        }
			}
		    for(int i=mesh_size/2;i<mesh_size;i++){  // 右下
				for(int j=mesh_size/2;j<mesh_size;j++){
					mesh3[i -mesh_size/2, j-mesh_size/2] = mesh_basedata[i,j];
				}
			}
		    for(int i=mesh_size/2;i<mesh_size;i++){ // 左下
				for(int j=0;j<mesh_size/2;j++){
					mesh4[i-mesh_size/2,j] = mesh_basedata[i,j];
				}
			}
			m_mesh[0].SetDatas(mesh1);
			m_mesh[1].SetDatas(mesh2);
			m_mesh[2].SetDatas(mesh3);
			m_mesh[3].SetDatas(mesh4);

		}
		get{
			return mesh_basedata;
		}
	}
	
	public Vector3 Position{
		set{
			// For size 8 this lowers by (4+0.5)*32=144, then raises 16, a net 128 down.
			transform.position = value - new Vector3(0, (mesh_size/2 + (mesh_size%2==0?0.5f:0)) * 32, 0);
			transform.position += new Vector3(0,16,0);
		}
	}

	private List<Material> map_material = new List<Material> ();

	private Vector3 last_material_position = Vector3.zero;

	public Vector3 Center{
		set{
			// Skips material updates when the center is unchanged.
			if(last_material_position != value){
				if(map_material.Count == 0){
					for(int i=0;i<m_mesh.Length;i++){
						map_material.Add(m_mesh[i].GetComponent<MeshRenderer>().material);
					}
				}
				// MultiplyPoint divides by w, so x and y come out in normalized device
				// coordinates.
				var ndc = Camera.main.projectionMatrix * Camera.main.worldToCameraMatrix;
				for(int i=0;i<map_material.Count;i++){

					Vector3 vec = ndc.MultiplyPoint(value);
					
					float x = vec.x;
					float y = vec.y;
					
					//Material setting
					map_material[i].SetFloat("_CenterX", x);
					map_material[i].SetFloat("_CenterY", y);
				}
				last_material_position = value;
			}
		}
	}

	public MapMesh[] m_mesh = new MapMesh[4];

	public void CreateMesh (int size) {

		// Odd sizes return without allocating anything.
		if(size % 2 != 0){ 
			return;
		} else if(((size / 2) * (size / 2) * 4) > 65000){
			size = 254;
		}
		mesh_basedata = new bool[size, size];
		mesh_size = size;
		for(int i=0;i<4;i++){
			m_mesh[i].SetMapSize(size/2);
		}
		m_mesh [0].transform.localPosition = new Vector3 (0, size / 2f * 32f / 2f, 0);
		m_mesh [2].transform.localPosition = new Vector3 (0, -(size / 2f) * 32f / 2f, 0);
		
		m_mesh [1].transform.localPosition = new Vector3 (size / 2f * 64f / 2f, 0, 0);
		m_mesh [3].transform.localPosition = new Vector3 (-(size / 2f) * 64f / 2f, 0, 0);
	}
}
