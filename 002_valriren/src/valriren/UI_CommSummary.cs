/*
 * Builds and shows the end-of-battle summary window. Static Show records the outcome and rewards
 * in static fields, then either shows the window at once or hands that step to the milestone
 * animation's finish callback. The display step loads the prefab on demand, puts it under the UI
 * root and activates it so OnEnable hides old slots, then fills team leader cells, compacted
 * reward icons, per-category stats and a total score, and pauses the game. In a bonus level a
 * coroutine counts resource figures from two thirds up to full, and a background click can jump to
 * the end. OnOK either resumes play and returns to the earth view, or opens an unlock alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using valriren.GameServer.Models;

namespace valriren
{
    public class UI_CommSummary : MonoBehaviour
    {
        /// <summary>
        /// Static so the values survive from Show until the deferred display step runs after the
        /// milestone animation.
        /// </summary>
        static bool s_isWin;
        static valriren.GameServer.Models.Rewards s_rewards;
        /// <summary>
        /// Cached from each m_rewards sprite in OnEnable and indexed by the same compacted slot
        /// number as m_rewards.
        /// </summary>
        UILabel[] m_rewardLabel = new UILabel[6];
        /// <summary>
        /// Delays in seconds inside UpdateResNum: first before the bonus object appears, then
        /// before the shake, then before the numbers start counting.
        /// </summary>
        [Header("-------------Bonus Animate Trigger Time------------------")]
        public float WaitingForBonusAnimate = 0.2f;
        public float WaitingForShakeScreen = 0.2f;
        public float WaitingForNumberAnimate = 0.4f;
        /// <summary>
        /// Shake amplitude on X and Y and its duration, passed to iTween.ShakePosition.
        /// </summary>
        [Header("-------------Shake Screen Parameter------------------")]
        public float ShakeScreenX = 0.2f;
        public float ShakeScreenY = 0.2f;
        public float ShakeScreenTime = 0.4f;
        /// <summary>
        /// Seconds over which resource labels count from two thirds up to their full value.
        /// </summary>
        [Header("-------------Number Animate Parameter------------------")]
        public float NumberAnimateTime = 0.4f;


        public GameObject m_win;
        public GameObject m_fail;
         //失败时的返回label
        public UILabel m_leaveBtnLabel;
        public GameObject m_detail;
        public GameObject m_info;
        public GameObject m_starbg;
        public UILabel m_score;
        public UI_SummaryAchievItem m_SummaryAchievItem;

        public UILabel m_nothingReward;
        public UISprite[] m_rewards;
        public GameObject m_bonus;
        /// <summary>
        /// Indexed the same way as the reward value array in UpdateUI: four resources, then
        /// diamond, then medal.
        /// </summary>
        string[] RewardImgNames = new string[] { "res_Crystal", 
                                                 "res_Titanium", 
                                                 "res_Iron",
                                                 "res_Uranium",
                                                 "res_Diamond",
                                                 "medal_icon"};
        public UIButton m_bgButton;//用来监听单击来快速显示bonus条

        public Transform m_tTeamLeaderGrid;
        public Transform m_time;
        public Transform m_kill;

        /// <summary>
        /// Survivor slots, filled in order with one slot for each unit type that has survivors.
        /// </summary>
        public UISprite[] m_keep0;
        public UILabel m_keepNothing;
        public UILabel m_keepscore;
        public Transform m_destroy;
        public Transform m_skill;
        public Transform m_mission;

        public GameObject[] m_Stars;
        /// <summary>
        /// Team leader cells in creation order; UpdateUI addresses them through its own running
        /// index.
        /// </summary>
        private List<UI_SummaryCmd> m_cmdop;
        /// <summary>
        /// Copy of the reward values kept so SkipBonusAnimate can write the final figures.
        /// </summary>
        private int[] m_reward;

        public AudioClip victorySound;
        public AudioClip defeatSound;
        private bool m_isAsyncPVP;

        /// <summary>
        /// Cleared in OnDestroy so the next Instance access loads a fresh prefab.
        /// </summary>
        private static UI_CommSummary m_Instance;

        Dictionary<TeamLeaderID, int[]> TLsExpLv;
        int[] GetTLExpLv(TeamLeaderID _id) {
            if (TLsExpLv == null) {
                TLsExpLv = new Dictionary<TeamLeaderID, int[]>();

                foreach (var it in Enum.GetValues(typeof(TeamLeaderID))) {
                    var v = (TeamLeaderID) it;
                    if (v == TeamLeaderID.Undefine)
                        continue;
                    TeamLeaderLevelData tLD = TeamLeaderLevelData.Get(v);
                    int[] arr = new int[tLD.MaxLevel + 1];
                    arr[0] = 0;
                    for (int i = 1; i <= tLD.MaxLevel;i++ )
                        arr[i] = arr[i-1] + TeamLeaderLevelData.Get(v, i).Value;
                    arr[0] = -1;//初始化为 1以上  0的是 1-1=0 
                    TLsExpLv[v] = arr;
                }
            }
            return TLsExpLv[_id];
        }

        /// <summary>
        /// Loads the summary prefab on first access; it can still return null, which the display
        /// step logs.
        /// </summary>
        private static UI_CommSummary Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = UtilGO.Load<UI_CommSummary>(SiegeConfig.UIPrefab_Summary);
                }
                return m_Instance;
            }
        }

        private void Awake()
        {
            // Created here because UpdateUI appends cells to it.
            m_cmdop = new List<UI_SummaryCmd>();
        }

        /// <summary>
        /// Runs when the window becomes active, which ShowWindow does before UpdateUI. It hides
        /// every survivor, star and reward slot and both "nothing" labels, and UpdateUI then
        /// re-enables only the slots it fills.
        /// </summary>
        private void OnEnable()
        {
            for (int i = 0; i < m_keep0.Length; i++)
            {
                m_keep0[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < m_Stars.Length; i++)
            {
                m_Stars[i].SetActive(false);
            }
            for (int i = 0; i < m_rewards.Length; i++)
            {
                // The reward label cache is built here, so m_rewardLabel is filled only after the
                // first enable.
                m_rewardLabel[i] = m_rewards[i].GetComponentInChildren<UILabel>();
                m_rewards[i].gameObject.SetActive(false);
            }
            m_nothingReward.gameObject.SetActive(false);
            m_keepNothing.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            m_Instance = null;
            UniLog.Log("UI_CommSummary.OnDestroy");
        }

        private bool MainMission
        {
            get
            {
                return MissionController.CheckMission(MissionType.MM);
            }
        }

        private bool BranchMission1
        {
            get
            {
                return MissionController.CheckMission(MissionType.BM1);
            }
        }

        private bool BranchMission2
        {
            get
            {
                return MissionController.CheckMission(MissionType.BM2);
            }
        }

        public static void Show()
        {
            // Uses the global outcome and the level rewards held by GameMgr.
            Show(GameMgr.isWin, GameMgr.Data.levelRewards);
        }

        /// <summary>
        /// The rewards argument may be null; the display step then falls back to the level rewards.
        /// </summary>
        public static void Show(bool isWin, valriren.GameServer.Models.Rewards rewards = null)
        {
            s_isWin = isWin;
            s_rewards = rewards;
            // Without a victory-point manager there is no milestone animation to wait for.
            if (LevelSingleton<VictoryPointManager>.Instance == null)
            {
                ShowOnPlayLastAmimationFinished();
            }
            else
            {
                if (UI_Battle.Instance.m_ui_milstones.IsPlaying())
                {
                    // Defers the display: the milestone UI is flagged as ending in a summary and
                    // calls ShowOnPlayLastAmimationFinished when done, reading the arguments from
                    // the static fields.
                    UI_MilestonesInBattle.isSummary = true;
                    UI_MilestonesInBattle.OnPlayLastAmimationFinished = ShowOnPlayLastAmimationFinished;
                }
                else
                {
                    ShowOnPlayLastAmimationFinished();
                }
            }
        }

        private static void ShowOnPlayLastAmimationFinished()
        {
            if (Instance != null)
            {
                // Covers callers that passed no rewards.
                if (s_rewards == null)
                {
                    s_rewards = GameMgr.Data.levelRewards;
                }
                Instance.ShowWindow(s_isWin, s_rewards);
            }
            else
            {
                UniLog.Log("UI_CommSummary Instance == Null!");
            }
        }

        protected void ShowWindow(bool isWin, valriren.GameServer.Models.Rewards rewards)
        {
            // Read later by UpdateUI and OnOK to treat async PvP and its replays differently.
            m_isAsyncPVP = GameMgr.gameType == GameType.ASyncPVP ||
                                GameMgr.gameType == GameType.AsyncPVP_Replay;

            // Reparents under the first UIRoot found and resets scale and position, so the window
            // sits at the root's origin at unit size.
            Transform parent = GameObject.FindObjectOfType<UIRoot>().transform;
            transform.parent= parent;
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;

            // Activating before UpdateUI lets OnEnable's reset run first when the window was
            // inactive; activating afterwards would hide the slots UpdateUI had just filled.
            gameObject.SetActive(true);
            UpdateUI(isWin,rewards);
            // The window opens on the info page; OnDetail switches pages.
            m_info.SetActive(true);
            m_detail.SetActive(false);
        }

        public void UpdateUI(bool isWin, valriren.GameServer.Models.Rewards rewards)
        {
            // A replay shows only the win or lose panel and its sound; stats, score and the game
            // pause are skipped.
            if (GameType.AsyncPVP_Replay == GameMgr.gameType)
            {
                if (isWin)
                {
                    SetWinUI();
                }
                else
                {
                    SetLostUI();
                }
                UniLog.LogWarning("Replay do not show summary");
                return;
            }

            // Each missing dependency logs an error and returns early, leaving the window partly
            // filled and the game unpaused.
            LevelManager levelManager = LevelManager.Instance;
            if (levelManager == null)
            {
                UniLog.LogError("LevelManager.Instance is null");
                return;
            }

            LevelSummaryStat summaryStatistics = levelManager.SummaryStat;
            if (summaryStatistics == null)
            {
                UniLog.LogError("LevelManager.SummaryStat is null");
                return;
            }

            Player player = PlayerManager.localPlayer;
            if (player == null)
            {
                UniLog.LogError("PlayerManager.localPlayer is null");
                return;
            }

            // -1 when there are no rewards, which keeps the medal slot hidden, since only positive
            // values get a slot.
            int medals = -1;
            if (rewards != null)
            {
                medals = rewards.medal;
            }
            List<TeamLeader> leaders = player.teamLeaders;
            // The level's leader data, used below to decide which leaders get an experience
            // display.
            Dictionary<TeamLeaderID, TeamLeader> levelLeaders = GameMgr.Data.leaderData.leaders;
            // Counts the cells created, separately from i, because null leaders and leaders with
            // no starting units get no cell.
            int index = 0;
            /*===========================指挥官 ==================*/
            for (int i = 0; i < leaders.Count; i++)
            {
                TeamLeader tl = leaders[i];

                if (tl == null) continue;

                // Only leaders that started the battle with units get a cell.
                if (tl.InitNumber > 0)
                {
                    //初始化头像
                    var new_UI_SummaryCmd = UtilUI.AddChild(m_tTeamLeaderGrid, "UI/Summary/UI_TeamLeaderCellinSummary", false);
                    m_cmdop.Add(new_UI_SummaryCmd.GetComponent<UI_SummaryCmd>());
                    m_cmdop[index].m_portrait.spriteName = "tl_" + tl.teamLeaderID;
                   
                    string keepval = string.Empty;
                    
                    // The float casts avoid integer division. For example, 4 of 10 left gives 0.4,
                    // below 0.5, so the text becomes "[ff0000]4[-]/10", using NGUI colour markup
                    // to show red.
                    if ((float)tl.CurrentNumber / (float)tl.InitNumber < 0.5f)
                    {
                        keepval = "[ff0000]" + tl.CurrentNumber.ToString() + "[-]";
                    }
                    else
                    {
                        keepval = tl.CurrentNumber.ToString();
                    }

                    //UI 生成失败判定
                    if (m_cmdop.Count <= index) {
                        UniLog.LogWarning("the teamleader ui less than game used");
                        break;
                    }
                    if (m_cmdop[index] == null) {
                        UniLog.LogWarning("the UI_SummaryCmd[" + index + "] is null");
                        break;
                    }

                    m_cmdop[index].setKeep(keepval + "/" + tl.InitNumber);
                    // Experience is shown only for leaders the player selected that also appear in
                    // the level's leader data.
                    if (player.selectedTeamLeaders.Contains(tl.teamLeaderID) && levelLeaders.ContainsKey(tl.teamLeaderID))
                    {
                        // A leader with full experience shows the upgrade state instead of a gain;
                        // with no rewards the gain shown is 0.
                        if (tl.IsExpFull())
                        {
                            m_cmdop[index].setUpgrade();
                        }
                        else if (rewards == null)
                        {
                            m_cmdop[index].setExp(0, tl.exp, tl.GetFullExp());
                        }
                        else
                        {
                            m_cmdop[index].setExp(rewards.teamLeaderExp, tl.exp, tl.GetFullExp());
                        }
                        //设置经验条
                        m_cmdop[index].setSlider((float)tl.exp / (float)tl.GetFullExp());
                    }

                    // Advanced only when a cell was made, so index keeps matching the cells
                    // created in this pass.
                    index++;
                }
            }
            /*================== 奖励部分 ==================*/
            int[] rewardval = new int[] { 0, 0, 0, 0, summaryStatistics.Diamond(), medals };
            if (rewards != null)
            {
                // Resource types the user has not activated are forced to 0, so they get no slot.
                rewardval[0] = !GameMgr.Data.userAsset.IsResActived(ResourceType.Crystal) ? 0 : rewards.resources[0];
                rewardval[1] = !GameMgr.Data.userAsset.IsResActived(ResourceType.Titanium) ? 0 : rewards.resources[1];
                rewardval[2] = !GameMgr.Data.userAsset.IsResActived(ResourceType.Iron) ? 0 : rewards.resources[2];
                rewardval[3] = !GameMgr.Data.userAsset.IsResActived(ResourceType.Uranium) ? 0 : rewards.resources[3];
                rewardval[4] = rewards.diamond;
            }
            // Only positive values take a slot, packed from slot 0. For example, {0,50,0,0,3,-1}
            // puts titanium 50 in slot 0 and diamond 3 in slot 1; total_index ends at 1 and the
            // other slots stay hidden.
            int total_index = -1;
            for (int i = 0; i < rewardval.Length; i++)
            {
                if (rewardval[i] > 0)
                {
                    total_index++;
                    m_rewards[total_index].gameObject.SetActive(true);
                    m_rewards[total_index].spriteName = RewardImgNames[i];
                    if (m_rewardLabel[total_index] != null)
                    {
                        // In a bonus level the four resources first show two thirds in integer
                        // maths, e.g. 100 shows 66, and UpdateResNum then raises them to full.
                        // Diamond and medal always show their full value.
                        if (LevelSingleton<VictoryPointManager>.Instance != null && LevelSingleton<VictoryPointManager>.Instance.isBonus() && i <= 3)
                        {
                            m_rewardLabel[total_index].text = ((rewardval[i] * 2) / 3).ToString();//光进度达到diamond不参与计算
                        }
                        else
                        {
                            m_rewardLabel[total_index].text = rewardval[i].ToString();
                        }
                    }
                }
            }

            m_nothingReward.gameObject.SetActive(
                total_index < 0 //没有任何奖励
            );

            if (LevelSingleton<VictoryPointManager>.Instance != null && LevelSingleton<VictoryPointManager>.Instance.isBonus())
            {
	            // Stores the values for SkipBonusAnimate and shows the background button, so a
	            // click can cut the count-up short.
	            m_reward = rewardval;
                m_bgButton.gameObject.SetActive(true);
                EventDelegate.Add(m_bgButton.onClick, SkipBonusAnimate);
                StartCoroutine(UpdateResNum(rewardval));
            }
            /*=============== 击杀 ==================*/
            int killnum = summaryStatistics.GetTotalKilled();
            // FindVal and FindScore need each stat row to have children named "val" and "score"
            // that carry a UILabel.
            FindVal(m_kill).text = killnum.ToString();

            int killscore = summaryStatistics.GetTotalKilledScore();
            FindScore(m_kill).text = killscore.ToString();

            /*=============== 击破 ==================*/
            int breaknum = summaryStatistics.BaseUnit.Buildkilled;
            FindVal(m_destroy).text = breaknum.ToString();

            int breakscore = summaryStatistics.BaseUnit.BuildkilledScore;
            FindScore(m_destroy).text = breakscore.ToString();

            /*=============== 时间 ==================*/
            float time_len = LevelSummaryStat.attackTimeLen;
            FindVal(m_time).text = UtilConvert.ToTimeStringM(time_len);

            int timescore = summaryStatistics.GetTimeScore();
            FindScore(m_time).text = timescore.ToString();
            /*=============== 技能 ==================*/
            int skillnum = summaryStatistics.PlayerSkillUsedCount;
            FindVal(m_skill).text = skillnum.ToString();

            int skillscore = summaryStatistics.GetPlayerSkillScore();
            FindScore(m_skill).text = skillscore.ToString();

            /*=============== 幸存 ==================*/
            Dictionary<UnitIDEnum, int> dic = summaryStatistics.GetSurvival();

            // Slots are filled like the rewards, stopping once the slots run out. The survival
            // score still uses the whole dictionary, so unit types without a slot still count.
            int surviveindex = -1;
            foreach (KeyValuePair<UnitIDEnum, int> item in dic)
            {
                if (item.Value <= 0)
                {
                    continue;
                }
                surviveindex++;
                if (surviveindex < m_keep0.Length)
                {
                    UISprite sprite = m_keep0[surviveindex];
                    sprite.gameObject.SetActive(true);
                    Transform labelTransform = sprite.transform.GetChild(0);
                    if (labelTransform)
                    {
                        UILabel label = labelTransform.GetComponent<UILabel>();
                        if (label)
                            label.text = item.Value.ToString();
                        else
                            UniLog.Log("keepui could not find a child has UILabel");
                    }
                    else
                        UniLog.Log("keepui could not find a child");
                    // The sprite name is the unit enum's name, so the atlas needs a sprite with
                    // that exact name.
                    sprite.spriteName = item.Key.ToString();
                }
                else
                {
                    break;
                }
            }
            if (surviveindex < 0)
            {
                m_keepNothing.gameObject.SetActive(true);
            }
            int surviveScore = summaryStatistics.GetSurvivalScore(dic);
            m_keepscore.text = surviveScore.ToString();

            /*=============== 任务 ==================*/
            int score = timescore + killscore + breakscore + skillscore + surviveScore;

            // A win adds a flat 2000, e.g. section scores summing to 1500 show 3500.
            if (isWin)
            {
                SetWinUI();
                score += 2000;
            }
            else
            {
                SetLostUI();
            }

            m_mission.gameObject.SetActive(false);

            if (m_isAsyncPVP)
            {
                m_starbg.SetActive(false);
            }
            else
            {
                m_starbg.SetActive(false);
            }
            
            m_SummaryAchievItem.gameObject.SetActive(false);

            // The total shown is the five section scores plus any win bonus.
            m_score.text = score.ToString();

            // Both the game and the level are paused while the window is up; OnOK resumes only on
            // its return-to-earth path.
            GameMgr.GamePause();
            LevelManager.Instance.LevelPause();
        }

        /// <summary>
        /// Timeline: wait, show the bonus object, wait, shake, wait, then count up over
        /// NumberAnimateTime in steps of 0.02 seconds.
        /// </summary>
        IEnumerator UpdateResNum(int[] rewardval)
        {
            yield return new WaitForSeconds(WaitingForBonusAnimate);
            m_bonus.SetActive(true);
            yield return new WaitForSeconds(WaitingForShakeScreen);
            iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(ShakeScreenX, ShakeScreenY, 0), "time", ShakeScreenTime));
            yield return new WaitForSeconds(WaitingForNumberAnimate);

            float allWaitTime = NumberAnimateTime;
            float updateTime = 0.02f;
            float curTime = 0;
            int total_index = -1;

            while (curTime < allWaitTime)
            {
                // Reset on every pass so the resource slots line up with UpdateUI. Resources come
                // first in rewardval, so their slot numbers match.
                total_index = -1;
                for (int i = 0; i <= 3; i++)
                {
                    if (rewardval[i] > 0)
                    {
                        total_index++;
                        // Integer two thirds plus a share growing with time. For a value of 300
                        // and a time of 0.4, at curTime 0.2 this gives 200 + 300*0.2/3/0.4 = 250.
                        int curNum = (int)(rewardval[i] * 2 / 3 + rewardval[i] * curTime / 3 / allWaitTime);
                        m_rewardLabel[total_index].text = curNum.ToString();
                    }
                }
                curTime = curTime + updateTime;
                yield return new WaitForSeconds(updateTime);
            }

            // The loop ends before the formula reaches the full value, so the exact figures are
            // written here and turned green.
            total_index = -1;
            for (int i = 0; i <= 3; i++)
            {
                if (rewardval[i] > 0)
                {
                    total_index++;
                    m_rewardLabel[total_index].text = rewardval[i].ToString();
                    m_rewardLabel[total_index].color = Color.green;
                }
            }

            yield return 0;
        }

        /// <summary>
        /// Click handler for the bonus skip. It removes itself, stops the count-up coroutine,
        /// forces the bonus visuals to their final state and writes the same final labels as
        /// UpdateResNum, using m_reward stored by UpdateUI.
        /// </summary>
        void SkipBonusAnimate()
        {
            m_bgButton.gameObject.SetActive(false);
            EventDelegate.Remove(m_bgButton.onClick, SkipBonusAnimate);
            StopAllCoroutines();

            m_bonus.SetActive(true);
            UISprite m_bonusUI = m_bonus.GetComponentInChildren<UISprite>();
            // The tweens are disabled before alpha, position and scale are set, so they cannot
            // overwrite the forced values.
            TweenAlpha m_bonus_TweenAlpha = m_bonusUI.GetComponent<TweenAlpha>();
            TweenPosition m_bonus_TweenPosition = m_bonusUI.GetComponent<TweenPosition>();
            TweenScale m_bonus_TweenScale = m_bonusUI.GetComponent<TweenScale>();
            //stop all tween on bonus
            m_bonus_TweenAlpha.enabled = false;
            m_bonus_TweenPosition.enabled = false;
            m_bonus_TweenScale.enabled = false;
            //buttom gameobject and tween animate;
            m_bonusUI.color = new Color(m_bonusUI.color.r, m_bonusUI.color.g, m_bonusUI.color.b, 1);
            m_bonusUI.transform.localPosition = new Vector3(1, 1, 1);
            m_bonusUI.transform.localScale = new Vector3(1, 1, 1);
            //label value show
            int total_index = -1;
            for (int i = 0; i <= 3; i++)
            {
                if (m_reward[i] > 0)
                {
                    total_index++;
                    m_rewardLabel[total_index].text = m_reward[i].ToString();
                    m_rewardLabel[total_index].color = Color.green;
                }
            }
        }	

        public void SetWinUI()
        {
            // Shows the win panel, hides the fail panel and plays the victory sound.
            m_win.SetActive(true);
            m_fail.SetActive(false);
            PlaySound(true);
        }

        public void SetLostUI()
        {
            m_fail.SetActive(true);
            //如果是第一关，那么就显示重试按钮，否则显示离开
            if (GameMgr.Data != null && GameMgr.Data.levelData != null) {
                UniLog.Log("=============================" + GameMgr.Data.levelData.LevelId);
                m_leaveBtnLabel.text = UtilLocalization.GetContent(GameMgr.Data.levelData.LevelId == 101101 ? "txt_ui_Retry" : "txt_ui_Leave");
            }
            m_win.SetActive(false);
            PlaySound(false);
        }

        /// <summary>
        /// In test mode the window is simply hidden. A main-level win outside async PvP hides it
        /// and opens the unlock alert for the last completed level without resuming the game. Every
        /// other case resumes the game and returns to the earth view.
        /// </summary>
        public void OnOK()
        {
            if (!GameMgr.isTestMode) {
                //检查是否通关解锁
                if (!Instance.m_isAsyncPVP && GameMgr.gameState == GameState.GameWin && LevelManager.Instance.IsMainLevel(GameMgr.Data.levelData.LevelId)) {
                    //战区通成功才弹
                    gameObject.SetActive(false);
                    valriren.UI.UI_AlertUnlock.Show(GameMgr.Data.userLevels.GetLastCompletedLevel().id);
                } else {

                    GameMgr.GameResume();
                    LevelManager.Instance.EnterEarth();
                }
            } else {
                gameObject.SetActive(false);
            }
        }

        public void OnRetry()
        {
        }

        public void OnDetail()
        {
            // Swaps the pages: info takes detail's old state and detail is inverted. For example,
            // info shown with detail hidden becomes info hidden with detail shown.
            m_info.SetActive(m_detail.activeSelf);
            
            m_detail.SetActive(!m_detail.activeSelf);
        }

        protected void PlaySound(bool isWin)
        {
            if (isWin)
            {
                if (victorySound)
                {
                    SoundManager.PlayImmediately(victorySound, false);
                }
            }
            else
            {
                if (defeatSound)
                {
                    SoundManager.PlayImmediately(defeatSound, false);
                }
            }
        }

        /// <summary>
        /// Assumes a child named "val" with a UILabel; without one this call throws.
        /// </summary>
        UILabel FindVal(Transform tra)
        {
            return tra.FindChild("val").GetComponent<UILabel>();
        }

        UILabel FindScore(Transform tra)
        {
            // Same as FindVal, for a child named "score".
            return tra.FindChild("score").GetComponent<UILabel>();
        }
    }
}
