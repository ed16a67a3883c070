/*
 * Runs the update steps one after another, advancing at most one step per Update call. Start
 * registers seven flows in a fixed order: compatibility check, server config, package version,
 * resource list, download, decompression and completion. Update must be called after Start. A
 * flow's EnterFlow and first WaitFlow run on the same Update, and WaitFlow then runs on every
 * Update until it returns true. After that, EndFlow runs and the next flow is entered on the
 * following Update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class FlowMgr
	{
		private int flowIndex;
		private int flowState;
		
		private CompatibilityFlow compatibilityFlow;
		
		private CheckFlow checkFlow;
		private PackageFlow packageFlow;
		private ResFlow resFlow;
		
		private DownloadFlow downloadFlow;
		private UncompressFlow uncompressFLow;
		
		private CompleteFlow completeFlow;
		
		private List<GameFlow> flowList = new List<GameFlow>();
		
		
		public FlowMgr (IUpdateSysCallBack callBack)
		{
			compatibilityFlow = new CompatibilityFlow();
			
			checkFlow = new CheckFlow();
			packageFlow = new PackageFlow();
			resFlow = new ResFlow();
			
			downloadFlow = new DownloadFlow();
			uncompressFLow = new UncompressFlow();
			
			completeFlow = new CompleteFlow(callBack);
			
		}
		
		void RegisterFlow(GameFlow flow)
		{
			if(!flowList.Contains(flow))
			{
				flowList.Add(flow);
			}
		}
		
		/// <summary>
		/// Moves the index past the end so that Update, OnGUI and OnDestroy no longer reach any
		/// flow.
		/// </summary>
		public void Clear()
		{
			flowIndex = flowList.Count + 1;
		}
				
		public void Start()
		{
			if(null != compatibilityFlow)
				RegisterFlow(compatibilityFlow);
			
			if(null != checkFlow)
				RegisterFlow(checkFlow);
			if(null != packageFlow)
				RegisterFlow(packageFlow);
			if(null != resFlow)
				RegisterFlow(resFlow);
			
			if(null != downloadFlow)
				RegisterFlow(downloadFlow);
			if(null != uncompressFLow)
				RegisterFlow(uncompressFLow);
			
			if(null != completeFlow)
				RegisterFlow(completeFlow);
		}
		
		public void Update()
		{
			if(flowIndex < flowList.Count)
			{
				if(flowState == 0)
				{
					flowState = 1;
					flowList[flowIndex].EnterFlow();
				}
				if(flowList[flowIndex].WaitFlow())
				{
					flowList[flowIndex].EndFlow();
					flowIndex ++;
					flowState = 0;
				}
			}
		}
		
		public void OnGUI()
		{
			if(flowIndex < flowList.Count)
			{
				flowList[flowIndex].OnGUI();
			}
		}
		
		public void OnDestroy()
		{
			if(flowIndex < flowList.Count)
			{
				flowList[flowIndex].OnDestroy();
			}
		}
	}
}
