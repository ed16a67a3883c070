/*
 * Server model states for tech upgrades and buildings, plus building categories; both state enums
 * put Normal at 0.
 */
namespace valriren.GameServer.Models
{
    public enum UpgradeTechState
    {
        Normal  = 0,
        Upgrading = 1
    }

    public enum BuildingState
    {
        Normal = 0,
        Building = 1,
        Upgrading = 2
    }

    public enum BuildingType
    {
        None = 0,
        Attack = 1,
        Resource = 2,
        Trap = 3
    }
}
