/*
 * Server model enums for invader kind, with None at 0, and for a player being online or under
 * attack.
 */
namespace valriren.GameServer.Models
{
    public enum InvaderType
    {
        None = 0,
        Player = 1,
        DynamicNpc = 2
    }

    public enum PlayerState
    {
        Online = 0,
        UnderAttack = 1
    }
}
