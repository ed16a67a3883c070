namespace valriren
{
    /// <summary>
    /// The armour of a unit (the unit table's DefType); DamageFactor maps it to DamageFactorArmor
    /// (L_Body 0, Body 1, L_Machine 2, Machine 3), whose numbers it shares.
    /// </summary>
    public enum ArmorType
    {
        Light_Body = 0,
        Body = 1,
        Light_Machine = 2,
        Machine = 3,
    }

    /// <summary>
    /// The kind of damage of an attack (the unit table's AtkType); Pure damage ignores armour.
    /// </summary>
    public enum DamageType
    {
        Default = 0,
        Pure = 1,
    }

    /// <summary>
    /// Whom an action task works on: its own agent, or an object set on the task.
    /// </summary>
    public enum ActionTargetType
    {
        Me = 0,
        Custom = 1,
    }

    public enum RuinIDEnum
    {
        None = 0,
    }

    /// <summary>
    /// What a unit is busy with in battle; Idle when it fights nothing.
    /// </summary>
    public enum BattleState
    {
        Idle = 0,
        Fighting = 1,
    }
}
