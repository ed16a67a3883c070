/*
 * Holds one level's type, names, and unit and skill choices. The constructor taking an ID fills
 * only the name, ID and type from MapLevelData, while unitsMax and skillsMax start at 1.
 */
namespace valriren
{
	public class LevelConfigData
	{
		public LevelType LevelType;
		public int LevelId;
		public string LevelName;
		public string Chapter;	//节
		public string[] MissionNameKeys;
		public string contentTerm;
		public string awardTerm;

		public UnitIDEnum[] OptionUnits;
		public UnitIDEnum[] FixedUnits;
		public SkillIDEnum[] OptionSkills;
		public SkillIDEnum[] FixedSkills;
		public int unitsMax = 1;
		public int skillsMax = 1;

		public LevelConfigData()
		{
		}

		public LevelConfigData(int level_id)
		{
			MapLevelData data = MapLevelData.Get(level_id);
			
			LevelName = data.MapName;
			LevelId = data.ID;
			// Type 1 maps to Main and 2 to Branch; any other value leaves LevelType at the enum's
			// default value.
			switch (data.Type)
			{
			case 1:
				LevelType = valriren.LevelType.Main;
				break;
			case 2:
				LevelType = valriren.LevelType.Branch;
				break;
			}
		}

		public bool IsMain
		{
			get
			{
				return LevelType == LevelType.Main;
			}
		}
	}
}
