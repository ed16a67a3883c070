/*
 * Alert that lists battle replays, split into a defense list and an attack list. Show creates it
 * under the defense UI, stores the replay dictionary and starts on the defense list. OnShown and
 * the type button both rebuild the grid from the list for the current type, so the dictionary
 * needs an entry for each type that gets shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using valriren.GameServer.Models;
using valriren.UI.Framework;
using valriren.UI.Framework.External;

namespace valriren.UI.Defense
{
	public class UI_DB_BattlesLog : UICustomAlert
	{
		//----------------------------------------------------
		//                     inspector
		//----------------------------------------------------	
		public UIScrollView m_scrollView;
		public UIGrid m_grid;
		public UIPanel m_scrollViewPanel;
		public UIButton m_typeButton;
		public UILabel m_typeLabel;

		/// <summary>
		/// Replay lists keyed by type, assigned only by Show.
		/// </summary>
		private Dictionary<ReplayType, List<ReplayInfo>> mItems;
		private ReplayType mType;
		//----------------------------------------------------
		//                      ui life loop
		//----------------------------------------------------
		private static readonly string _UI_DB_BATTLES_LOG_PATH = "UI/Defense/BattlesLog";
		
		protected override void OnAwake()
		{
			base.OnAwake();

			EventDelegate.Add(m_typeButton.onClick, OnChangeType);

		}

		protected override void Terminate()
		{
			EventDelegate.Remove(m_typeButton.onClick, OnChangeType);
			base.Terminate();
		}
		
		protected override void OnStart()
		{
			base.OnStart();
			
			// Keeps the scroll view's panel one depth above the alert so the list draws over it.
			m_scrollViewPanel.depth = Depth + 1;
		}

		protected override void SetUIValues()
		{
			Title = UtilLocalization.GetDisplayName("Battles");
		}


		protected override void OnShown()
		{
			InitList(mItems[mType]);
		}


		void OnChangeType()
		{
			// Toggles between the two types; any type other than Defense switches to Defense.
			if (mType == ReplayType.Defense)
			{
				mType = ReplayType.Attack;
				m_typeLabel.text = UtilLocalization.GetDisplayName("AttackNews");
			}
			else
			{
				mType = ReplayType.Defense;
				m_typeLabel.text = UtilLocalization.GetDisplayName("DefenseNews");
			}

			InitList(mItems[mType]);
		}

		void InitList(List<ReplayInfo> list)
		{
			// Clearing first means an empty or null list leaves the grid empty.
			UtilUI.ClearGrid(m_grid);

			if (list == null || list.Count <=0 )
				return;

			GameObject prefab = AssetsMgr.Load(SiegeConfig.UIPrefab_BattleLogItem) as GameObject;
			List<GameObject> items = new List<GameObject>();

			for (int i = 0, j = list.Count; i < j; i++)
			{
				GameObject go = NGUITools.AddChild(m_grid.gameObject, prefab);
				go.name = "item" + i;
				items.Add(go);
				
				UI_DB_BattleLogItem item = go.GetComponent<UI_DB_BattleLogItem>();
				// The type is set before BindData because the item reads it to pick its defense or
				// attack wording.
				item.replayType = mType;

				item.BindData(list[i]);
			}
			
			// All items are created and bound first, then handed to the grid, and then the scroll
			// view is reset to its start.
			for (int i = 0; i < items.Count; i++)
			{
				m_grid.AddChild(items[i].transform);
			}

			m_scrollView.ResetPosition();
		}

		public static void Show(Dictionary<ReplayType, List<ReplayInfo>> replays)
		{
			UniLog.LogWarning("UI_Defense: " + UI_Defense.Instance.gameObject.name);
			UI_DB_BattlesLog ui = UtilUI.AddChild<UI_DB_BattlesLog>(UI_Defense.Instance.transform, _UI_DB_BATTLES_LOG_PATH, bUsePool:false);
			ui.mItems = replays;
			ui.mType = ReplayType.Defense;
			ui.m_typeLabel.text = UtilLocalization.GetDisplayName("DefenseNews");
		}
	}
}
