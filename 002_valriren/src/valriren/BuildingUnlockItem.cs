/*
 * Plain pair of a unit ID and a count, set once through the constructor.
 */
namespace valriren
{
    public class BuildingUnlockItem
    {
        public UnitIDEnum ID;
        public int Count;

        public BuildingUnlockItem(UnitIDEnum _id, int _count)
        {
            ID = _id;
            Count = _count;
        }
    }
}
