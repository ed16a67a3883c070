/*
 * Carries one unit event between two units: its sender, receiver, kind and optional extra data,
 * with None as the empty event.
 */
namespace valriren
{
    // 单位事件
    public struct UnitEventInfo
    {
        public BaseUnit sender;
        public BaseUnit receiver;
        public UnitEvent unitEvent;
        public object[] eventData;

        /// <summary>
        /// A null passed to the params array leaves eventData null, not an empty array.
        /// </summary>
        public UnitEventInfo(BaseUnit s, BaseUnit r, UnitEvent e)
            : this(s, r, e, null)
        {

        }
        public UnitEventInfo(BaseUnit s, BaseUnit r, UnitEvent e, params object[] data)
        {
            sender = s;
            receiver = r;
            unitEvent = e;
            eventData = data;
        }
        public static UnitEventInfo None
        {
            get { return new UnitEventInfo(null, null, UnitEvent.None); }
        }
    }

}
