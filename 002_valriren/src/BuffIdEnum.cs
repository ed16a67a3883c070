/// <summary>
/// The buffs that code refers to by id (Buff.buffID); named after the unit or leader skill
/// that gives them.
/// </summary>
public enum BuffIdEnum
{
    None = 0,
    AU_Corruptor_Corruption = 1,
    UU_Dissimilar_Armor = 2,
    UU_WallE_Clone = 3,
    UU_TrialXmen_Zeal = 4,
    UU_Crab_Armor = 5,
    TeamLeader_EnhanceFullHp = 6,
    TeamLeader_EnhanceDamage = 7,
    TeamLeader_EnhanceBuffTime = 8,
}
