/*
 * Inspector-facing mission settings holding a text and a list of MissionGUI targets; Remove
 * destroys just this component at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionConfig : MonoBehaviour 
{
	public string text;
	public List<MissionGUI> missionGui = new List<MissionGUI>();
	
	[HideInInspector]
	public string order = string.Empty;
	
	[HideInInspector]
	public string desc = string.Empty;

	public void Remove()
	{
		DestroyImmediate( this );
	}
}
