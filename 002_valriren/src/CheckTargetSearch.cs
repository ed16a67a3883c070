/*
 * Condition task that runs a UnitSearch around the agent's unit and succeeds when at least one
 * unit is found. It writes the first hit and the full list of hits, as GameObjects, into
 * blackboard variables.
 */
using System.Collections.Generic;
using NodeCanvas;
using valriren;
using UnityEngine;
using NodeCanvas.Variables;

/// <summary>
/// 通用搜索逻辑（目前支持搜索怪物和搜索玩家单位）：需指定存取单一目标（saveAs）、目标列表（saveAsList）、或者都保存；
/// </summary>
[NodeCanvas.Category("#Siege.Condition")]
[NodeCanvas.Name("UnitSearch")]
public class CheckTargetSearch : NodeCanvas.ConditionTask
{
	protected BaseUnit result;
	protected List<BaseUnit> resultList = new List<BaseUnit>();
	[SerializeField]
	protected UnitSearch search = new UnitSearch(null);
	public BBGameObjectList saveAsList = new BBGameObjectList();
	public BBGameObject saveAs = new BBGameObject();

	private bool saveNullWhenSearchFail = false;

	protected override string info
	{
		get
		{
			return string.Format("<color=#ffa500ff>UnitSearch</color>[${0}]\n{1}", saveAs.dataName, search.info);
		}
	}

	protected override string OnInit()
	{
		if (agent != null)
		{
			// Gives the search its origin unit; an agent without a BaseUnit component leaves it
			// null.
			search.agent = agent.GetComponent<BaseUnit>();
		}
		return base.OnInit();
	}

	protected override bool OnCheck()
	{
		search.Search(ref resultList, blackboard);
		if (resultList.Count > 0)
		{
			if (saveAs != null)
			{
				saveAs.value = resultList[0].gameObject;
			}

			if (saveAsList != null)
			{
				// The list is rebuilt on every success, so it holds only the latest results in
				// search order.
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
			// While saveNullWhenSearchFail is false, a failed search keeps the previous target and
			// list in the blackboard.
			if (saveAs != null && saveAsList != null && saveNullWhenSearchFail)
			{
				saveAs.value = null;
				saveAsList.value.Clear();
			}
		}

		return false;
	}
}
