/*
 * Runs a unit search and copies its hits to blackboard variables: every hit as a game object in
 * saveAsList and the first hit alone in saveAs. OnInit gives the search this task's agent before
 * any execute. The task finishes with success in the same execute, whether or not anything was
 * found.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;
using valriren;
[Category("#Siege.Unit")]
[Name("Unit Search")]
public class Action_UnitSearch2 : ActionTask
{
	public BBGameObjectList saveAsList = new BBGameObjectList();
	public BBGameObject saveAs = new BBGameObject();
	protected List<BaseUnit> result = new List<BaseUnit>();
	[SerializeField]
	protected UnitSearch search = new UnitSearch(null);
	protected override string info
	{
		get
		{
			return string.Format("<color=#ffa500ff>Unit Search</color>[${0}]\n{1}", saveAsList.dataName, search == null ? "Null" : search.info);
		}
	}

	protected override string OnInit()
	{
		search.agent = (this.agent);
		return null;
	}

	protected override void OnExecute()
	{
		if (search != null)
		{
			search.Search(ref result, blackboard);
			// With zero hits both outputs are emptied, so targets from an earlier search do not
			// linger. The list is only touched when its variable holds a list, but saveAs is
			// written either way.
			if(result.Count == 0)
			{
				if(saveAsList.value != null)
				{
					saveAsList.value.Clear();
				}
				saveAs.value = null;
			}
			else
			{
				if(saveAsList.value != null)
				{
					saveAsList.value.Clear();
					for(int i=0;i<result.Count;i++)
					{
						saveAsList.value.Add(result[i].gameObject);
					}
				}
				saveAs.value = result[0].gameObject;
			}
		}
		EndAction(true);
	}
	
}
