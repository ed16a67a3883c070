/*
 * Runs a UnitSearch for the agent's BaseUnit and stores the first hit in saveAs and all hits in
 * saveAsList. The task succeeds only when something was found. The search settings are saved when
 * the task is enabled or disabled, and loaded in OnInit after the agent is assigned. With zero
 * hits the task fails, and earlier outputs are kept unless saveNullWhenSearchFail is set.
 */
using UnityEngine;
using NodeCanvas;
using System.Collections.Generic;
using NodeCanvas.Variables;

namespace valriren
{
	[Name("Target Search")]
	[Category("#Siege.Unit")]
	public class Action_TargetSearch : ActionTask
	{
		protected BaseUnit result;
		protected List<BaseUnit> resultList = new List<BaseUnit>();
		bool saveNullWhenSearchFail = false;
		public UnitSearch search = new UnitSearch(null);
		public BBGameObjectList saveAsList = new BBGameObjectList();
		public BBGameObject saveAs = new BBGameObject();

		protected override string info
		{
			get
			{
				return string.Format("<color=#ffa500ff>Target Search</color>[${0}]\n{1}", saveAs.dataName, search.info);
			}
		}

		void OnEnable()
		{
			search.Save();
		}

		void OnDisable()
		{
			search.Save();
		}

		protected override string OnInit()
		{
			if (agent != null)
				search.agent = (agent.GetComponent<BaseUnit>());
			search.Load();
			return base.OnInit();
		}

		protected override void OnExecute()
		{
			search.Search(ref resultList, blackboard);
			if (resultList.Count > 0)
			{
				if (saveAs != null && saveAsList != null)
				{
					saveAs.value = resultList[0].gameObject;
				}
				if (saveAsList != null)
				{
					// The list is cleared before refilling, so it holds only this search's hits,
					// in the order the search returned them.
					saveAsList.value.Clear();
					for (int i = 0; i < resultList.Count; ++i)
					{
						saveAsList.value.Add(resultList[i].gameObject);
					}
				}
				EndAction(true);
			}
			else
			{
				if (saveNullWhenSearchFail)
				{
					if (saveAs != null)
					{
						saveAs.value = null;
					}
					if (saveAsList != null)
					{
						saveAsList.value.Clear();
					}
				}
				EndAction(false);
			}

		}
	}
}
