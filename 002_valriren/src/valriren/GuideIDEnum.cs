namespace valriren
{
    /// <summary>
    /// The guides (tutorial steps), in the order the game meets them; GuideController keeps one
    /// state per value.
    /// </summary>
    public enum GuideIDEnum
    {
        None = 0,

        // first battle
        FirstBattle,
        FirstPutin,
        ForceMove,
        ForceAttack,
        AllSelect,
        FirstRefill,
        FirstAsyncPVP,

        // world map
        EarthChooseRegion,
        EarthEnterRegion,
        EarthChooseLevel,
        EarthEnterLevel,
        EarthEnterHomeland,

        // homeland: school field
        US_Schoolfield_Build,
        US_Schoolfield_List,
        US_Schoolfield_Confirm,
        US_Schoolfield_Instant,
        US_Schoolfield_UseDiamond,
        US_Schoolfield_Enter,
        US_Schoolfield_ChooseTeamleader,
        US_Schoolfield_TeamleaderExit,
        US_Schoolfield_ChooseUnit,
        US_Schoolfield_UnitInstant,
        US_Schoolfield_UnitUseDiamond,
        US_Schoolfield_UnitExit,

        // homeland: titanium smelter
        US_TitaniumSmelter_Build,
        US_TitaniumSmelter_List,
        US_TitaniumSmelter_Confirm,
        US_TitaniumSmelter_Instant,
        US_TitaniumSmelter_UseDiamond,

        // homeland: other buildings
        US_MilitaryAcademy_Enter,
        US_Outpost_Enter,
        US_Outpost_ChooseTeamleader,
        US_Outpost_SaveAndExit,
        US_TechCenter_Enter,
    }
}
