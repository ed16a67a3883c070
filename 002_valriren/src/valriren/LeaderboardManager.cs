/*
 * Drives the leaderboard screen and visits to other players' homelands. LeaderboardManager creates
 * the leaderboard UI on demand and asks the game server for the player list; the reply handler
 * stores the list and shows the UI. UI_Leaderboard_PlayerList.RefreshData turns that list into
 * ranked LeaderboardItemData rows for UI_Leaderboard_PlayerItem cells and pins the local player's
 * own row. A row's visit button fetches that player's base, stores it as async PvP data and
 * switches to the visit system, whose HUD back button returns to homeland edit mode.
 */
using UnityEngine;
using ZenneRex.GameServerSDK;
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren
{
	public class LeaderboardManager : LevelSingleton<LeaderboardManager>
	{
		private UI_Leaderboard m_ui_leaderboard;								
		private List<valriren.GameServer.Models.PlayerInfo> m_playerList;
		/// <summary>
		/// Static, so it outlives any one manager instance; it is set true after a visit's switch
		/// and false when the leaderboard opens.
		/// </summary>
		private static bool m_isVisitHomelandBack = false;
		
		public static bool IsVisitHomelandBack
		{ 
			get { return m_isVisitHomelandBack;}
			set { m_isVisitHomelandBack = value;}
		}
		
		public List<valriren.GameServer.Models.PlayerInfo> PlayerList
		{
			get { return m_playerList; }
		}
		
		protected override void CleanUp()
		{
			if(m_ui_leaderboard)
			{
				GameObject.Destroy(m_ui_leaderboard);                
			}

			base.CleanUp();
		}
		
		public void ShowLeaderboard()
		{
			// Creates the UI once under the UI_Defense root and reuses it until HideLeaderboard
			// destroys it.
			if(!m_ui_leaderboard)
			{
				m_ui_leaderboard = UtilUI.AddChild(UI_Defense.Instance.transform, SiegeConfig.UIPrefab_Leaderboard).GetComponent<UI_Leaderboard>();
			}
				
			RefreshData();
			// Showing the leaderboard resets the flag that a visit set.
			IsVisitHomelandBack = false;
		}

		public void HideLeaderboard()
		{
			if(m_ui_leaderboard)
			{
				GameObject.Destroy(m_ui_leaderboard.gameObject);		
			}
		}

		private void RefreshData()
		{
			var getLeaderBoardRequest = new valriren.GameServer.GetLeaderboardRequest();
			// The reply handler replaces PlayerList and then shows the UI; PlayerList stays null
			// until the first reply arrives.
			GameServerAPI.Client.Game(getLeaderBoardRequest,
				(valriren.GameServer.GetLeaderboardResponse response) =>
				{
					m_playerList = response.players;
					m_ui_leaderboard.Show();
					return;
				},
				null);
		}
	}

	public class UI_Leaderboard_PlayerItem : UI.UI_PickItem 
	{
		public	UIButton			m_visitButtom;
		public	UILabel				m_rankLabel;
		public	UILabel				m_levelLabel;
		public	UILabel				m_nameLabel;
		public	UILabel				m_medalLabel;		
		public	UISprite			m_hightLightSprite;
		private LeaderboardItemData m_data;

		protected override void OnAwake()
		{
			EventDelegate.Add(m_visitButtom.onClick, OnVisitBtnClock);
		}

		protected override void Terminate()
		{
			EventDelegate.Remove (m_visitButtom.onClick, OnVisitBtnClock);
		}

		public static GameObject Prefab
		{
			get {	return AssetsMgr.Load(SiegeConfig.UIPrefab_Leaderboard_PlayerItem) as GameObject;}
		}

		/// <summary>
		/// Fixed cell size that UI_Leaderboard_PlayerList passes to its base through ItemWidth and
		/// ItemHeight.
		/// </summary>
		public static int Width
		{
			get { return 576;}
		}
		
		public static int Height
		{
			get { return 60;}
		}
		
		public override void BindData(object data, UI.UI_PickList pickList, int realIndex)
		{
			base.BindData(data, pickList, realIndex);
			// data must be a LeaderboardItemData; anything else leaves m_data null and the next
			// line throws.
			m_data = data as LeaderboardItemData;
			// Ranks 1 to 3 get one colour markup prefix and all other ranks get another, so rank 3
			// and rank 4 differ in colour.
			if(m_data.Rank <= 3){
				m_rankLabel.text =  "[FBFF00FF]" + m_data.Rank.ToString();				
			}
			else{
				m_rankLabel.text =  "[A58329FF]" + m_data.Rank.ToString();
			}
			m_levelLabel.text = m_data.PalyerInfo.level.ToString();
			m_nameLabel.text = m_data.PalyerInfo.name;
			m_medalLabel.text = m_data.PalyerInfo.medal.ToString();
			// The local player's own row hides its visit button.
			if(m_data.isPlayerSelf)
			{
				m_visitButtom.gameObject.SetActive(false);
			}
			else
			{
				m_visitButtom.gameObject.SetActive(true);
			}
		}

		private void OnVisitBtnClock()
		{
			VisitHomeland(m_data.PalyerInfo);
		}

		public void VisitHomeland(valriren.GameServer.Models.PlayerInfo playerInfo)
		{
			var getVisitHomeland = new valriren.GameServer.VisitPlayerRequest();
			getVisitHomeland.playerId = playerInfo.playerId;
			GameServerAPI.Client.Game(getVisitHomeland,
				(valriren.GameServer.VisitPlayerResponse response) =>
				{
					// The visit reply is copied into a ScoutPlayerResponse, the type
					// asyncPvpData.SaveData is called with, so the base, leaders and units are
					// stored through that same call.
					var getScoutPlayerResponse = new valriren.GameServer.ScoutPlayerResponse();
					getScoutPlayerResponse.playerBase = response.playerBase;
					getScoutPlayerResponse.teamLeaders = response.teamLeaders;
					getScoutPlayerResponse.units = response.units;
					GameMgr.Data.asyncPvpData.SaveData(getScoutPlayerResponse);
					GameMgr.Data.asyncPvpData.playerInfo = playerInfo;
					// The stored data is passed to the visit system with the main base defense
					// map; the flag is set only after the switch call.
					GameMgr.SwitchSys(new VisitHomeLandSysPara(SiegeConfig.MainBaseDefenseMap,GameMgr.Data.asyncPvpData));
					LeaderboardManager.IsVisitHomelandBack = true;
					return;
				},
				null);
		}
	}

	public class LeaderboardItemData
	{
		public valriren.GameServer.Models.PlayerInfo PalyerInfo;
		public int Rank;
		public bool isPlayerSelf;
		/// <summary>
		/// isPlayerSelf is left false here; UI_Leaderboard_PlayerList sets it after construction.
		/// </summary>
		public LeaderboardItemData(valriren.GameServer.Models.PlayerInfo playerInfo, int rank)
		{
			this.PalyerInfo = playerInfo;
			this.Rank = rank;
		}
	}
	
	public class UI_Leaderboard_PlayerList : UI.UI_PickList
	{
		public UI_Leaderboard_PlayerItem 	m_playerInfo;
		public UIPanel						m_scrollPanel;
		public UILabel						m_rankLabel;
		
		/// <summary>
		/// CellNumber is 1, and the item prefab and size below all come from
		/// UI_Leaderboard_PlayerItem's statics.
		/// </summary>
		public override int CellNumber() 
		{
		    return 1;
		}
		
		public override GameObject ItemPrefab() 
		{
			return UI_Leaderboard_PlayerItem.Prefab;
		}
		
		public override int ItemWidth() 
		{
			return UI_Leaderboard_PlayerItem.Width;
		}
		
		public override int ItemHeight() 
		{
			return UI_Leaderboard_PlayerItem.Height;
		}

		public void RefreshData()
		{
			// Starts from the no-own-row state, with the pinned row hidden and the rank label
			// showing the generic tip; SetPlayerInfo replaces both if the player is in the list.
			m_playerInfo.gameObject.SetActive(false);
			m_rankLabel.text = UtilLocalization.GetContent("txt_ui_RankTips");
			mDataList.Clear();
			// Needs PlayerList to be filled by the leaderboard reply; while it is null, this line
			// throws.
			int count = LevelSingleton<LeaderboardManager>.Instance.PlayerList.Count;
			for (int i = 0; i < count; ++i) 
			{
				valriren.GameServer.Models.PlayerInfo playerInfo = LevelSingleton<LeaderboardManager>.Instance.PlayerList[i];
				// Rank comes from list position, so the server's order is the ranking: index 0 is
				// rank 1, and index 4 is rank 5.
				LeaderboardItemData leaderboardItemData = new LeaderboardItemData(playerInfo, i + 1);
				// The local player is found by comparing playerId with the user identity's Name.
				if(playerInfo.playerId == GlobalManager.Instance.UserIdentity.Name)
				{
					SetPlayerInfo(playerInfo, (i + 1));
					leaderboardItemData.isPlayerSelf = true;
				}
				mDataList.Add (leaderboardItemData);
			}
			ReloadData();
			ResetPosition();
		}

		private void SetPlayerInfo(valriren.GameServer.Models.PlayerInfo playerInfo, int rank)
		{
			// Shows the pinned copy of the player's own row, highlighted and without a visit
			// button, and sets the scroll panel's top anchor offsets for it.
			m_playerInfo.gameObject.SetActive(true);
			m_scrollPanel.topAnchor.relative = 0;
			m_scrollPanel.topAnchor.absolute = -8;
			if(rank <= 3){
				m_playerInfo.m_rankLabel.text =  "[FBFF00FF]" + rank.ToString();				
			}
			else{
				m_playerInfo.m_rankLabel.text =  "[A58329FF]" + rank.ToString();
			}
			m_playerInfo.m_levelLabel.text = playerInfo.level.ToString();
			m_playerInfo.m_nameLabel.text = playerInfo.name.ToString();
			m_playerInfo.m_medalLabel.text = playerInfo.medal.ToString();
			m_playerInfo.m_visitButtom.gameObject.SetActive(false);
			m_playerInfo.m_hightLightSprite.gameObject.SetActive(true);
			// For rank 5, this reads the localized my-rank text followed by 5.
			m_rankLabel.text = UtilLocalization.GetContent("txt_ui_MyRank") + rank.ToString();
		}

	}
	
	public class UI_VisitHomelandHUD : LevelSingleton<UI_VisitHomelandHUD>
	{
		public UIButton m_backButtom;
		private EasyTouch			m_easyTouch;		
		private Camera				m_camera;
		private UI.UI_UserInfo		m_userInfo;
		
		public UI_VisitHomelandHUD()
		{
			// Set in the constructor, so it is already in place before any other method runs.
			NeedSync = false;
		}
		protected override void Initialize()
		{
			// Wires EasyTouch to the child camera in NGUI mode, hooks up the back button, and
			// loads the user info bar showing resources only.
			base.Initialize();			
			m_camera = GetComponentInChildren<Camera>();

			m_easyTouch = this.GetComponent<EasyTouch>();
			m_easyTouch.enabledNGuiMode = true;
			m_easyTouch.nGUICameras.Add(m_camera);

			EventDelegate.Add(m_backButtom.onClick, onBackClock);
			m_userInfo = UI.UI_UserInfo.Load(GetComponent<UIRoot>());
			m_userInfo.ShowResOnly();
		}
		
		protected override void CleanUp()
		{
			EventDelegate.Remove(m_backButtom.onClick, onBackClock);
			base.CleanUp();
		}

		void Start()
		{
			// Uses m_camera from Initialize, so Initialize must run before Start.
			m_easyTouch.nGUILayers = m_camera.cullingMask;			
		}

		void onBackClock()
		{
			// Sets the game type to homeland edit mode before entering homeland 1 and calling
			// GameStart.
			GameMgr.gameType = GameType.AsyncPVP_EditMode;	
			GameMgr.EnterHomeLand(1);
			GlobalManager.Instance.GameStart();
		}
	}
}
