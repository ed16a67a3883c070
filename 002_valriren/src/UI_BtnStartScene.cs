/*
 * Start-screen button handlers seed Unity's random generator, then send the player to the homeland
 * base or to the saved main battle level. The debug variants clear or unlock level progress before
 * doing the same.
 */
using UnityEngine;
using System;
using valriren;

public class UI_BtnStartScene : MonoBehaviour {
	void Awake () {
		UnityEngine.Random.seed =  DateTime.Now.Millisecond;
	}
	
	public void OnBtnStart()
	{
		AutoEnterLevel();
		UI_3DEarthLevel.ShowLineEffect = true;
	}
	
	public void ClearCacheInDebug()
	{
		LevelManager.Instance.ProgressInfo.Clear();
		OnBtnStart();
	}
	
	public void AllLevelInDebug()
	{
		LevelManager.Instance.ProgressInfo.AllLevelActive();
		OnBtnStart();
	}
	
	void AutoEnterLevel()
	{
		UserIdentity identity = GlobalManager.Instance.UserIdentity;
		if (!identity.FirstLogin)
		{
			// A returning player whose main level is zero or below goes to the homeland base. A
			// first login always tries the main level, which does nothing when the id is not above
			// zero.
			if (GameMgr.Data.userLevels.BattleMainLevel() <= 0)
			{
				GameMgr.EnterHomeLand(SiegeConfig.MainBaseId);
				return;
			}
			EnterMainLevel();
		}
		else
		{
			EnterMainLevel();
		}
	}

	void EnterMainLevel()
	{
		int maintId = GameMgr.Data.userLevels.BattleMainLevel();
		if (maintId > 0)
		{
			GameMgr.Data.levelData.LevelId = maintId;
			LevelManager.Instance.ShowOpening();
		}
	}
}
