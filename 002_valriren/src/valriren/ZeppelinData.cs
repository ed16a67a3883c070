/*
 * Derives zeppelin-based limits from the player's single US_Zeppelin building: its level selects a
 * BuildingResLevelData row, whose fields give the team-leader, skill and starting-energy caps.
 */
namespace valriren
{
	public class ZeppelinData
	{
		public ZeppelinData()
		{
		}
		public int Level
		{
			get
			{
				int level = 0;
				// Level is 0 when the player has no zeppelin, and that 0 is still used for the
				// config lookups below.
				CachedBuilding zeppelin = GameMgr.Data.userAsset.GetSingleBuilding(UnitIDEnum.US_Zeppelin);
				if (zeppelin != null)
				{
					level = zeppelin.level;
				}
				return level;
			}
		}

		public int MaxTeamCount
		{
			get
			{
				// These getters fall back to 1, 1 and 10 when no config row exists for the current
				// level.
				int maxTeamCount = 1;
				BuildingResLevelData itemData = BuildingResLevelData.Get(UnitIDEnum.US_Zeppelin, Level);
				if (itemData != null)
				{
					maxTeamCount = itemData.UnlockTeamLeaderCount;
				}
				return maxTeamCount;
			}
		}

		public int MaxPlayerSkillCount
		{
			get
			{
				int maxSkillCount = 1;
				BuildingResLevelData itemData = BuildingResLevelData.Get(UnitIDEnum.US_Zeppelin, Level);
				if (itemData != null)
				{
					maxSkillCount = itemData.UnlockSkillCount;
				}
				return maxSkillCount;
			}
		}

		public int InitEnergy
		{
			get
			{
				int energy = 10;
				BuildingResLevelData itemData = BuildingResLevelData.Get(UnitIDEnum.US_Zeppelin, Level);
				if (itemData != null)
				{
					energy = itemData.Storage;
				}
				return energy;
			}
		}
	}
}
