/*
 * One row of the battle log. BindData stores a replay record and fills in the time, a result line
 * worded by the row's replay type and the winner, and one icon per gained resource. The replay
 * button downloads and plays the record.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren.GameServer.Models;
using valriren.UI.Framework;

namespace valriren
{
	public class UI_DB_BattleLogItem :MonoBehaviour
	{
		public UIButton m_revengeButton;
		public UIButton m_replayButton;
		public UILabel m_textLabel;
		public UILabel m_timeLabel;
		public Transform m_resRoot;
		
		private ReplayInfo mData;
		
		void Awake()
		{
			EventDelegate.Add(m_replayButton.onClick, OnReplay);
			EventDelegate.Add(m_revengeButton.onClick, OnRevenge);
		}
		

		
		void OnDestroy()
		{
			EventDelegate.Remove(m_replayButton.onClick,OnReplay);
			EventDelegate.Remove(m_revengeButton.onClick,OnRevenge);
		}
		
		
		/// <summary>
		/// Must be set before BindData, since UpdateUIValues reads it.
		/// </summary>
		public ReplayType replayType { get; set; }
		
		public void BindData(ReplayInfo info)
		{
			mData = info;
			UpdateUIValues();
		}
		
		void UpdateUIValues()
		{
			if (mData == null)
			{
				UniLog.LogError("ReplayInfo is NULL.");
				return;
			}
			
			UniLog.Log("********************** battle log item time : " + mData.time);
			m_timeLabel.text = UtilTime.SystemTime(mData.time);
			
			if (replayType == ReplayType.Defense)		// defense
			{
				// On defense an attacker win is our failure; the attacker's id follows the name in
				// brackets.
				if (mData.attackerWon)
					m_textLabel.text = string.Format(UtilLocalization.GetDisplayName("FailureNews"), mData.attackerName) + "["+ mData.attackerId + "]";
				else
					m_textLabel.text = string.Format(UtilLocalization.GetDisplayName("VictoryNews"), mData.attackerName) + "["+ mData.attackerId + "]";
			}
			else							// attack
			{
				if (mData.attackerWon)
					m_textLabel.text = string.Format(UtilLocalization.GetDisplayName("MyVictoryNews"), mData.defenseName);
				else
					m_textLabel.text = string.Format(UtilLocalization.GetDisplayName("MyFailureNews"), mData.defenseName);
			}

			UserAssets assets = GameMgr.Data.userAsset;
			List<int> resources = mData.resourceGained;
			if (resources != null)
			{
				Vector3 localPos = new Vector3(0, 0, 0);
				
				// Index i is the resource type. Only positive amounts of activated resources get
				// an icon, each placed 250 units right of the last one shown, so amounts [0, 500,
				// 300] with both types active place types 1 and 2 at x 0 and 250.
				for (int i = 0, j = resources.Count; i < j; i++)
				{
					if ( resources[i] > 0 && assets.IsResActived(i))
					{
						UI_ResourceItem.Create(new ResourceItem((ResourceType)i, resources[i]), localPos, m_resRoot);
						localPos.x += 250;
					}
						
				}
			}
			else {
				UniLog.LogError("ReplayInfo.resourceGained is NULL.");
			}
			
		}
		
		
		void OnReplay()
		{
		
			// The game type is switched before the download starts.
			GameMgr.gameType = GameType.AsyncPVP_Replay;
		
			// The first callback alerts the player and logs a version mismatch; the second only
			// logs a failed download.
			ReplayManager.DownloadAndPlayGameRecord(mData.replayId, () =>
			{
			
				UIAlert.ShowTip( UtilLocalization.GetDisplayName("ReplayFail"),
					UtilLocalization.GetDisplayDesc("ReplayFail"),  AlertStyle.Normal);
			
					UniLog.LogWarning("Game record version does not match the current game.:");
			} , () =>
			{
				UniLog.LogWarning("Download game record failed.");
			});
		}
		
		void OnRevenge()
		{
		} 
	}
}
