/*
 * Tunes the pathfinding and RVO avoidance components on this GameObject. Awake caches both
 * components, and Start overwrites their settings only when an AstarPath is present.
 */
using UnityEngine;
using Pathfinding.RVO;

/// <summary>
/// RequireComponent makes sure the RVOSimulator exists, so Start uses m_simulator without its own
/// null check.
/// </summary>
[RequireComponent ( typeof ( RVOSimulator ))]
public class AstarPathManager : MonoBehaviour {
	
	private AstarPath m_AStar;

	private RVOSimulator m_simulator;
	public int a;
	private void Awake()
	{
		m_AStar =  GetComponent<AstarPath>();
		m_simulator = GetComponent<RVOSimulator>();
	}

	private void Start()
	{
		if(null != m_AStar)
		{
			m_AStar.maxNearestNodeDistance = 4000;
			m_AStar.logPathResults = PathLog.None;
			m_simulator.stepScale = 1.9f;
			m_simulator.incompressibility = 1200;
			m_simulator.desiredVelocityWeight = 0.02f;
			m_simulator.desiredSimulationFPS = 60;
			m_simulator.oversampling = false;
		}
	}
}
