/*
 * Condition task that runs the UnitSearch held by a UnitSearchAgent component. It stores the first
 * hit in saveAs and every hit in saveAsList, and returns true only when at least one unit is
 * found.
 */
using NodeCanvas;
using valriren;
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas.Variables;

/// <summary>
/// 通用搜索逻辑（目前支持搜索怪物和搜索玩家单位）：需指定存取单一目标（saveAs）、目标列表（saveAsList）、或者都保存；
/// </summary>
[NodeCanvas.Category("#Siege.Condition")]
[NodeCanvas.Name("UnitSearchAgent")]
public class CheckUnitSearchAgent : NodeCanvas.ConditionTask
{
	public UnitSearchAgent searchAgent;
	protected BaseUnit result;
	protected List<BaseUnit> resultList = new List<BaseUnit>();
	public BBGameObjectList saveAsList = new BBGameObjectList();
	public BBGameObject saveAs = new BBGameObject();

	private bool saveNullWhenSearchFail = false;

	protected override string info
	{
		get
		{
			if (searchAgent == null)
				return "None UnitSearchAgent";
			return string.Format("<color=#ffa500ff>UnitSearchAgent</color>[${0}]\n{1}", saveAs.dataName, searchAgent.unitSearch.info);
		}
	}

	protected override string OnInit()
	{
		if (agent != null)
		{
			// A search agent set in the inspector takes precedence; otherwise the component is
			// fetched from the agent's object.
			if (searchAgent == null)
			{
				searchAgent = agent.GetComponent<UnitSearchAgent>();
			}
			if (searchAgent != null)
			{
				// Binds the search to this agent's unit, replacing whatever agent the search held
				// before.
				searchAgent.unitSearch.agent = agent.GetComponent<BaseUnit>();
			}
		}
		return base.OnInit();
	}

	protected override bool OnCheck()
	{
		// Without a search agent the task always fails and leaves the blackboard untouched.
		if (searchAgent == null)
			return false;
		searchAgent.unitSearch.Search(ref resultList, blackboard);
		if (resultList.Count > 0)
		{
			if (saveAs != null)
			{
				saveAs.value = resultList[0].gameObject;
			}

			if (saveAsList != null)
			{
				saveAsList.value.Clear();
				for (var i = 0; i < resultList.Count; i++)
				{
					saveAsList.value.Add(resultList[i].gameObject);
				}
			}
			return true;
		}
		else
		{
			// While the flag is false, a failed search keeps the old results.
			if (saveAs != null && saveAsList != null && saveNullWhenSearchFail)
			{
				saveAs.value = null;
				saveAsList.value.Clear();
			}
		}

		return false;
	}
}
