/*
 * Drives the scout screen's enter and back buttons. It shows the crystal cost of an attack at the
 * player's level and enables Enter only while at least one commander is picked. On Enter it starts
 * the battle type that matches GameMgr.gameType. When crystals fall short, Enter opens a purchase
 * prompt for the missing amount and hands it EnterBattle as the callback. Each online entry
 * charges diamonds and crystals and loads the battle only after the server answers with ret 0.
 * Resource and modal-background handlers are subscribed in Awake and removed in OnDestroy.
 */
using valriren.Guide;
using valriren.UI;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class UI_Scout_BRPanel : MonoBehaviour 
	{
		public UIButton m_enterButtom;
		public UIButton m_backButtom;
		public UILabel m_costLabel;
		public GameObject m_opponentOnlineTip;
		public UI_ModalBg m_modalBg;
		public UI_Scout_CommanderPanel m_commanderPanel;
		public UI_Scout_SkillPanel m_skillPanel;

		/// <summary>
		/// Rows of Config/UserLevelConfig keyed by string. The table is read once into the static
		/// mData and reused until GetAll is called with bReload true.
		/// </summary>
		public class AtkCostData
		{
			public int Level;
			public int AtkCost;
			public int Exp;
			public int BaseCup;

			/// ===================================

			private static Dictionary<string, AtkCostData> mData;
			private static readonly string _CONFIG_PATH = "Config/UserLevelConfig";

			/// ===================================
			
			public override string ToString()
			{
				return Level.ToString();
			}

			public static Dictionary<string, AtkCostData> GetAll(bool bReload = false)
			{
				if(null == mData || bReload)
				{
					mData = UtilConfig.ReadAll<AtkCostData>(_CONFIG_PATH);
				}
				return mData;
			}

			/// <summary>
			/// Loads the table if needed, then looks up the id. Callers pass the player level as
			/// text, so level 7 becomes "7".
			/// </summary>
			public static AtkCostData Get(string _id)
			{
				GetAll();
				return UtilConfig.Read(mData, _id);
			}
		}

		/// <summary>
		/// Refreshed by UpdateRes whenever resources change; the entry callbacks read it at the
		/// moment the server answers.
		/// </summary>
		int m_atkCost;
		bool m_isResEnough;

		void Awake()
		{
			m_opponentOnlineTip.SetActive(false);
			EventDelegate.Add(m_enterButtom.onClick,OnEnterClick);
			EventDelegate.Add(m_backButtom.onClick,OnBackClick);

			GameMgr.Data.userAsset.OnResValueChanged += OnResChange;
			m_modalBg.OnClickCallback += OnHideOpponentOnlineTip;
			
			UpdateRes();

			//step8  联网PVP和离线PVP
			GuideController.CheckToRun (GuideIDEnum.FirstAsyncPVP, () => 
			{
				m_backButtom.gameObject.SetActive(false);
			});

		}


		void OnDestroy()
		{
			EventDelegate.Remove(m_enterButtom.onClick,OnEnterClick);
			EventDelegate.Remove(m_backButtom.onClick,OnBackClick);
			GameMgr.Data.userAsset.OnResValueChanged -= OnResChange;
			m_modalBg.OnClickCallback -= OnHideOpponentOnlineTip;
		}
		
		/// <summary>
		/// Enter follows UI_Scout_CommanderPanel.CommanderNum on every frame: it is disabled at
		/// zero or below and re-enabled above zero. The cost label turns white when crystals cover
		/// the cost and red when they do not.
		/// </summary>
		void Update()
		{
			//若指挥官点击框选中数小于等于0则不可点击
			if(m_enterButtom.isEnabled)
			{
				if(UI_Scout_CommanderPanel.CommanderNum<=0)
				{
					m_enterButtom.isEnabled = false;
				}
			}
			else
			{
				if(UI_Scout_CommanderPanel.CommanderNum>0)
				{
					m_enterButtom.isEnabled = true;
				}
			}
			
			if(m_isResEnough)
			{
				m_costLabel.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
			}
			else
			{
				m_costLabel.color =new Color(1f, 0f, 0f);
			}
		}

		void OnResChange(ResourceType rt)
		{
			UpdateRes();
		}

		void UpdateRes()
		{
			m_atkCost = AtkCostData.Get(GameMgr.Data.userAsset.Level.ToString()).AtkCost;
			m_costLabel.text = m_atkCost.ToString();
			// The check is inclusive: a cost of 50 with 50 crystals is enough, while 49 crystals
			// is not.
			if(m_atkCost <= GameMgr.Data.userAsset.GetResource(ResourceType.Crystal))
			{
				m_isResEnough = true;
			}else
			{
				m_isResEnough = false;
			}
		}

		/// <summary>
		/// Pending selections in the commander and skill panels are cancelled before anything else.
		/// The direct path passes 0, so no diamonds are spent.
		/// </summary>
		void OnEnterClick()
		{
			m_commanderPanel.CancelSelect();
			m_skillPanel.CancelSelect();

			if(m_isResEnough)
			{
				EnterBattle(0);
			}else
			{
				// The shortfall is cost minus crystals held: a cost of 120 with 80 crystals asks
				// to buy 40.
				int cost = AtkCostData.Get(GameMgr.Data.userAsset.Level.ToString()).AtkCost - GameMgr.Data.userAsset.GetResource(ResourceType.Crystal);
				string content = string.Format(UtilLocalization.GetContent("txt_ui_BuyingTips"), cost);
				List<BuyResourceItem> list = new List<BuyResourceItem>();
				list.Add(new BuyResourceItem(ResourceType.Crystal, cost));
				UI_AlertBuy.Show(content,list, EnterBattle);
			}
		}

		void EnterBattle(int diamond)
		{
			if (GameMgr.gameType == GameType.PVE_MiniLv_Scout)
			{
				EnterMiniPVE(diamond);
			}
			else if (GameMgr.gameType == GameType.AsyncPVP_Scout)
			{
				EnterPVP(diamond);
			}
			else if(GameMgr.gameType == GameType.PVE_Scout)
			{
				EnterPVE(diamond);
			}
		}
		
		/// <summary>
		/// Locked and rescue leaders belong to the level, so both loops strip them from the
		/// selection before the request and they never reach PVELevelStart. The loops remove from
		/// selectedLeaders, not from the lists they walk, so the indexes stay valid.
		/// </summary>
		void EnterPVE(int diamond)
		{
			PlayerBattleData playerData = LevelSingleton<ScoutData>.Instance.battleData;
			//删除指定的锁定指挥官
			for(int i =0; i <LevelSingleton<ScoutData>.Instance.LevelLockLeaders.Count; i++)
			{   
				TeamLeaderID id = LevelSingleton<ScoutData>.Instance.LevelLockLeaders[i];
				if(playerData.selectedLeaders.Contains(id))
				{
					playerData.selectedLeaders.Remove(id);
				}
			}
			
			//删除特殊指挥官
			for(int i =0; i <LevelSingleton<ScoutData>.Instance.LevelRescueLeaders.Count; i++)
			{   
				TeamLeaderID id = LevelSingleton<ScoutData>.Instance.LevelRescueLeaders[i];
				if(playerData.selectedLeaders.Contains(id))
				{
					playerData.selectedLeaders.Remove(id);
				}
			}

			GameServer.NormalLevelStartRequest request = new GameServer.NormalLevelStartRequest();
			request.levelId = LevelSingleton<ScoutData>.Instance.LevelId;
			UI_AlertNetwork.ShowConnectingServer(request, (GameServer.NormalLevelStartResponse response) =>
			{
				// Charges wait for ret 0, so a refused request costs neither diamonds nor
				// crystals.
				if(response.ret == 0)
				{
					GameMgr.Data.userAsset.CostDiamond(diamond);
					GameMgr.Data.userAsset.AddResource(ResourceType.Crystal, -m_atkCost);
					LevelManager.Instance.PVELevelStart(LevelSingleton<ScoutData>.Instance.LevelId, playerData);
				}
			});
		}
		
		void EnterMiniPVE(int diamond)
		{
			PlayerBattleData playerData = LevelSingleton<ScoutData>.Instance.battleData;
            int landId = LevelSingleton<ScoutData>.Instance.LevelId; ;
			MiniLVResultConfig miniLvRslCfg = LevelSingleton<ScoutData>.Instance.MiniLVRusultConfig;
			// In local mode the mini level starts without a request and without charging diamonds
			// or crystals.
			if(!GameMgr.Data.userLevels.IsLocalMode())
			{
				GameServer.AttackOpponentRequest request = new GameServer.AttackOpponentRequest();
				request.landId = landId;

				UI_AlertNetwork.ShowConnectingServer(request, (GameServer.AttackOpponentResponse response) =>
				{
					if(response.ret == 0)
					{
						GameMgr.Data.userAsset.CostDiamond(diamond);
						GameMgr.Data.userAsset.AddResource(ResourceType.Crystal, -m_atkCost);
						LevelManager.Instance.MiniLevelStart(miniLvRslCfg, playerData, landId);
					}
					else if(response.ret == 400)
					{
						// ret 400 shows the OnlineTips alert and starts nothing; any other
						// non-zero code does nothing here.
						UI.Framework.UIAlert.ShowTip(string.Empty, UtilLocalization.GetDisplayName("OnlineTips"), UI.Framework.AlertStyle.Normal);
					}
				});
			}
			else
			{
				LevelManager.Instance.MiniLevelStart(miniLvRslCfg, playerData, landId);
			}
		}
		
		void EnterPVP(int diamond)
		{
			PlayerBattleData playerData = LevelSingleton<ScoutData>.Instance.battleData;
			// The scene name is read before the request and passed to EnterAsyncPvp when the
			// answer arrives.
			string levelName = Application.loadedLevelName;
			AsyncPvpData pvpData =  GameMgr.Data.asyncPvpData;
            LevelManager.Instance.Playing_level = GameMgr.Data.asyncPvpData.opponentLandId;
			GameServer.AttackOpponentRequest request = new GameServer.AttackOpponentRequest();
			request.landId = GameMgr.Data.asyncPvpData.opponentLandId;

			UI_AlertNetwork.ShowConnectingServer(request, (GameServer.AttackOpponentResponse response) =>
			{
				if(response.ret == 0)
				{
					//response.state: 0 正常 1对手在线
					if(response.state == SiegeConfig.TRUE)
					{
						// An opponent who is online blocks the attack; nothing is charged and the
						// tip is shown instead.
						OnShowOpponentOnlineTip();
					}
					else
					{
						GameMgr.Data.userAsset.AddResource(ResourceType.Crystal, - m_atkCost);
						GameMgr.Data.userAsset.CostDiamond(diamond);
                        GameMgr.EnterAsyncPvp(levelName, playerData, pvpData);
					}
				}
			});
		}

		void OnBackClick()
		{
			GameMgr.EnterEarthMemu(true);
		}

		void OnHideOpponentOnlineTip()
		{
			m_opponentOnlineTip.SetActive(false);
		}

		/// <summary>
		/// The tip hides after 3 seconds through Invoke, or sooner on a modal-background click,
		/// since both paths call OnHideOpponentOnlineTip.
		/// </summary>
		void OnShowOpponentOnlineTip()
		{
			m_opponentOnlineTip.SetActive(true);
			Invoke("OnHideOpponentOnlineTip", 3f);
		}
	}
}
