/*
 * Shows the unlock alert after a PVE level. The static Show gathers the units, leaders and skills
 * unlocked at a main level. On a first completion where at least one list exists, it builds the
 * alert under the battle UI, fills its grid with one cell per unlocked item and records the
 * unlock. Otherwise it calls GotoUI at once, which resumes the game and calls EnterEarth. Pressing
 * OK on the alert also calls GotoUI.
 */
using valriren.Guide;
using valriren.UI.Framework.External;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace valriren.UI {
	public class UI_AlertUnlock : UICustomAlert {

        private static string PrefabPath { get { return "UI/AlertUnlock"; } }

        public UILabel m_label;
		public Transform m_tGrid;
		
		protected override void OnAwake () {
			base.OnAwake ();
		}

		protected override void Terminate(){
			base.Terminate ();
		}

		protected override void SetUIValues (){
			base.SetUIValues ();
			Title = UtilLocalization.GetDisplayName ("Unlock");
			m_label.gameObject.SetActive(false);
			// Hides the message label and clears the base alert's userInteractionEnabled flag, so
			// only the title and the grid cells carry content.
			userInteractionEnabled = false;
		}
		
		public static void Show(int mainLv){
            
            UniLog.Log("UI_AlertUnlock.Show : " + mainLv);
         
			List<UnitIDEnum> unlockUnits = UnlockManager.GetUnits (mainLv);
			List<TeamLeaderID> unlockLeaders = UnlockManager.GetLeaders (mainLv);
			List<SkillIDEnum> unlockSkills = UnlockManager.GetSkills (mainLv);

            // The guide controller is notified on every first completion, even when nothing
            // unlocks.
            if (LevelManager.Instance.IsFirstCompletePVELevel())
            {
                GuideController.Instance.OnCompletePVELevel(GameMgr.Data.levelData.LevelId);
                // A null list means nothing of that kind unlocks here. If all three are null,
                // control falls through to GotoUI.
                if(unlockUnits != null || unlockLeaders != null || unlockSkills != null)
                {
                    UI_AlertUnlock alert = UtilUI.AddChild<UI_AlertUnlock>(UI_Battle.Instance.transform, PrefabPath, false);

                    if(unlockUnits != null){
                        UniLog.Log("unlockUnits.Count : " + unlockUnits.Count);
                        foreach(UnitIDEnum id in unlockUnits){
                            GameObject _obj = UtilUI.AddChild(alert.m_tGrid,"UI/UI_UnlockCell",false);
                            _obj.GetComponent<UI_UnlockCell>().Show(UI_UnitType.Unit, (int) id);
                        }
                        // Enabling the grid and calling Reposition after each batch lays out the
                        // cells added so far, so the last batch's call places them all.
                        alert.m_tGrid.GetComponent<UIGrid>().enabled = true;
                        alert.m_tGrid.GetComponent<UIGrid>().Reposition();
                    }
					if(unlockLeaders != null){
						UniLog.Log("unlockLeaders.Count : " + unlockLeaders.Count);
						foreach(TeamLeaderID id in unlockLeaders){
                            GameObject _obj = UtilUI.AddChild(alert.m_tGrid, "UI/UI_UnlockCell", false);
							_obj.GetComponent<UI_UnlockCell>().Show(UI_UnitType.Leader, (int) id);
						}
                        alert.m_tGrid.GetComponent<UIGrid>().enabled = true;
                        alert.m_tGrid.GetComponent<UIGrid>().Reposition();
					}
					if(unlockSkills != null){
						UniLog.Log("unlockSkills.Count : " + unlockSkills.Count);
						foreach(SkillIDEnum id in unlockSkills){
                            GameObject _obj = UtilUI.AddChild(alert.m_tGrid, "UI/UI_UnlockCell", false);
							_obj.GetComponent<UI_UnlockCell>().Show(UI_UnitType.Skill, (int) id);
						}
                        alert.m_tGrid.GetComponent<UIGrid>().enabled = true;
                        alert.m_tGrid.GetComponent<UIGrid>().Reposition();
					}
                    // The unlock is recorded as soon as the alert opens. The early return leaves
                    // GotoUI to OnClickBtnOK.
                    UnlockManager.Unlock(mainLv);
                    return;
                }
            }

            GotoUI();
		}

		public static void GotoUI(){
            UniLog.Log("GotoUI ()");
            GameMgr.GameResume();
            LevelManager.Instance.EnterEarth();

		}

        public void OnClickBtnOK()
        {
            GotoUI();
        }
	}
}
