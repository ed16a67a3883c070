namespace valriren
{
    /// <summary>
    /// Skills of team leaders (TeamLeaderSkill_*), of the player (Skill_*, which PlayerSkills
    /// lists by that prefix) and of units (UnitSkill_*); the number is the id of the config tables
    /// and the server. None is "no skill"; NullSkill, empty, Null and Default are other names of it
    /// used in parts of the code.
    /// </summary>
    public enum SkillIDEnum
    {
        None = 0,
        NullSkill = None,
        empty = None,
        Null = None,
        Default = None,

        TeamLeaderSkill_Charge = 101,
        TeamLeaderSkill_Tenacity = 102,
        TeamLeaderSkill_Plunder = 103,
        TeamLeaderSkill_Durability = 104,

        Skill_SubmachineGun = 201,

        UnitSkill_Crab = 301,
    }
}
