/*
 * Holds the scene's mission behaviour trees, which are set in the Inspector. On Start it gathers
 * and deactivates every child object that owns a behaviour tree, keeping those objects in
 * m_missionObjects. Both lookups return null for an out-of-range index, and GetMissionObject needs
 * Start to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas.Conditions;

public class MissionsConfig : MonoBehaviour 
{
	List<GameObject> m_missionObjects;
	public NodeCanvas.BehaviourTrees.BehaviourTree[] m_missions;

	public static MissionsConfig instance;
	
	public NodeCanvas.BehaviourTrees.BehaviourTree GetMission(int index)
	{
		if( index < 0 || index >= m_missions.Length )
			return null;
		
		return m_missions[index];
	}

	public GameObject GetMissionObject(int index)
	{
		if( index < 0 || index >= m_missionObjects.Count )
			return null;

		return m_missionObjects[index];
	}

	void Awake () 
	{
		instance = this;	
	}

	void Start () 
	{	
		if( null == m_missionObjects )
		{
			m_missionObjects = new List<GameObject>();
		}
		
		m_missionObjects.Clear ();
		
		// make all sub behavior tree not active.
		NodeCanvas.BehaviourTrees.BehaviourTreeOwner[] bObjects = GetComponentsInChildren<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>( true );
		for( int i = 0, count = bObjects.Length; i < count; ++i )
		{
			GameObject go = bObjects[i].gameObject;
			go.SetActive( false );			
			m_missionObjects.Add( go );
		}
	}
}
