/*
 * Defines the list row for one team leader in the outpost setup list, plus the UIDBOutpostTeam
 * record that pairs a leader with the building it defends. The wrap list hands each row its record
 * through BindData, which redraws the head icon, rank, population, free or defend state and unit
 * slots. Clicking a row whose leader has no building raises the static OnSelectItem with that
 * record; rows with a building do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace valriren
{
	[Serializable]
	public class UIDBOutpostTeam{
		public TeamLeader TeamLeader;
		public Building Building; // building assigned, null if freed. 
		public UIDBOutpostTeam(TeamLeader tl) {
			TeamLeader = tl;
			Building = null;
		}
	}

	public class UI_DB_OutpostTeamLeaderItem : UI.Framework.UIWrapItem {
		public UIButton m_button;
		public UISprite m_headSprite;
		public UI_DB_OutpostUnits m_units;
		public UISprite m_rankSprite;
		public UILabel m_popuLabel;
		public UILabel m_stateLabel;
		UIDBOutpostTeam mData;
		/// <summary>
		/// Starts with an empty handler so it can be invoked with no subscribers.
		/// </summary>
		public static Action<UIDBOutpostTeam> OnSelectItem = delegate(UIDBOutpostTeam obj) {
		};
		
		void Awake ()
		{
			// Paired with the removal in OnDestroy.
			EventDelegate.Add(m_button.onClick, OnSetup);
		}

		void Start ()
		{
		}

		void Update ()
		{
		}

		void OnDestroy ()
		{
			EventDelegate.Remove(m_button.onClick, OnSetup);

		}

		void UpdateUI() {
			// Returns early until BindData has supplied a record.
			if (mData == null) {
				return;
			}

			// head
			m_headSprite.spriteName = mData.TeamLeader.icon;
			// rank
			m_rankSprite.spriteName = "LeaderRank_"+mData.TeamLeader.Level.ToString();
			
			// current popu
			GameMgr.Data.leaderData.GetCurData();
			// Shows current over maximum population, for example 12/20. The rank sprite above is
			// built from the level, so level 3 uses LeaderRank_3.
			m_popuLabel.text = string.Format("{0}/{1}",
				mData.TeamLeader.GetCurrentPopulation(),
				mData.TeamLeader.Population);

			// free/ deploy
			if (mData.Building == null) {
				m_stateLabel.text = UtilLocalization.GetDisplayName("Free");
			}else {
				m_stateLabel.text = UtilLocalization.GetDisplayName("Defend");
			}

			// units information.
			m_units.Show(mData.TeamLeader);
		}

		/// <summary>
		/// The row is redrawn after the event so that any change handlers make to the shared record
		/// shows at once.
		/// </summary>
		void OnSetup() {
			if (mData.Building == null) {
				OnSelectItem(mData);
				UpdateUI();
			}
		}

		public void BindData(UIDBOutpostTeam data, int index, UI.Framework.UIWrapList list)
		{
			mData = data;
			UpdateUI();
		}

		#region static .

		/// <summary>
		/// Fixed item size of 244 by 200, exposed statically next to the prefab.
		/// </summary>
		public static int Width{
			get { return 244; }
		}

		public static int Height{
			get { return 200; }
		}

		public static GameObject Prefab{
			get {
				return UtilGO.LoadPrefab(SiegeConfig.UIPrefab_OutpostTeamLeaderItem) as GameObject;
			}
		}
		#endregion
	}
}
