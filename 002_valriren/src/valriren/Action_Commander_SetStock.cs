/*
 * Commander action that passes each configured stock entry to the agent's AICommander through
 * SetStock, once the base time and run-once gate allows it. Its label lists every entry as
 * index.id = number, followed by totals for count, gold cost and power computed from the unit
 * prefabs.
 */
using UnityEngine;
using NodeCanvas;
using valriren;
using System.Collections.Generic;


namespace valriren {
    [Name("SetStock")]
	[Category("#Siege.Commander")]
	public class Action_Commander_SetStock: CommanderActionTask {
	    [HideInInspector]
	    public List<StockInfo> stocks = new List<StockInfo>();



	    protected override string commandName
	    {
	        get { return "SetStock"; }
	    }

	    protected override string commandInfo
	    {
	        get
	        {
	            string zipCodes = string.Empty;
	            for (int i = 0; i < stocks.Count; ++i)
	            {
	                // Entries are numbered from 1 for display.
	                zipCodes += string.Format("{0}.{1} = {2}\n", i + 1, stocks[i].id, stocks[i].number);
	            }
	            return string.Format("{0}\nCount = {1}\nCost = {2}\nPower = {3}",
	                zipCodes, totalNumber, totalCost, totalPower
	            );
	        }
	    }

	    protected int totalNumber
	    {
	        get
	        {
	            int num = 0;
	            foreach (var stockInfo in stocks)
	            {
	                num += stockInfo.number;
	            }
	            return num;
	        }
	    }
	    /// <summary>
	    /// Sums number times the prefab's power truncated to int; for example, 3 of a unit with
	    /// power 12.7 add 36. Entries whose prefab is not a Unit add nothing.
	    /// </summary>
	    protected int totalPower
	    {
	        get
	        {
	            int num = 0;
	            foreach (var stockInfo in stocks)
	            {
	                Unit u = PrefabsManager.GetPrefab(stockInfo.id) as Unit;
	                if (u == null)
	                    continue;
	                num += (stockInfo.number * (int)AICommander.GetPower(u));
	            }
	            return num;
	        }
	    }

	    /// <summary>
	    /// Sums number times the prefab's gold cost; for example, 4 units at 50 gold add 200.
	    /// </summary>
	    protected int totalCost
	    {
	        get
	        {
	            int num = 0;
	            foreach (var stockInfo in stocks)
	            {
	                Unit u = PrefabsManager.GetPrefab(stockInfo.id) as Unit;
	                if (u == null)
	                    continue;
	                num += (stockInfo.number * u.goldCost);
	            }
	            return num;
	        }
	    }




	    // Use for initialization. This is called only once in the lifetime of the task.
	    // Return null if init was successful. Return an error string otherwise
	    protected override string OnInit()
	    {
	        return base.OnInit();
	    }

	    protected override void OnExecute()
	    {
	        // When blocked, the action ends with the executed flag: a run-once task that already
	        // ran reports success, and a task still waiting for executeTime that has not yet run
	        // reports failure.
	        if (canExecute == false)
	        {
	            EndAction(isExecuted);
	            return;
	        }
	        base.OnExecute();
	        // With no commander on the agent the action fails, although it has already been marked
	        // executed.
	        if (aiCommander == null)
	        {
	            EndAction(false);
	            return;
	        }
		    foreach (var info in stocks)
		    {
		        aiCommander.SetStock(info);
		    }

		   
		    EndAction();
		}
	}
}// namespace valriren 
