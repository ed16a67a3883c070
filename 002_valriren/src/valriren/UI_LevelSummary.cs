/*
 * Shows the end-of-level summary. ShowResult picks the win or fail panel from GameMgr.gameState,
 * moves the shared info block under that panel's root, and starts a coroutine. The coroutine
 * totals statistics from LevelManager.SummaryStat and counts each label up from zero. On a win it
 * also reads experience and rank from the settlement, shows the rank logo, calls Reward and shows
 * achievements. The replay and main menu buttons go through UI_Settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using valriren;

namespace valriren
{
	// 结算面板
	public class UI_LevelSummary : MonoBehaviour
	{

		public GameObject m_WinPanel;			// 成功点
		public GameObject m_FailPanel;			// 失败点
		public GameObject m_Slogo;
		public GameObject m_Alogo;
		public GameObject m_Blogo;
		public GameObject m_Clogo;

		public UILabel m_Exp;
		public UILabel m_Time;
		public UILabel m_Infection;
		public UILabel m_Mission;
		public UILabel m_Kill;
		public UILabel m_Skill;						// 技能使用数量
		public UILabel m_Lost;
		public UISprite[] m_Medals;

		public GameObject m_WinInfoRoot;
		public GameObject m_LoseInfoRoot;
		public GameObject m_Infos;

		/// <summary>
		/// Mission flags are read from and written to MissionController rather than stored here.
		/// </summary>
		private bool MainMission
		{
			get { return MissionController.CheckMission(MissionType.MM); }
			set { MissionController.SaveMission(MissionType.MM, value); }
		}

		private bool BranchMission1
		{
			get { return MissionController.CheckMission(MissionType.BM1); }
			set { MissionController.SaveMission(MissionType.BM1, value); }
		}

		private bool BranchMission2
		{
			get { return MissionController.CheckMission(MissionType.BM2); }
			set{ MissionController.SaveMission(MissionType.BM2, value); }
		}

		public GameObject m_SummaryAchievItem;
		void Awake()
		{
			if (m_WinPanel)
			{
				m_WinPanel.SetActive(false);
			}
			
			if (m_FailPanel)
			{
				m_FailPanel.SetActive(false);
			}
		}

		public void ShowResult()
		{
			// Any state other than GameWin is shown as a loss.
			if(GameMgr.gameState == GameState.GameWin){
				ShowWin();
			}else{
				ShowLose();
			}
		}

		void ShowLose()
		{
			m_FailPanel.SetActive(true);
			AppendInfosTo(m_LoseInfoRoot.transform);
			ShowInfos(false);
		}

		void ShowWin()
		{
			m_WinPanel.SetActive(true);
			AppendInfosTo(m_WinInfoRoot.transform);
			ShowInfos(true);

			UI_SummaryAchievItem ret = m_SummaryAchievItem.GetComponent<UI_SummaryAchievItem>();
			ret.ShowAchievs();
		}

		/// <summary>
		/// One m_Infos object is reparented, so both panels share the same set of labels.
		/// </summary>
		void AppendInfosTo(Transform target)
		{
			m_Infos.transform.parent = target;
			m_Infos.transform.localPosition = Vector3.zero;
		}

		void ShowInfos(bool win)
		{
			StartCoroutine(AnimationAll(win));
		}

		IEnumerator AnimationAll(bool win)
		{
			LevelManager mgr = LevelManager.Instance;
			LevelSummaryStat stat = mgr.SummaryStat;
			// 时间 格式 mm:ss
			int min = stat.GameTime/60;
			// Example: GameTime 125 gives 2 and 5, shown as "02:05".
			int sec = stat.GameTime%60;
			m_Time.text = min.ToString("00")+":"+sec.ToString("00");
			// 击杀
			int kill = 0;
			foreach(int n in stat.BaseUnit.KillEnemy.Values) {
				kill += n;
			}

			int lost = 0;
			foreach(int n in stat.BaseUnit.Death.Values) {
				lost += n;
			}

			int infection = 0;
			foreach(int n in stat.BaseUnit.Infection.Values) {
				infection += n;
			}
			// 技能合计
			int skill = 0;
			foreach(int n in stat.PlayerSkillUse.Values) {
				skill += n;
			}
			int mission = 0;
			// Branch missions count only when the main mission is done, giving 0 to 3.
			if (MainMission)
			{
				mission++;
				if (BranchMission1) mission++;
				if (BranchMission2) mission += 1;
			}
			int exp = 0;
			if(win) {
				LevelSettlement ls = mgr.Settlement;
				if (ls != null) {
					if (ls.Award.ContainsKey("Exp")) {
						exp = ls.Award["Exp"];
					}
					if (ls.RankIndex >=0) {
						// Index order is C, B, A, S for RankIndex 0 to 3, so RANK_NUM must be at
						// least 4.
						GameObject[] logo = new GameObject[LevelSettlement.RANK_NUM];
						logo[0] = m_Clogo;
						logo[1] = m_Blogo;
						logo[2] = m_Alogo;
						logo[3] = m_Slogo;

						logo[ls.RankIndex].SetActive(true);

						// Example: RankIndex 3 gives count 2, so medals 0 and 1 get alpha 139/256;
						// RankIndex 0 or 1 changes none.
						if (ls.RankIndex>0) {
							int count = ls.RankIndex-1;
							for (int i=0;i<count; ++i) {
								m_Medals[i].color = new Color(1, 1, 1, 139f/256);
							}
						}
					}
					// Reward runs once each time a win summary is animated.
					ls.Reward();
				}
			}
			
			m_Exp.text = "0";
			m_Kill.text = "0";
			m_Skill.text = "0";
			m_Lost.text = "0";
			m_Infection.text = "0";
			int step = 20;
			float duration = 0.05f;

			// The counters start after 2 seconds, staggered by their delays of 0.1 to 0.3 seconds.
			yield return new WaitForSeconds(2);
			// Each tick adds value/20; for example, kill 57 gives step 2, showing 0, 2 … 38 over
			// 20 ticks before jumping to 57.
			StartCoroutine(NumberAnimation(m_Mission, step, mission/step, mission, duration, 0.1f));
			StartCoroutine(NumberAnimation(m_Kill, step, kill/step, kill, duration, 0.1f));
			StartCoroutine(NumberAnimation(m_Skill, step, skill/step, skill, duration, 0.15f));
			StartCoroutine(NumberAnimation(m_Lost, step, lost/step, lost,  duration, 0.2f));
			StartCoroutine(NumberAnimation(m_Infection, step, infection/step, infection,  duration, 0.25f));
			StartCoroutine(NumberAnimation(m_Exp, step, exp/step, exp,  duration, 0.3f));

			yield return new WaitForSeconds(2);
		}

		IEnumerator NumberAnimation(UILabel label, int steps, int step, int value, float t, float delay)
		{
			yield return new WaitForSeconds(delay);
			// Values below 20 give a step of 0, which is raised to 1.
			step = Mathf.Max(step, 1);
			for(int i=0; i <steps; ++i) {
				int v = i * step;
				// Example: value 3 with step 1 shows 0 to 3, then stops at 4.
				if (v > value) break;
				label.text= v.ToString();
				yield return new WaitForSeconds(t);
			}
			// Always ends on the exact value, whatever the stepping showed.
			label.text = value.ToString();
		}

		public void OnReplay()
		{
			UI_Settings.ResetLevel();
		}

		public void OnMainmenu()
		{
			UI_Settings.GotoGameMenu();
		}
	}
}
