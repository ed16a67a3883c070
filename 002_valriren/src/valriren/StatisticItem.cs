/*
 * One recorded unit event: its kind, plus the sender's tag and id.
 */
namespace valriren
{
    /// <summary>
    /// 统计项
    /// </summary>
    public class StatisticItem
    {
        public string tag;
        public string id;
        public UnitEvent e;
    }
}
