/*
 * Exposes a Vector3 rotation range; rotate has an empty body.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using valriren;

public class UI_EarthContinent : MonoBehaviour
{
   
	public Vector3 m_rotateRange;
	
    public void rotate(GameObject o,Vector3 to)
    {
	
    }
}
