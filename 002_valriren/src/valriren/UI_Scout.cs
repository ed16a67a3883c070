/*
 * Sets up the scout scene's root UI according to GameMgr.gameType. It loads the user info bar in
 * resource-only mode and hides all three menus. It then shows the PVP menu for mini-level and
 * async PVP scouts, or the situation panel for PVE scouts. For PVE it also hides the Level Design
 * object and records the level's locked and rescue leaders and its limits in ScoutData. Start
 * links the child UI camera to the scene's EasyTouch.
 */
using UnityEngine;

namespace valriren
{
	public class UI_Scout : MonoBehaviour  
	{
		public GameObject m_pvpMenu;
		public GameObject m_pveMenu;
		public GameObject m_situation;

		UI.UI_UserInfo m_userInfo;
		
		protected void Awake()
		{
            m_userInfo = UI.UI_UserInfo.Load(GetComponent<UIRoot>());
            m_userInfo.ShowResOnly();
            m_pveMenu.SetActive(false);
            m_pvpMenu.SetActive(false);
            m_situation.SetActive(false);
            if (GameMgr.gameType == GameType.PVE_MiniLv_Scout)
            {
                m_pvpMenu.SetActive(true);
            }
            else if (GameMgr.gameType == GameType.AsyncPVP_Scout)
            {
                m_pvpMenu.SetActive(true);
            }
            if (GameMgr.gameType == GameType.PVE_Scout)
            {
                m_situation.SetActive(true);

                GameObject levelDesign = GameObject.Find("Level Design");
                if (levelDesign)
                {
                    levelDesign.SetActive(false);
                }

                CheckPVELeader();

            }
		}

        /// <summary>
        /// Every id on the PVETeamLeader object's TeamLeaderInit is appended to LevelLockLeaders.
        /// The rescue id on PVETeamLeaderHelp is appended to LevelRescueLeaders only when that
        /// object and its behaviour exist. PVETeamLeader itself has no null check, so it must be in
        /// the scene.
        /// </summary>
        private void CheckPVELeader()
        {
            TeamLeaderInit teamLeaderInit = GameObject.Find("PVETeamLeader").GetComponent<TeamLeaderInit>();
            for (int i = 0; i < teamLeaderInit.teamleaderData.Count; i++)
            {
                TeamLeaderInitData teamLeaderInitData = teamLeaderInit.teamleaderData[i];
                LevelSingleton<ScoutData>.Instance.LevelLockLeaders.Add(teamLeaderInitData.id);
            }

            if (GameObject.Find("PVETeamLeaderHelp") != null)
            {
                TeamLeaderExtraBehaviour_Rescue teamLetaderExtraBehavior = GameObject.Find("PVETeamLeaderHelp").GetComponent<TeamLeaderExtraBehaviour_Rescue>();
                if(teamLetaderExtraBehavior != null)
                {
                    LevelSingleton<ScoutData>.Instance.LevelRescueLeaders.Add(teamLetaderExtraBehavior.m_data.id);
                }
            }

            // The leader and unit limits come from MapLevelData for ScoutData.LevelId, which must
            // already hold the chosen level.
            MapLevelData data = MapLevelData.Get(LevelSingleton<ScoutData>.Instance.LevelId);
            LevelSingleton<ScoutData>.Instance.PveMaxLeaderCount = data.MaxLeaderCount;
            LevelSingleton<ScoutData>.Instance.PveLimitUnitType = data.LimitUnit;
        }

		void Start()
		{
			Camera uiCamera = GetComponentInChildren<Camera>();
			EasyTouch eztouch = FindObjectOfType<EasyTouch>();
			UtilUI.AddUICamera(eztouch,uiCamera);
		}
	}
}
