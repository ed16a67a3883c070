/*
 * Gathers every object tagged "Environment" that has an EnvironmentUnitComponent and lies within
 * m_range of this object at start, then passes each new camp ID to all of them as their main
 * sprite index.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

public class EnvironmentCenterComponent : MonoBehaviour
{
	public float m_range = 3000;

	List<EnvironmentUnitComponent> m_environmentList = new List<EnvironmentUnitComponent>();

	void Start ()
	{
        GameObject[] list = GameObject.FindGameObjectsWithTag("Environment");

        foreach (var go in list)
		{
			EnvironmentUnitComponent eu = go.GetComponent<EnvironmentUnitComponent>();
			if (null == eu)
				continue;

			// An object exactly at m_range is kept. Only a larger distance excludes it.
			if (m_range < Vector3.Distance(transform.position, go.transform.position))
				continue;

			m_environmentList.Add (eu);
		}
	}

	void OnPlayerOwnerChange (int campID)
	{
		foreach (var itr in m_environmentList)
		{
			itr.setCurrentMainSprite (campID);
		}
	}
}
