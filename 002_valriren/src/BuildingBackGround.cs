/*
 * Swaps the building renderer's material between an enabled and a disabled look, and passes a size
 * on to the building map mesh.
 */
using UnityEngine;

public class BuildingBackGround : MonoBehaviour {
	public MapMesh m_building;
	public MeshRenderer r_building;	
	
	public Material c_enable;
	public Material c_disable;
	
	
	public bool Enable
	{
		set
		{
			if(value == true)
			{
				r_building.GetComponent<Renderer>().material = c_enable;
			}
			else
			{
				r_building.GetComponent<Renderer>().material = c_disable;
			}
		}
	}
	
	public void CreateMesh(int building_size)
	{
		m_building.SetMapSize(building_size);
	}
}
