namespace valriren
{
    /// <summary>
    /// One entry of an upgrade list: a unit, trap or skill, by its kind and id.
    /// </summary>
    public class UI_UnitTypeAndID
    {
        public UI_UnitType type;
        public int id;

        public UI_UnitTypeAndID(UI_UnitType type, int id)
        {
            this.type = type;
            this.id = id;
        }
    }
}
